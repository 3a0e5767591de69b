/*
 * Shows one character look, chosen by gender, body, head and weapon index, and drives its Animator
 * by state name. Update compares the public fields with the last applied values and rebuilds only
 * when one of them changed. A rebuild switches the gender model, activates the single chosen body
 * and head, and replaces the weapon under that gender's slot. Animation changes come from
 * setAnimation or from setting currentAnimation directly, and Update cross-fades whenever the
 * value differs from the last one played.
 */
using UnityEngine;

public class CharacterModelScript : MonoBehaviour {

	public GameObject model_male;
	public GameObject[] bodies_male;
	public GameObject[] heads_male;

	public GameObject model_female;
	public GameObject[] bodies_female;
	public GameObject[] heads_female;

	public Transform weaponSlot_Male;
	public Transform weaponSlot_Female;

	public GameObject[] weaponPrefabs;

	private CharacterGender lastGender;
	/// <summary>
	/// Starting at -1 forces a rebuild on the first Update, since bodyIndex begins at 0.
	/// </summary>
	private int lastBodyIndex = -1;
	private int lastHeadIndex = -1;
	private int lastWeaponIndex = -1;

	public CharacterGender gender;
	public int bodyIndex;
	public int headIndex;
	public int weaponIndex = -1;

	private GameObject currentWeapon;

	private CharacterAnimation lastAnimation;
	public CharacterAnimation currentAnimation;

	Animator anim;

	public Transform getWeaponSlot(){
		if(gender==CharacterGender.Male){
			return weaponSlot_Male;
		}else{
			return weaponSlot_Female;
		}
	}

	void Update(){
		if(bodyIndex!=lastBodyIndex || headIndex!=lastHeadIndex || gender!=lastGender || weaponIndex!=lastWeaponIndex){
			
			GameObject[] bodies;
			GameObject[] heads;

			if(gender==CharacterGender.Male){
				bodies = bodies_male;
				heads = heads_male;

				model_female.SetActive(false);
				model_male.SetActive(true);

				anim = model_male.GetComponent<Animator>();
			}else{
				bodies = bodies_female;
				heads = heads_female;

				model_male.SetActive(false);
				model_female.SetActive(true);

				anim = model_female.GetComponent<Animator>();
			}

			// Clamped values are written back so that the next frame's comparison with the last
			// applied values matches; without this, out-of-range input would trigger a rebuild
			// every frame.
			bodyIndex = Mathf.Clamp(bodyIndex,0,bodies.Length-1);
			headIndex = Mathf.Clamp(headIndex,0,heads.Length-1);
			weaponIndex = Mathf.Clamp(weaponIndex,-1,weaponPrefabs.Length-1);

		    for(int i=0; i<bodies.Length; i++){
				bodies[i].SetActive(i==bodyIndex);
			}
			for(int i=0; i<heads.Length; i++){
				heads[i].SetActive(i==headIndex);
			}

			if(currentWeapon!=null){
				Destroy(currentWeapon);
			}

			// A weaponIndex of -1 means no weapon is shown.
			if(weaponIndex>=0){
				currentWeapon = Instantiate(weaponPrefabs[weaponIndex],gender==CharacterGender.Male?weaponSlot_Male:weaponSlot_Female);
				currentWeapon.transform.localRotation = Quaternion.identity;
			}

			lastGender = gender;
			lastBodyIndex = bodyIndex;
			lastHeadIndex = headIndex;
			lastWeaponIndex = weaponIndex;
		}

		if(lastAnimation!=currentAnimation){
			if(currentAnimation==CharacterAnimation.Attack_Melee){
				// The state name is the enum name in lower case; Attack_Melee adds a random
				// variant from 1 to 3, for example attack_melee2.
				anim.CrossFade(currentAnimation.ToString().ToLower() + Random.Range(1,4)+"", 0.001f);
			}else{
				anim.CrossFade(currentAnimation.ToString().ToLower(), 0.001f);
			}
			lastAnimation = currentAnimation;
		}
	}

	public void setAnimation (CharacterAnimation charAnim, bool forceRestart = false){
		currentAnimation = charAnim;

		if(forceRestart){
			if(currentAnimation==CharacterAnimation.Attack_Melee){
				// Passing layer 0 and normalized time 0 restarts the state even when it is already
				// playing; lastAnimation is not updated on this path.
				anim.CrossFade(currentAnimation.ToString().ToLower() + Random.Range(1,4)+"", 0.001f,0,0);
			}else{
				anim.CrossFade(currentAnimation.ToString().ToLower(), 0.001f,0,0);
			}
		}else{
			if(lastAnimation!=currentAnimation){
				if(currentAnimation==CharacterAnimation.Attack_Melee){
					anim.CrossFade(currentAnimation.ToString().ToLower() + Random.Range(1,4)+"", 0.001f);
				}else{
					anim.CrossFade(currentAnimation.ToString().ToLower(), 0.001f);
				}
				lastAnimation = currentAnimation;
			}
		}
	}
}
