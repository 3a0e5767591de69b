/*
 * Drives the locally controlled player each frame, keeping its health, stamina, equipment and HUD
 * in step with the shared PlayerProfile.current record. Update first regenerates health, copies
 * appearance and weapon into the character model, refreshes quest arrows and bars, and drops
 * targets that are dead or already looted. It then reads a tap or click, which a raycast turns
 * into a ground point, a zombie or a loot box to go to. update_Movement walks toward that target
 * and, once in range, starts timed coroutines that strike zombies or open boxes. Other code
 * damages the player through hit and uses consumables through the Use methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
/// <summary>
/// Управляет здоровьем, передвижением и состоянием игрока
/// Считывает входящие команды и выполняет их
/// </summary>
public class PlayerScript : MonoBehaviour, IPlayer
{
	public const bool MORTAL = true;

	/// <summary>
	/// Last instance to wake; set again in Start so it still points here if another instance woke
	/// in between.
	/// </summary>
	public static PlayerScript current;

	public AudioSource audio_Footsteps;
	public AudioSource audio_Blade;
	public AudioSource audio_Bat;
	public AudioSource audio_Pistol;
	public AudioSource audio_Shotgun;
	public AudioSource audio_Rifle;
	public AudioSource audio_Loot;

	public GameObject attackMarker;
	public GameObject moveMarker;
	public GameObject lootMarker;

	public GameObject flashlight;
	public GameObject lighter;

	public GameObject[] quest_dir_markers;

	public GameObject enemy_UI;
	public UIUnitFrame_Bar enemy_HealthBar;
	public Image enemy_Icon;
	public Text enemy_Level;

	public UIUnitFrame_Bar profile_HealthBar;
	public UIUnitFrame_Bar profile_StaminaBar;
	public Text profile_Level;

	private Rigidbody rb;
	private Vector3 targetPosition;
	/// <summary>
	/// At most one of targetZombie and targetLootBox is set by input handling; a zombie takes
	/// priority in Update and update_Movement.
	/// </summary>
	private ZombieScript targetZombie;
	private LootBoxScript targetLootBox;
	private CharacterModelScript model;

    /// <summary>
    /// Seconds until the next attack may start; reset to 0.6 when an attack begins.
    /// </summary>
    private float attackTimer = 0;
    /// <summary>
    /// Seconds the player stays stunned after a knockout hit; movement and attacks pause while it
    /// is above zero.
    /// </summary>
    private float blockedTimer = 0;

    public Vector3 getTargetPosition() { return targetPosition; }
    public ZombieScript getTargetZombie() { return targetZombie; }
    /// <summary>
    /// Makes the player stand still: the move target becomes the current position and both attack
    /// and loot targets are cleared.
    /// </summary>
    public void resetTarget()
	{
		this.targetPosition = this.transform.position;
		this.targetLootBox = null;
		this.targetZombie = null;
	}

    void Awake()
    {
        current = this;
	}

	void Start()
	{
		rb = GetComponent<Rigidbody>();
		current = this;
		targetPosition = transform.position;
		model = GetComponentInChildren<CharacterModelScript>();
	}

    // Update is called once per frame
    void Update()
	{
		// Living players regain one health point per second up to maxHealth; a player at zero
		// stays dead.
		if (PlayerProfile.current.health > 0)	PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + Time.deltaTime, 0, PlayerProfile.current.maxHealth);

		model.gender = PlayerProfile.current.gender;
		model.headIndex = PlayerProfile.current.headType;
		model.bodyIndex = PlayerProfile.current.bodyType;
		// A negative weaponIndex means nothing is equipped, shown as weapon model -1.
		if (PlayerProfile.current.weaponIndex >= 0)
		{
			model.weaponIndex = (int)(PlayerProfile.current.inventory[PlayerProfile.current.weaponIndex] as Weapon).type;
		}
		else
		{
			model.weaponIndex = -1;
		}

		// Five arrow slots exist; arrows point only in world level 0, one per active quest, and
		// extra slots are hidden.
		for (int i = 0; i < 5; i++)
		{
			if (PlayerProfile.current.worldLevel == 0  && i < PlayerProfile.current.activeQuests.Count)
			{
				Vector3 destVector = PlayerProfile.current.activeQuests[i].GetDestinationCityCoords();

				quest_dir_markers[i].transform.LookAt(destVector, Vector3.up);
				quest_dir_markers[i].SetActive(true);
			}
			else
			{
				quest_dir_markers[i].SetActive(false);
			}
		}

		profile_HealthBar.maxValue = Mathf.RoundToInt(PlayerProfile.current.maxHealth);
		profile_HealthBar.value = Mathf.RoundToInt(PlayerProfile.current.health);
		profile_StaminaBar.maxValue = Mathf.RoundToInt(PlayerProfile.current.maxStamina);
		profile_StaminaBar.value = Mathf.RoundToInt(PlayerProfile.current.stamina);
		profile_Level.text = PlayerProfile.current.playerLevel.ToString();

		// Targets that died or were emptied since the last frame are dropped before input, so a
		// new tap can replace them and the markers below don't show them.
		if (targetZombie != null && targetZombie.isDead())
		{
			targetZombie = null;
		}
		if (targetLootBox != null && targetLootBox.isLooted)
		{
			targetLootBox = null;
		}

		if (Application.isMobilePlatform)
        {
			updateInput_Mobile();
		}
		else
        {
			updateInput_Desktop();
		}

        // Chasing a zombie follows its current position every frame; the marker hovers 0.2 above
        // the target and spins at 120 degrees per second.
        if (targetZombie != null)
        {
			targetPosition = targetZombie.transform.position;

            moveMarker.SetActive(false);
            lootMarker.SetActive(false);
            attackMarker.SetActive(true);
			attackMarker.transform.position = targetPosition + new Vector3 (0, 0.2f, 0);
			attackMarker.transform.rotation = Quaternion.Euler(0, Time.timeSinceLevelLoad * 120, 0);

			enemy_UI.SetActive(true);
			enemy_HealthBar.value = 0;
			enemy_HealthBar.maxValue = Mathf.RoundToInt(targetZombie.maxHealth);
			enemy_HealthBar.value = Mathf.RoundToInt(targetZombie.health);
			enemy_Level.text = targetZombie.level.ToString();
			enemy_Icon.sprite = GuiScript.current.zombieIcons[(int)targetZombie.type];
		}
		else if (targetLootBox != null)
        {
			enemy_UI.SetActive(false);
			targetPosition = targetLootBox.transform.position;

			attackMarker.SetActive(false);
			moveMarker.SetActive(false);
			lootMarker.SetActive(true);
			lootMarker.transform.position = targetPosition + new Vector3(0, 0.2f, 0);
			lootMarker.transform.rotation = Quaternion.Euler(0, Time.timeSinceLevelLoad * 120, 0);
		}
		else
		{
			enemy_UI.SetActive(false);
			attackMarker.SetActive(false);
			lootMarker.SetActive(false);
			moveMarker.transform.position = targetPosition + new Vector3(0, 0.2f, 0);
			moveMarker.transform.rotation = Quaternion.Euler(0, Time.timeSinceLevelLoad * 120, 0);
		}

		// The flashlight wins over the lighter, so at most one light object is active.
		flashlight.SetActive(PlayerProfileScript.hasFlashlight);
		lighter.SetActive(PlayerProfileScript.hasLighter && !PlayerProfileScript.hasFlashlight);

		update_Movement();
	}

	void update_Movement()
    {
        // Only horizontal velocity is set below; the vertical part is carried over so gravity and
        // falling keep working.
        float velY = rb.velocity.y;
        Vector3 v = Vector3.zero;

        // A dead player only plays the death animation; returning here also stops the attack timer
        // and leaves the body's velocity unchanged.
        if (PlayerProfile.current.health <= 0) {
			model.setAnimation(CharacterAnimation.Death, false);
			return;
		}
        // While stunned the damage animation plays and v stays zero, so the player halts.
        if (blockedTimer > 0)
        {
			model.setAnimation(CharacterAnimation.Damage, false);
			blockedTimer -= Time.deltaTime;
		}
        else if (targetZombie != null || targetLootBox != null)
		{

			Vector3 attackNodePos = targetZombie != null ? targetZombie.transform.position : targetLootBox.transform.position;
			// Flattening to the player's height keeps LookAt from tilting the body up or down.
			attackNodePos.y = transform.position.y;

			transform.LookAt(attackNodePos, Vector3.up);

			Weapon w = null;
			if (PlayerProfile.current.weaponIndex >= 0)
			{
				w = PlayerProfile.current.inventory[PlayerProfile.current.weaponIndex] as Weapon;
			}
			else
            {
				// With nothing equipped the player attacks with a temporary melee weapon dealing 1
				// to 10.
				w = new Weapon { minDamage = 1, maxDamage = 10, type = Weapons.Batton };
            }

            // Guns fire from 7 units only at zombies; melee and loot boxes need the player within
            // 1.2 units.
            bool isRangedAttack = w.isGun && targetZombie != null;

            if (Vector3.Distance(attackNodePos, transform.position) > (isRangedAttack ? 7f : 1.2f))
            {
                // Approaching runs at 5 units per second while stamina remains and walks at 2.5
                // once it is spent; moving drains 5 stamina per second and standing restores 10.
                if (canWalk())
                {
					if (PlayerProfile.current.stamina <= 0)
					{
						v =  transform.forward * 2.5f;
						model.setAnimation(CharacterAnimation.Walk, false);
					}
					else
					{
						v = transform.forward * 5;
						model.setAnimation(CharacterAnimation.Run, false);
					}
                    PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina - Time.deltaTime * 5, 0, PlayerProfile.current.maxStamina);
					audio_Footsteps.volume = 1;
				}
				else
                {
					model.setAnimation(CharacterAnimation.Idle, false);
					audio_Footsteps.volume = 0;
					PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + Time.deltaTime * 10, 0, PlayerProfile.current.maxStamina);
				}
            }
			else
            {
                // A new attack starts only when the 0.6 second cooldown has run out; otherwise the
                // matching attack animation keeps playing.
                if (attackTimer <= 0)
                {
					attackTimer = 0.6f;
					if (targetZombie != null)
					{
						if (w.isGun)
						{
							// A gun fires only with a clear line to the zombie and ammo for its
							// class; otherwise the player idles, and the cooldown still restarts
							// so the check repeats every 0.6 seconds.
							if (canShoot(targetZombie.transform) && hasAmmo(w))
							{
								model.setAnimation(CharacterAnimation.Attack_Gun, true);
								// Gunshots land 0.05 seconds after the animation starts, melee
								// blows 0.3 seconds after, so damage follows the swing.
								StartCoroutine(hitZombieTimed(targetZombie, w, 0.05f));
							}
							else
							{
								model.setAnimation(CharacterAnimation.Idle, false);
							}
						}
						else
						{
							StartCoroutine(hitZombieTimed(targetZombie, w, 0.3f));
							model.setAnimation(CharacterAnimation.Attack_Melee, true);
						}
					}
					else
					{
						StartCoroutine(hitLootBox(targetLootBox));
						model.setAnimation(CharacterAnimation.Attack_Melee, true);
					}
                }
				else //показываем анимацию, но без сброса триггера
                {
                    if (w.isGun)
					{
						model.setAnimation(CharacterAnimation.Attack_Gun, false);
					}
					else
					{
						model.setAnimation(CharacterAnimation.Attack_Melee, false);
					}
				}
				audio_Footsteps.volume = 0;
            }
            
        }
        else
        {
            // With no target the player heads for the tapped point and stops within 0.5 units,
            // which also hides the move marker.
            Vector3 destinationPos = targetPosition;
			destinationPos.y = transform.position.y;

			if (Vector3.Distance(destinationPos, transform.position) > 0.5f)
			{
				transform.LookAt(destinationPos, Vector3.up);

				if (canWalk())
				{
					if (PlayerProfile.current.stamina <= 0)
					{
						v = transform.forward * 2.5f;
						model.setAnimation(CharacterAnimation.Walk, false);
					}
					else
					{
						v = transform.forward * 5;
						model.setAnimation(CharacterAnimation.Run, false);
					}
					PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina - Time.deltaTime * 5, 0, PlayerProfile.current.maxStamina);
					audio_Footsteps.volume = 1;
				}
				else
				{
					model.setAnimation(CharacterAnimation.Idle, false);
					audio_Footsteps.volume = 0;
					PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + Time.deltaTime * 10, 0, PlayerProfile.current.maxStamina);
				}
				moveMarker.SetActive(true);
			}
            else
            {
                model.setAnimation(CharacterAnimation.Idle, false);
				audio_Footsteps.volume = 0;
				moveMarker.SetActive(false);
				PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + Time.deltaTime * 10, 0, PlayerProfile.current.maxStamina);
			}
		}

		// The timer keeps counting down on every branch but death's, so it can go negative; that
		// only means an attack is ready.
		attackTimer -= Time.deltaTime;

		v.y = velY;
		rb.velocity = v;
	}

	/// <summary>
	/// Opens the box 0.3 seconds after the swing starts, with the loot sound.
	/// </summary>
	IEnumerator hitLootBox(LootBoxScript box)
    {
		yield return new WaitForSeconds(0.3f);
		audio_Loot.Play();
		box.loot();
    }

	/// <summary>
	/// Waits the given delay, then applies the hit to the zombie captured when the attack started.
	/// </summary>
	IEnumerator hitZombieTimed (ZombieScript zombie, Weapon w, float time)
    {
		yield return new WaitForSeconds(time);
		hitZombie(zombie, w);
    }

	void hitZombie (ZombieScript zombie, Weapon w)
    {
        // Rifle, shotgun and pistol are tested before blade; any other weapon, the bare-hand
        // default included, plays the bat sound.
        if (w.isRifle)
        {
			audio_Rifle.Play();
		}
        else if (w.isShotgun)
        {
			audio_Shotgun.Play();
		}
        else if (w.isPistol)
        {
			audio_Pistol.Play();
		}
        else if (w.isBlade)
        {
			audio_Blade.Play();
		}
        else
		{
			audio_Bat.Play();
		}

		if (w.isGun)
		{
			// The muzzle flash appears one unit in front of the weapon slot and is removed after
			// half a second.
			Destroy(Instantiate(Prefabs.current.effects_gunBurst, model.getWeaponSlot().position + model.getWeaponSlot().forward, model.getWeaponSlot().rotation), 0.5f);
		}

		Destroy(Instantiate(Prefabs.current.effects_zombieHitSplash, zombie.transform.position + Vector3.up, Quaternion.identity), 2.0f);
		Debug.Log("HIT!");
		zombie.hit(w);

		// One round of the matching ammo class is spent per hit; blades and blunt weapons use
		// none.
		if (w.isPistol)
        {
			PlayerProfile.current.ammo_pistol--;
        }
        else if (w.isShotgun)
        {
			PlayerProfile.current.ammo_shotgun--;
		}
        else if( w.isRifle)
        {
			PlayerProfile.current.ammo_rifle--;
		}
	}

	/// <summary>
	/// Acts only on a single touch that is neither over UI nor blocked by an open window or
	/// selected UI element; both new and moving touches steer, so dragging keeps moving the target.
	/// </summary>
	void updateInput_Mobile()
    {
		if (!GuiScript.hasWindow && EventSystem.current.currentSelectedGameObject == null && Input.touchCount == 1 && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
		{
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved)
			{
				Ray touchRay = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, 0));

				updateInput_handleTouch(touchRay);
			}
		}
	}

	/// <summary>
	/// Holding the left mouse button retargets every frame while the pointer is off UI and no
	/// window is open.
	/// </summary>
	void updateInput_Desktop()
    {
		if (!GuiScript.hasWindow && !EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButton(0))
		{
			Ray touchRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

			updateInput_handleTouch(touchRay);
		}
	}

	void updateInput_handleTouch(Ray ray)
    {
		// Triggers are included here so a tap can pick zombies and loot boxes by their trigger
		// colliders; canWalk and canShoot switch this global setting off before their own
		// raycasts.
		Physics.queriesHitTriggers = true;
		RaycastHit hit; 
		// Only Default and Zombies layers within 60 units count; a miss leaves all targets
		// unchanged.
		if (Physics.Raycast(ray, out hit, 60, LayerMask.GetMask(new string[] { "Default", "Zombies" })))
		{
			Vector3 hitPosition = hit.point;
			// The ground point is flattened to y 0 before use as the move target.
			hitPosition.y = 0;
			targetPosition = hitPosition;

			//обновление цели для атаки зомби или лутания сундука
			if (hit.collider.gameObject.tag == "Zombie")
			{
				targetLootBox = null;
				targetZombie = hit.collider.gameObject.GetComponent<ZombieScript>();
				targetPosition = targetZombie.transform.position;
			}
			else if (hit.collider.gameObject.tag == "LootBox")
			{
				targetZombie = null;
				targetLootBox = hit.collider.gameObject.GetComponent<LootBoxScript>();
				// A box already looted is ignored, and the player walks to the tapped spot
				// instead.
				if (!targetLootBox.isLooted)
				{
					targetPosition = targetLootBox.transform.position;
				}
				else
				{
					targetLootBox = null;
				}
			}
			else
			{
				targetZombie = null;
				targetLootBox = null;
			}
		}
	}

	/// <summary>
	/// Probes 0.65 units from chest height toward targetPosition; any solid collider but a loot box
	/// stops movement, so boxes never block the approach to themselves.
	/// </summary>
	bool canWalk()
    {
		Ray ray = new Ray(this.transform.position + Vector3.up, ((targetPosition) - this.transform.position).normalized);
		Physics.queriesHitTriggers = false;
		if (Physics.Raycast(ray, out RaycastHit hit, 0.65f))
		{
			if (hit.collider.gameObject.tag == "LootBox")
				return true;
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Only pistols, shotguns and rifles have ammo; any other weapon reports none.
	/// </summary>
	bool hasAmmo (Weapon w)
    {
        if (w.isPistol)
        {
			return PlayerProfile.current.ammo_pistol > 0;
        }
        else if (w.isShotgun)
        {
			return PlayerProfile.current.ammo_shotgun > 0;
		}
		else if (w.isRifle)
        {
			return PlayerProfile.current.ammo_rifle > 0;
        }
        else
        {
			return false;
        }
    }

	/// <summary>
	/// Shooting needs the first solid collider within 7.5 units along the line to the target to be
	/// the target's own object; a wall or another zombie in between blocks it.
	/// </summary>
	bool canShoot(Transform targetObject)
	{
		Ray ray = new Ray(this.transform.position + Vector3.up, ((targetObject.transform.position) - this.transform.position).normalized);
		Physics.queriesHitTriggers = false;
		if (Physics.Raycast(ray, out RaycastHit hit, 7.50f))
		{
			if (hit.collider.gameObject.GetInstanceID() == targetObject.gameObject.GetInstanceID())
				return true;
			return false;
		}
		else
		{
			return false;
		}
	}

	//нанесение урона игроку
	public bool hit (float damage, bool knockOut)
    {
		// Health is clamped at zero, and Update then stops regeneration and plays death.
		PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health - damage, 0, PlayerProfile.current.maxHealth);
		
		// A knockout stuns for one second and shows the floating notice.
		if (knockOut)
		{
			blockedTimer = 1;
			model.setAnimation(CharacterAnimation.Damage, true);
			FlyingTextScript.Show("numbed", Color.red, this.transform.position + new Vector3(0, 1, 0));
		}

		Destroy(Instantiate(Prefabs.current.effects_playerHitSplash, this.transform.position + Vector3.up, Quaternion.identity), 2.0f);
		// Always returns false.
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

	/// <summary>
	/// Health or stamina is only restored when the item was actually consumed, and the click sound
	/// plays either way; this one heals 50, the large one 125, water gives 25 stamina and lemonade
	/// 50.
	/// </summary>
	public void UseMedikit ()
	{
        if (PlayerProfile.current.ConsumeItem(GenericItems.Normal_Medikit))
		{
			PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 50, 0, PlayerProfile.current.maxHealth);
		}
		GuiScript.current.audio_click.Play();
	}
	public void UseMedikitLarge()
	{
		if (PlayerProfile.current.ConsumeItem(GenericItems.Good_Medikit))
		{
			PlayerProfile.current.health = Mathf.Clamp(PlayerProfile.current.health + 125, 0, PlayerProfile.current.maxHealth);
		}
		GuiScript.current.audio_click.Play();
	}
	public void UseWater()
    {
		if (PlayerProfile.current.ConsumeItem(GenericItems.Water_Bottle))
		{
			PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + 25, 0, PlayerProfile.current.maxStamina);
		}
		GuiScript.current.audio_click.Play();
	}
	public void UseLemonade()
	{
		if (PlayerProfile.current.ConsumeItem(GenericItems.Lemonade))
		{
			PlayerProfile.current.stamina = Mathf.Clamp(PlayerProfile.current.stamina + 50, 0, PlayerProfile.current.maxStamina);
		}
		GuiScript.current.audio_click.Play();
	}

	/// <summary>
	/// The player's identity is its network index from NetworkScript.
	/// </summary>
	public int getID()
    {
		return NetworkScript.current.playerNetworkIndex;
    }
}
