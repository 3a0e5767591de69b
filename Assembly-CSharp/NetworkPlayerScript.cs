/*
 * Moves and animates the avatar of another networked player from values that NetworkScript writes:
 * its look, its weapon, a target position and an optional target zombie. A living target zombie
 * overrides the target position. The avatar runs until it is within weapon range, then plays
 * attack animations, sounds and effects locally on a 0.6 second cooldown. No damage is dealt from
 * here, and its IPlayer hit method takes none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkPlayerScript : MonoBehaviour, IPlayer {

	public int networkIndex;
	/// <summary>
	/// -1 means no weapon; the avatar then attacks as if it held Weapons.Batton.
	/// </summary>
	public int weaponType = -1;

	public AudioSource audio_Footsteps;
	public AudioSource audio_Blade, audio_Bat, audio_Pistol, audio_Shotgun, audio_Rifle;

	public GameObject flashlight;
	public GameObject lighter;
	Rigidbody rb;

	Vector3 targetPosition = new Vector3 ();
	ZombieScript targetZombie;

	CharacterModelScript model;
	float attackTimer;
	// The other player's stamina is not sent: the avatar runs down and rests up its own, as the player does.
	float stamina = 100f;

	public CharacterGender gender;
	public int headType;
	public int bodyType;

	public void setTargetPostition(Vector3 position){
		targetPosition = position;
	}

	public void setTargetZombie(ZombieScript z){
		targetZombie = z;
	}

	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody> ();
		targetPosition = transform.position;
		model = GetComponentInChildren<CharacterModelScript> ();
	}

	// Update is called once per frame
	void Update () {

		model.gender = gender;
		model.headIndex = headType;
		model.bodyIndex = bodyType;
		model.weaponIndex = weaponType;

		// Once the zombie is dead it is dropped as the target, and the avatar heads for its target
		// position, which still holds the zombie's last position unless a newer one has been set.
		if (targetZombie != null && targetZombie.isDead ()) {
			targetZombie = null;
		}

		if (targetZombie != null) {
			targetPosition = targetZombie.transform.position;
		}

		update_Movement ();
	}

	void update_Movement(){

		// Vertical velocity is kept so gravity still acts while the horizontal speed is set
		// directly.
		float gravVel = rb.velocity.y;
		Vector3 newVel = Vector3.zero;

		if (targetZombie != null) {

			Vector3 targetLook = targetZombie.transform.position;
			targetLook.y = transform.position.y;

			transform.LookAt (targetLook, Vector3.up);

			Weapon w = null;
			if (weaponType >= 0) {
				// The damage values are never read; only the weapon type matters for the checks
				// below and in hitZombie.
				w = new Weapon{ minDamage = 1, maxDamage = 10, type = (Weapons) weaponType };
			} else {
				w = new Weapon{ minDamage = 1, maxDamage = 10, type = Weapons.Batton };
			}

			// Guns stop 7 units away and melee weapons 1.2 units. Out of range, the avatar runs at
			// speed 5 while stamina lasts, draining 5 per second, so a full 100 gives 20 seconds
			// of running before it drops to walking at 2.5.
			if (Vector3.Distance (targetLook, transform.position) > ((w.isGun && targetZombie != null) ? 7f : 1.2f)) {
				
				if (stamina <= 0) {
					newVel = transform.forward * 2.5f;
					model.setAnimation (CharacterAnimation.Walk);
				} else {
					newVel = transform.forward * 5f;
					model.setAnimation (CharacterAnimation.Run);
				}

				stamina = Mathf.Clamp (stamina - Time.deltaTime * 5f, 0, 100f);
				audio_Footsteps.volume = 1;

			} else {
				// A new attack starts only when the timer has run out; between attacks the attack
				// animation keeps playing. Effects are delayed by 0.05 seconds for guns and 0.3
				// seconds for melee.
				if (attackTimer <= 0) {
					attackTimer = .6f;
					if (w.isGun) {
						model.setAnimation (CharacterAnimation.Attack_Gun, true);
						StartCoroutine (hitZombieTimed (targetZombie, w, .05f));
					} else {
						StartCoroutine (hitZombieTimed (targetZombie, w, .3f));
						model.setAnimation (CharacterAnimation.Attack_Melee, true);
					}
				} else {
					if (w.isGun) {
						model.setAnimation (CharacterAnimation.Attack_Gun);
					} else {
						model.setAnimation (CharacterAnimation.Attack_Melee);
					}
				}

				audio_Footsteps.volume = 0;
			}

		} else {

			Vector3 targetLook = targetPosition;
			targetLook.y = transform.position.y;

			if (Vector3.Distance (targetLook, transform.position) > .5f) {
				transform.LookAt (targetLook, Vector3.up);
				newVel = transform.forward * 5f;
				model.setAnimation (CharacterAnimation.Run);
				audio_Footsteps.volume = 1;

			} else {
				model.setAnimation (CharacterAnimation.Idle);
				audio_Footsteps.volume = 0;
				// Stamina recovers only while idling at the target, at 10 per second, so it
				// refills from 0 to full in 10 seconds.
				stamina = Mathf.Clamp (stamina + Time.deltaTime * 10f, 0, 100f);
			}
		}

		// The timer counts down every frame, including while moving, so it can fall below zero.
		attackTimer -= Time.deltaTime;
		newVel.y = gravVel;
		rb.velocity = newVel;
	}

	IEnumerator hitZombieTimed(ZombieScript zombie, Weapon w, float time)
	{
		yield return new WaitForSeconds (time);
		// Only sounds and effects are produced; no damage reaches the zombie from this path.
		hitZombie (zombie, w);
	}

	void hitZombie(ZombieScript zombie, Weapon w)
	{
		if (w.isRifle) {
			audio_Rifle.Play ();
		}
		else if (w.isShotgun) {
			audio_Shotgun.Play ();
		}
		else if (w.isPistol) {
			audio_Pistol.Play ();
		}
		else if (w.isBlade) {
			audio_Blade.Play ();
		}
		else {
			audio_Bat.Play ();
		}

		if (w.isGun) {
			Destroy (Instantiate (Prefabs.current.effects_gunBurst, model.getWeaponSlot().position + model.getWeaponSlot().forward, model.getWeaponSlot().rotation), .5f);
		} 

		Destroy (Instantiate (Prefabs.current.effects_zombieHitSplash, zombie.transform.position + Vector3.up, Quaternion.identity), 2f);
	}

	//IPlayer***********************************************
	public bool hit(float damage, bool knockOut)
	{
		// Returns false for every call; the remote avatar takes no damage on this side.
		return false;
	}

	public Vector3 getPosition()
	{
		return transform.position;
	}

	public bool isEnabled()
	{
		return gameObject.activeSelf;
	}

	public int getID()
	{
		// This index is the target ID that NetworkScript sends for zombies chasing this avatar.
		return networkIndex;
	}
}
