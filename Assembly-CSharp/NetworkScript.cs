/*
 * Holds the shared per-slot state of up to four networked players and applies it each frame. For
 * the local slot it fills playerData with the profile's look, position and target and with every
 * locally controlled zombie, and it applies the hits queued against those zombies. For the other
 * slots, and only after UpdateRequired has been called, it moves their avatars and creates or
 * updates the zombies they report, marking them network-controlled. Finally it removes each
 * network-controlled zombie that no enabled remote slot still lists. The collections in
 * NetworkPlayerData are accessed under a lock on the collection itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetworkScript : MonoBehaviour {

	public const int MAXPLAYERS = 4;
	public static NetworkScript current;

	public NetworkPlayerScript[] networkPlayers;

	/// <summary>
	/// Holds one entry per slot, indexed by network index; the loops index it up to MAXPLAYERS, so
	/// its length must match.
	/// </summary>
	public NetworkPlayerData[] playerData = new NetworkPlayerData[MAXPLAYERS] { new NetworkPlayerData(), new NetworkPlayerData(), new NetworkPlayerData(), new NetworkPlayerData() };

	public bool networkEnabled;
	public int playerNetworkIndex;

	/// <summary>
	/// A reused scratch list, so that removals do not change a dictionary while it is being
	/// enumerated.
	/// </summary>
	private List<int> deleteKeys = new List<int>();

	/// <summary>
	/// Set by UpdateRequired and cleared at the end of the next networked Update, so remote data is
	/// applied once per call of UpdateRequired rather than every frame.
	/// </summary>
	private bool updateRequired;

	// Use this for initialization
	void Awake () {
		current = this;
	}

	void Start()
	{
		current = this;
	}

	public void UpdateRequired()
	{
		updateRequired = true;
	}
    
	// Update is called once per frame
	void Update () {

		if (networkEnabled) {

			for (int i = 0; i < MAXPLAYERS; i++) {

				//SEND UPDATE INFO
				if (i == playerNetworkIndex) {

					// The local slot's avatar object stays hidden; the local player's data comes
					// from PlayerScript.current.
					networkPlayers [i].gameObject.SetActive (false);

					//player
					var player = playerData [i];
					player.enabled = true;
					player.gender = PlayerProfile.current.gender;
					player.bodyType = PlayerProfile.current.bodyType;
					player.headType = PlayerProfile.current.headType;
					// Sends the weapon type as an int, or -1 when no weapon is equipped, which
					// matches NetworkPlayerScript.weaponType.
					player.weaponType = PlayerProfile.current.weaponIndex < 0 ? -1 : (int)((Weapon)PlayerProfile.current.inventory [PlayerProfile.current.weaponIndex]).type;
					player.level = PlayerProfile.current.worldLevel;
					player.position = PlayerScript.current.getPosition ();
					player.targetID = PlayerScript.current.getTargetZombie () != null ? PlayerScript.current.getTargetZombie ().id : -1;
					player.targetPosition = PlayerScript.current.getTargetPosition ();

					//zombies
					lock (player.zombies) {

						//delete removed zombies
						deleteKeys.Clear ();
						foreach (int key in player.zombies.Keys) {
							if (!GameScript.currentLevelZombies.ContainsKey (key)) {
								deleteKeys.Add (key);
							}
						}
						foreach (int key in deleteKeys) {
							player.zombies.Remove (key);
						}

						//add/update zombies
						foreach (ZombieScript z in GameScript.currentLevelZombies.Values) {
							// Zombies created from another player's data are skipped, so they are
							// not sent back.
							if (z.isNetworkControlled) {
								continue;
							}

							NetworkZombieData data;
							if (player.zombies.ContainsKey (z.id)) {
								data = player.zombies [z.id];
							} else {
								data = new NetworkZombieData ();
								data.id = z.id;
								player.zombies.Add (data.id, data);
							}

							data.health = z.health;
							data.level = z.level;
							data.position = z.transform.position;
							data.zombieType = (int)z.type;
							data.targetID = (z.getTargetPlayer () != null ? z.getTargetPlayer ().getID () : -1);
							data.targetPosition = z.getTargetPosition ();
						}
					}

					//incoming hits
					if (player.zombieHitsIn.Count > 0) {
						lock (player.zombieHitsIn) {
							foreach (NetworkZombieHit hit in player.zombieHitsIn) {
								if (GameScript.currentLevelZombies.ContainsKey (hit.zombieID)) {
									ZombieScript hitZombie = GameScript.currentLevelZombies [hit.zombieID];
									hitZombie.hit (hit.damage, hit.numb, hit.critical);
								}
							}
							player.zombieHitsIn.Clear ();
						}
					}
				} 
				//RECEIVE UPDATE INFO
				else if (updateRequired) {

					NetworkPlayerScript np = networkPlayers [i];

					//player
					NetworkPlayerData player = playerData [i];
					// A disabled slot only has its avatar hidden; none of its other data is
					// applied.
					np.gameObject.SetActive (player.enabled);

					if (player.enabled) {
						np.transform.position = player.position;
						np.gender = player.gender;
						np.headType = player.headType;
						np.bodyType = player.bodyType;
						np.weaponType = player.weaponType;
						np.transform.position = player.position;
						np.setTargetPostition (player.targetPosition);
						// A negative ID clears the target. An ID not known here also clears it,
						// leaving the avatar to follow its target position.
						if (player.targetID < 0)
							np.setTargetZombie (null);
						else if (GameScript.currentLevelZombies.ContainsKey (player.targetID)) {
							np.setTargetZombie (GameScript.currentLevelZombies [player.targetID]);
						} else
							np.setTargetZombie (null);

						//zombies
						lock (player.zombies) {
							foreach (NetworkZombieData data in player.zombies.Values) {

								//spawn new zombie if needed
								ZombieScript zs;
								if (!GameScript.currentLevelZombies.ContainsKey (data.id)) {

									//spawn zombie
									var prefabIndex = ZombieSpawnerScript.GetPrefabIndexByType ((ZombieTypes)data.zombieType);
									// The new zombie is placed at this object's position and then
									// moved to data.position below. Its health is reset and then
									// overwritten by data.health.
									var zgo = Instantiate (Prefabs.current.zombies [prefabIndex], GameScript.current.getCurrentLevel ().transform);
									zgo.transform.position = transform.position;
									zgo.transform.rotation = Quaternion.Euler (0, Random.Range (0, 360), 0);
									zs = zgo.GetComponent<ZombieScript> ();
									zs.id = data.id;
									zs.level = data.level;
									zs.isNetworkControlled = true;
									// Records the owner slot; because the zombie is
									// network-controlled, the local reporting loop skips it.
									zs.networkPlayerID = i;
									zs.ResetHealth ();

									GameScript.currentLevelZombies.Add (zs.id, zs);
									Debug.Log ("NETZOMBIE_SPAWNED");
								} else {
									zs = GameScript.currentLevelZombies [data.id];
								}

								zs.transform.position = data.position;
								// Target IDs are network indexes: the local slot maps to
								// PlayerScript.current, and any other index maps to that slot's
								// avatar.
								if (data.targetID < 0) {
									zs.setTargetPlayer (null);
								} else if (data.targetID == playerNetworkIndex) {
									zs.setTargetPlayer (PlayerScript.current);
								} else {
									zs.setTargetPlayer (networkPlayers [data.targetID]);
								}
								zs.setTargetPosition (data.targetPosition);
								zs.health = data.health;
							}
						}
					}
				}
			}

			//delete removed network zombies
			deleteKeys.Clear ();
			foreach (ZombieScript z in GameScript.currentLevelZombies.Values) {
				if (!z.isNetworkControlled) {
					continue;
				}

				// A network zombie survives while some enabled remote slot still lists it.
				// Otherwise it is taken out of the level dictionary, plays its death animation,
				// gets health 0 and is destroyed 3 seconds later.
				bool foundZombie = false;
				for (int i = 0; i < MAXPLAYERS; i++) {
					if (i != playerNetworkIndex && playerData [i].enabled && playerData [i].HasZombie (z.id)) {
						foundZombie = true;
						break;
					}
				}

				if (!foundZombie) {
					deleteKeys.Add (z.id);
				}
			}

			foreach (int key in deleteKeys) {
				ZombieScript z = GameScript.currentLevelZombies [key];
				GameScript.currentLevelZombies.Remove (key);
				z.setAnimation (ZombieAnimation.Death);
				z.health = 0;
				Destroy (z.gameObject, 3f);

				Debug.Log ("NETZOMBIE_DESTROYED");
			}

			if (updateRequired) {
				updateRequired = false;
			}
		}

	}
}

/// <summary>
/// Per-slot record. Each of its three collections is locked on itself when its own methods or
/// NetworkScript.Update touch it.
/// </summary>
public class NetworkPlayerData
{
	public bool enabled;
	public int level;
	public CharacterGender gender;
	public int headType;
	public int bodyType;
	public int weaponType;
	public Vector3 position;
	public int targetID;
	public Vector3 targetPosition;

	public Dictionary<int, NetworkZombieData> zombies = new Dictionary<int, NetworkZombieData> ();
	/// <summary>
	/// Filled by AddHit with hits made by this side. zombieHitsIn holds hits to apply to local
	/// zombies and is emptied by NetworkScript.Update.
	/// </summary>
	public List<NetworkZombieHit> zombieHitsOut = new List<NetworkZombieHit>();
	public List<NetworkZombieHit> zombieHitsIn = new List<NetworkZombieHit>();

	public void AddHit(int zID, int pID, float damage, bool numb, bool crit)
	{
		lock (zombieHitsOut) {
			zombieHitsOut.Add (new NetworkZombieHit{ zombieID = zID, ownerID = pID, damage = damage, numb = numb, critical = crit });
		}
	}

	public void AddIncomingHit(NetworkZombieHit hit)
	{
		lock (zombieHitsIn) {
			zombieHitsIn.Add (hit);
		}
	}

	public bool HasZombie(int zid)
	{
		bool ret = false;
		lock (zombies) {
			ret = zombies.ContainsKey (zid);
		}
		return ret;
	}
}

public class NetworkZombieData
{
	public int id;
	public float health;
	public int level;
	public int zombieType;
	public Vector3 position;

	/// <summary>
	/// The network index of the player the zombie chases, or -1 for none.
	/// </summary>
	public int targetID;
	public Vector3 targetPosition;
}

public class NetworkZombieHit
{
	public int zombieID, ownerID;
	public float damage;
	public bool numb, critical;
}
