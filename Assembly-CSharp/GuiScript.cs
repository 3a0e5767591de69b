/*
 * Drives the in-game HUD. Each frame it shows the dim panel while any window is open, animates and
 * then hides the timed alert, and shows the ammo count for the equipped gun. It also pauses game
 * time while a window or alert is up, except in multiplayer. Other scripts reach it through the
 * static current and call ShowAlert or closeWindows. The static hasWindow tells them whether a
 * window was open on the last frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuiScript : MonoBehaviour {

    public const int WINDOW_TRADE = 3;
    public const int WINDOW_NPC = 4;
    public const float ALERT_DURATION = 3;

    public AudioSource audio_click;
    public AudioSource audio_alert;
    public GameObject windowPanel;
    public GameObject[] windows;
    public Sprite[] playerIcons_Male;
    public Sprite[] playerIcons_Female;
    public Sprite[] itemIcons_Weapons;
    public Sprite[] itemIcons_Generic;
    public Sprite[] zombieIcons;

    public Image playerImage;
    public Image ammo_image;
    public Text ammo_label;
    public RectTransform alert;
    public DailyGiftWindow window_dailygift;

    public static GuiScript current = null;
    public static bool hasWindow = false;

    private float alertTime = 0;

    /// <summary>
    /// current is set in Awake as well as in Start, so other scripts' Start methods can already use
    /// it.
    /// </summary>
    void Awake() {
        current = this;
    }

	// Use this for initialization
	void Start () {
        current = this;

        // headType indexes the icon array for the player's gender, so both arrays need an entry
        // for every head type.
        if (PlayerProfile.current.gender == CharacterGender.Male)
            playerImage.sprite = playerIcons_Male[PlayerProfile.current.headType];
        else
            playerImage.sprite = playerIcons_Female[PlayerProfile.current.headType];

        window_dailygift.CheckShow();
    }

    // Update is called once per frame
    void Update() {
        // hasWindow is recomputed from scratch each frame and is true if at least one window
        // object is active.
        hasWindow = false;

        foreach(GameObject 
            window in windows) {
            hasWindow = hasWindow || window.activeSelf;
        }

        windowPanel.SetActive(hasWindow);

        if(alertTime > 0) {
            // The countdown uses unscaled time because the last block sets timeScale to 0 while
            // the alert shows; scaled time would freeze the countdown.
            alertTime -= Time.unscaledDeltaTime;
            alert.gameObject.SetActive(alertTime > 0);

            // A sine over the three seconds, times 5 and clamped, makes the alert pop in and out.
            // At alertTime 2.9 the scale is about 0.52, and it stays at 1 from about 2.81 down to
            // 0.19.
            float scale = Mathf.Clamp(Mathf.Sin(Mathf.PI * alertTime / ALERT_DURATION) * 5, 0, 1);
            alert.localScale = new Vector3(scale, scale, 1);
        }
        else alert.gameObject.SetActive(false);

        if(PlayerProfile.current.weaponIndex >= 0) {
            // weaponIndex points into the inventory, and a non-negative value is cast to Weapon.
            Weapon weapon = (Weapon)PlayerProfile.current.inventory[PlayerProfile.current.weaponIndex];

            bool show = weapon.isGun;
            ammo_image.gameObject.SetActive(show);
            if (show) {
                if (weapon.isPistol) {
                    ammo_label.text = PlayerProfile.current.ammo_pistol.ToString();
                    // The icon arrays are indexed by enum value, so their order must follow the
                    // GenericItems and Weapons enums.
                    ammo_image.sprite = itemIcons_Generic[(int)GenericItems.Pistol_Ammo];
                }
                else if(weapon.isShotgun) {
                    ammo_label.text = PlayerProfile.current.ammo_shotgun.ToString();
                    ammo_image.sprite = itemIcons_Generic[(int)GenericItems.Shotgun_Shells];
                }
                else if(weapon.isRifle) {
                    ammo_label.text = PlayerProfile.current.ammo_rifle.ToString();
                    ammo_image.sprite = itemIcons_Generic[(int)GenericItems.Rifle_Ammo];
                }
            }
        }
        else ammo_image.gameObject.SetActive(false);

        // In multiplayer the game is never paused here, even while a window is open.
        if ((hasWindow || alertTime > 0) && !LANMultiplayerScript.IsMultiplayer) 
            Time.timeScale = 0;
        else Time.timeScale = 1;
    }

    public void closeWindows() {
        foreach (GameObject window in windows)
            window.SetActive(false);
    }

    public void ShowAlert(string alertText) {
        alert.GetComponent<Text>().text = alertText;
        alertTime = ALERT_DURATION;
        audio_alert.Play();
    }
    /// <summary>
    /// Calls ShowAlert after a delay. WaitForSeconds counts scaled time, so the delay does not
    /// advance while Update holds timeScale at 0.
    /// </summary>
    public void ShowAlertTimed(string alertText, float seconds) {
        StartCoroutine(showAlertTimedCoroutine(alertText, seconds));
    }
    private IEnumerator showAlertTimedCoroutine(string alertText, float seconds) {
        yield return new WaitForSeconds(seconds);
        ShowAlert(alertText);
    }

    /// <summary>
    /// A weapon maps through its type into itemIcons_Weapons; any other item is cast to GenericItem
    /// and maps through its item value.
    /// </summary>
    public Sprite GetItemIcon(InventoryItemBase item) {
        if (item.ItemType == InventoryItemType.Weapon) {
            Weapons weapon = ((Weapon)item).type;
            return itemIcons_Weapons[(int)weapon];
        }
        else {
            GenericItems generic = ((GenericItem)item).item;
            return itemIcons_Generic[(int)generic];
        }
    }
}
