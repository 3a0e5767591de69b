/*
 * Hands out rewards when the player opens a loot box or kills a zombie, writing straight into
 * PlayerProfile.current (inventory, ammo, money, active quests). Each gain is announced with
 * FlyingTextScript or a GuiScript alert. A box with a quest ID only advances that quest's first
 * step, while any other box rolls for a tool, a generic item, money or nothing. LootZombie is the
 * static counterpart for zombie drops, with lower odds and half the money range, and it has no
 * collider to switch off.
 */
using UnityEngine;

public class LootBoxScript : MonoBehaviour {

	public LootBoxType type;
	public bool isLooted = false;
	/// <summary>
	/// A negative value marks an ordinary random-loot box; zero or above ties the box to the active
	/// quest with that id.
	/// </summary>
	public int questID = -1;

	public virtual void loot(){
		Debug.Log ("LOOT: " + type.ToString ());
		isLooted = true;
		if (questID >= 0) {
			Quest q = null;
			// There is no break, so if several active quests share the id the last one wins; with
			// no match q stays null and only isLooted changes.
			foreach (Quest pq in PlayerProfile.current.activeQuests) {
				if (pq.id == questID) {
					q = pq;
				}
			}
			// Only a quest still at step 0 counts, and only then is the collider switched off, so
			// a box whose quest is absent or already advanced stays usable.
			if (q != null && q.questStep == 0) {
				if (q.id == 0) {
					Story.current.NextQuest ();
					GuiScript.current.ShowAlert(q.title);
				} else {
					q.questStep++;
					GuiScript.current.ShowAlert(Localizer.msg_questsolved);
				}
				this.gameObject.GetComponent<SphereCollider>().enabled = false;
			}
		} else {
			// Holds the first empty inventory slot, or -1 when every slot is filled; only the tool
			// and item results use it.
			int freeslot = -1;
			for (int i=0; i<PlayerProfile.current.inventory.Length; i++) {
				if (PlayerProfile.current.inventory [i] == null) {
					freeslot = i;
					break;
				}
			}
			// Integer Range excludes the max, so res is 0..9: 0 gives a tool (10%), 1 an item
			// (10%), 2..7 money (60%) and 8..9 nothing (20%).
			int res = Random.Range (0, 10);
			if (res == 0) { // random tool
				if (freeslot < 0) {
					FlyingTextScript.Show ("INVENTORY FULL!", Color.red, this.transform.position + new Vector3 (0, 2, 0));
				} else {
					Weapon w = Weapon.generate (PlayerProfile.current.playerLevel);
					PlayerProfile.current.inventory [freeslot] = w;
					FlyingTextScript.Show ("+ " + w.name, new Color (0.77f, 1, 0), this.transform.position + new Vector3 (0, 2, 0));
				}
			} else if (res == 1) { // random generic items
				// Codes run 0..32. The three ammo codes need no slot and go into counters capped
				// at 100, 100 and 250, e.g. 90 pistol ammo becomes 100, not 110.
				GenericItems itemcode = (GenericItems)Random.Range (0, 33);
				if (itemcode == GenericItems.Pistol_Ammo) {
					PlayerProfile.current.ammo_pistol = Mathf.Clamp(PlayerProfile.current.ammo_pistol + 20, 0, 100);
					FlyingTextScript.Show ("+ 20 " + itemcode.ToString ().Replace ('_', ' '), new Color (0.77f, 1, 0), this.transform.position + new Vector3 (0, 2, 0));
				} else if (itemcode == GenericItems.Shotgun_Shells) {
					PlayerProfile.current.ammo_shotgun = Mathf.Clamp(PlayerProfile.current.ammo_shotgun + 20, 0, 100);
					FlyingTextScript.Show ("+ 20 " + itemcode.ToString ().Replace ('_', ' '), new Color (0.77f, 1, 0), this.transform.position + new Vector3 (0, 2, 0));
				} else if (itemcode == GenericItems.Rifle_Ammo) {
					PlayerProfile.current.ammo_rifle = Mathf.Clamp(PlayerProfile.current.ammo_rifle + 20, 0, 250);
					FlyingTextScript.Show ("+ 20 " + itemcode.ToString ().Replace ('_', ' '), new Color (0.77f, 1, 0), this.transform.position + new Vector3 (0, 2, 0));
				} else {
					if (freeslot < 0) {
						FlyingTextScript.Show ("INVENTORY FULL!", Color.red, this.transform.position + new Vector3 (0, 2, 0));
					} else {			
						GenericItem gen = new GenericItem ();
						gen.item = itemcode;
						PlayerProfile.current.inventory [freeslot] = gen;
						FlyingTextScript.Show ("+ " + gen.GetName (), new Color (0.77f, 1, 0), this.transform.position + new Vector3 (0, 2, 0));
					}
				}
			} else if (res < 8) { // random money
				// The upper bound is exclusive: at player level 3 this gives 1..29.
				int money = Random.Range (1, PlayerProfile.current.playerLevel * 10);
				PlayerProfile.current.money += money;
				FlyingTextScript.Show ("+ " + money.ToString () + " $", new Color (0.77f, 1, 0), this.transform.position + new Vector3 (0, 2, 0));
			}
			// Switched off on every roll, including an empty one or a full inventory, so an
			// ordinary box pays out once.
			this.gameObject.GetComponent<SphereCollider>().enabled = false;
		}
	}

	public static void LootZombie(Vector3 pos){
		// res is 0..14: 0 gives a tool, 1 a generic item, 2..5 money and 6..14 nothing, i.e. 1/15,
		// 1/15, 4/15 and 9/15.
		int res = Random.Range (0, 15);
		if (res == 0) { // random tool
			int freeslot = -1;
			for (int i=0; i<PlayerProfile.current.inventory.Length; i++) {
				if (PlayerProfile.current.inventory [i] == null) {
					freeslot = i;
					break;
				}
			}
			if (freeslot < 0) {
				FlyingTextScript.Show ("INVENTORY FULL!", Color.red, pos + new Vector3 (0, 3, 0));
			} else {
				Weapon w = Weapon.generate (PlayerProfile.current.playerLevel);
				PlayerProfile.current.inventory [freeslot] = w;
				FlyingTextScript.Show ("+ " + w.name, new Color (0.77f, 1, 0), pos + new Vector3 (0, 3, 0));
			}
		} else if (res == 1) { // random generic items
			int freeslot = -1;
			for (int i=0; i<PlayerProfile.current.inventory.Length; i++) {
				if (PlayerProfile.current.inventory [i] == null) {
					freeslot = i;
					break;
				}
			}
			if (freeslot < 0) {
				FlyingTextScript.Show ("INVENTORY FULL!", Color.red, pos + new Vector3 (0, 3, 0));
			} else {			
				GenericItem gen = new GenericItem ();
				// Codes run 0..29 and are stored as an inventory item, without the ammo
				// special-casing that loot() does.
				gen.item = (GenericItems)Random.Range (0, 30);
				PlayerProfile.current.inventory [freeslot] = gen;
				FlyingTextScript.Show ("+ " + gen.GetName (), new Color (0.77f, 1, 0), pos + new Vector3 (0, 3, 0));
			}
		} else if (res < 6) { // random money
			// With the exclusive bound, level 3 drops 1..14 dollars.
			int money = Random.Range (1, PlayerProfile.current.playerLevel * 5);
			PlayerProfile.current.money += money;
			FlyingTextScript.Show ("+ " + money.ToString () + " $", new Color (0.77f, 1, 0), pos + new Vector3 (0, 3, 0));
		}
	}
}
