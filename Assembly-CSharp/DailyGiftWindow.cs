/*
 * Shows a gift popup at most once per calendar day. CheckShow compares today with the day stored
 * under "LAST_DATE" in PlayerPrefs. On a new day it saves today and starts showDialog. showDialog
 * waits, calls init to pick the gift, then activates this window. Click_Collect later places that
 * gift in the player's inventory.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class DailyGiftWindow : MonoBehaviour
{
    public Image item_icon;

    private InventoryItemBase item;

    public GameObject button_Collect;
    public GameObject button_Ad;

    private void init(bool firstStart)
    {
        // Seeding with (year + month + day) * 13 gives the same gift all day. Dates with equal
        // sums share a seed, for example month 3 day 1 and month 1 day 3. This reseeds Unity's
        // global random state for every later caller.
        UnityEngine.Random.InitState((DateTime.Now.Year+DateTime.Now.Month+DateTime.Now.Day)*13);

        // A first start always gives a fixed wrench. Otherwise Range(0,10) returns 0..9, so values
        // 0..6 give a weapon 7 times in 10 and the generic pool covers the other 3.
        if(firstStart)
            item = Weapon.generate(Weapons.Wrench, WeaponConditions.Scruffy,1);
        else if(UnityEngine.Random.Range(0,10)<7)
        {
            Weapon wpn = Weapon.generate(PlayerProfile.current.playerLevel);
            // Lowering minLevel to the player's level lets the gift be equipped at once, because
            // the inventory details only enable Equip when minLevel <= playerLevel.
            wpn.minLevel = Mathf.Min(wpn.minLevel,PlayerProfile.current.playerLevel);
            item = wpn;
        }
        else
        {
            // Listing medikit, flashlight and compass twice gives each a 2/11 chance. The other
            // five entries get 1/11 each.
            GenericItems[] giftPool = {GenericItems.Good_Medikit,
                GenericItems.Flashlight, GenericItems.Compass,
                 GenericItems.Good_Medikit,
                GenericItems.Flashlight, GenericItems.Compass,
                GenericItems.Canned_Food,
                GenericItems.Syringe, GenericItems.Rifle_Ammo,  GenericItems.Pistol_Ammo, GenericItems.Shotgun_Shells};
            GenericItem itm = new GenericItem();
            // The integer Range excludes its maximum, so the index runs 0..10 across all 11
            // entries.
            itm.item = giftPool[UnityEngine.Random.Range(0, giftPool.Length)];
            item = itm;
        }
        item_icon.sprite = GuiScript.current.GetItemIcon(item);
        button_Collect.SetActive(true);
        button_Ad.SetActive(false);
    }
        
    public void CheckShow()
    {
        // The stored value is the Ticks of a midnight. The default "0" marks a profile that has
        // never seen the gift, which also drives firstStart.
        long lLastDate = long.Parse(PlayerPrefs.GetString("LAST_DATE", "0"));
        DateTime dtLastDate = DateTime.MinValue;
        if (lLastDate!=0)
            dtLastDate = new DateTime(lLastDate).Date;

        bool firstStart = lLastDate == 0;
        
        // MinValue makes the first run always pass. A clock set back to an earlier day shows
        // nothing until the stored day has passed.
        if(System.DateTime.Now.Date > dtLastDate)
        {
            PlayerPrefs.SetString("LAST_DATE", System.DateTime.Now.Date.Ticks.ToString());
            PlayerPrefs.Save();
            // The coroutine runs on GuiScript.current because a coroutine cannot be started on an
            // inactive GameObject, and this window is only activated afterwards.
            GuiScript.current.StartCoroutine(showDialog(firstStart));
        }
    }

    private IEnumerator showDialog(bool firstStart)
    {
        // The delay is 10 seconds on a first start and 3 seconds otherwise.
        yield return new WaitForSeconds(firstStart?10:3);
        init(firstStart);
        gameObject.SetActive(true);
        GuiScript.current.audio_alert.Play();
    }

    public void Click_Collect()
    {
        // Finds the first empty slot. If every slot is full, index stays -1 and the gift
        // overwrites the last slot.
        int index = -1;
        for (int i = 0; i < PlayerProfile.current.inventory.Length; i++)
            if (PlayerProfile.current.inventory[i] == null)
            {
                index = i;
                break;
            }

        if (index < 0)
            index = PlayerProfile.current.inventory.Length - 1;
        PlayerProfile.current.inventory[index] = item;
        GuiScript.current.audio_alert.Play();
        // An ad plays only outside the PRO version, and only when the Advertisement service
        // reports one ready.
        if(!PlayerProfileScript.PRO_VERSION)
            if (UnityEngine.Advertisements.Advertisement.IsReady())
                UnityEngine.Advertisements.Advertisement.Show();
        gameObject.SetActive(false);
    }

    public void Click_CollectAd()
    {
        OnAdCompleted();
    }

    public void OnAdCompleted()
    {
    }
}
