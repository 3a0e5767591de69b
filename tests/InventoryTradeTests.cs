/*
 * Drives the game scene through typed commands, frame counts and screen text, and checks the
 * results against PlayerProfile.current and the traders' stock. Each test starts from NewGame,
 * which clears the profile, loads the scene, decides whether today's gift counts as taken, plays
 * past the opening alert and removes the random zombies. InSafehouse builds on NewGame and beams
 * into the story safehouse, where Talk reaches a named person by clicking it. Printed swaps the
 * console writer for one test step so the ad line can be read back. Money checks are worked out
 * from the weapon's maxDamage, because the trader's stock is random.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>GameScene as the host builds it: the inventory, the quest log, the traders
/// and the daily gift.</summary>
public class InventoryTradeTests
{
    static PlayerProfile P { get { return PlayerProfile.current; } }

    /// <summary>A first start past the story alert, without the zombies that spawned at random;
    /// today's gift taken already unless asked for (the gift test plays it).</summary>
    static void NewGame(bool gift = false)
    {
        PlayerProfile.current = null;
        Play.Load("GameScene");
        // Storing today's date ticks under LAST_DATE makes the game treat today's gift as already
        // collected, so no gift window covers the screen. The gift tests skip this line or
        // overwrite the value.
        if (!gift) PlayerPrefs.SetString("LAST_DATE", DateTime.Now.Date.Ticks.ToString());
        // 150 frames carry the game past the "Find shelter!" alert before the zombies are removed.
        Play.Frames(150);
        foreach (var zombie in GameScript.currentLevelZombies.Values) UnityEngine.Object.Destroy(zombie.gameObject);
        GameScript.currentLevelZombies.Clear();
        Play.Frames(1);
    }

    /// <summary>In the story's safehouse, with the traders and residents.</summary>
    static void InSafehouse()
    {
        NewGame();
        Play.Run("click BeamToStory");
        Play.Frames(10);
    }

    /// <summary>Clicks the safehouse's person: the player walks there and talks.</summary>
    static NpcScript Talk(string name)
    {
        var npc = GameScript.current.level_safehouse.transform.Find(name).GetComponent<NpcScript>();
        // The click aims one unit above the person's origin, and the walk and the talk then take
        // the 90 frames below.
        var s = Camera.main.WorldToScreenPoint(npc.transform.position + Vector3.up);
        Play.Run(FormattableString.Invariant($"mouse {s.x} {s.y}"));
        Play.Frames(90);
        return npc;
    }

    /// <summary>What the action printed on the console (the ad stand-in's line, exceptions).</summary>
    static string Printed(Action action)
    {
        var old = Console.Out;
        var log = new StringWriter();
        // The log is wrapped with TextWriter.Synchronized so that writes from more than one thread
        // cannot interleave. The finally block restores the old writer even when the action
        // throws.
        Console.SetOut(TextWriter.Synchronized(log));
        try { action(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    static Weapon Wrench(int minLevel) { return Weapon.generate(Weapons.Wrench, WeaponConditions.Scruffy, minLevel); }

    [Fact]
    public void InventoryShowsStatsUsesEquipsDropsAndSpendsSkills()
    {
        NewGame();
        P.xp = 60; // level 1 ends at 65
        P.money = 250;
        P.ammo_pistol = 37;
        P.stamina = 10;
        P.inventory[2] = new GenericItem { item = GenericItems.Syringe };
        P.inventory[3] = Wrench(1);
        Play.Run("click Inventory");
        string screen = Play.Screen();
        // With xp 60 and level 1 ending at 65, the progress is 60 / 65 = 0.923, shown as 92.3%.
        Assert.Contains("\"Level Up: 92.3%\"", screen);
        Assert.Contains("\"250 $\"", screen);
        Assert.Contains("\"37\"", screen);

        Play.Run("click Item (2)");
        // The details panel lists the name, then the effect, then the Use button with its caption,
        // in that order.
        Assert.Contains("\"Syringe\"\n\"+100 Stamina\"\n[button Use]\n\"USE\"", Play.Screen());
        Play.Run("click Use");
        Assert.Equal(100, P.stamina);
        Assert.Null(P.inventory[2]);

        Play.Run("click Item (3)", "click Use");
        screen = Play.Screen();
        Assert.DoesNotContain("[button Item (3)]", screen); // equipping closes the window
        Assert.Contains("weapon Scruffy Wrench", screen);

        Play.Run("click Inventory", "click Item (3)", "click Drop");
        screen = Play.Screen();
        Assert.Null(P.inventory[3]);
        // Dropping the equipped wrench leaves the player with no weapon at all, and the details
        // panel closes.
        Assert.Contains("weapon none", screen);
        Assert.DoesNotContain("[button Use]", screen);

        Play.Run("click SkillGuns");
        // Spending one point on guns lowers the count to 4 and sets skill_guns to 1.
        Assert.Contains("\"AVAILABLE: 4\"", Play.Screen());
        Assert.Equal(1, P.skill_guns);
    }

    [Fact]
    public void AWeaponAboveTheLevelAnEmptySlotAndNoSkillPointsChangeNothing()
    {
        NewGame();
        // A wrench with minLevel 5 is above a new player's level, so its details show the
        // requirement and no Use button.
        P.inventory[2] = Wrench(5);
        P.availableSkills = 0;
        Play.Run("click Inventory", "click Item (2)");
        string screen = Play.Screen();
        Assert.Contains("Required Level: 5", screen);
        Assert.DoesNotContain("[button Use]", screen);

        // Slot 5 is empty, so no Drop button appears. SkillHealth with zero points left changes
        // nothing, and the batton in slot 1 stays equipped.
        Play.Run("click CloseDetails", "click Item (5)", "click SkillHealth");
        screen = Play.Screen();
        Assert.DoesNotContain("[button Drop]", screen);
        Assert.Contains("\"AVAILABLE: 0\"", screen);
        Assert.Equal(0, P.skill_health);
        Assert.Equal(1, P.weaponIndex);
    }

    [Fact]
    public void QuestLogListsTheStoryFirstWithAddressesAndDismissesSideQuests()
    {
        InSafehouse();
        Talk("Resident 0");
        Play.Run("click OK", "click OK", "click Cancel"); // ask, accept, close
        Play.Run("click Inventory");
        string screen = Play.Screen();
        int story = screen.IndexOf("\"STORY: Find shelter! [CY-50]\"");
        // The range 0..index of Edward's line passes only if both lines are present and the story
        // comes first. A missing side-quest line gives -1, and the range check then fails.
        Assert.InRange(story, 0, screen.IndexOf("\"Edward: Find my Battery [CU-50]\""));

        Play.Run("click Quest (0)");
        screen = Play.Screen();
        // The story quest gives no Dismiss button, so it can't be removed.
        Assert.Contains("\"DESTINATION: CY-50 /  / Get to the nearest Safe Room\"", screen);
        Assert.DoesNotContain("[button Dismiss]", screen);

        Play.Run("click CloseQuest", "click Quest (1)");
        screen = Play.Screen();
        Assert.Contains("\"DESTINATION: CU-50 /  / REWARD: / " + P.activeQuests[1].rewardWeapon.name + " / 125$\"", screen);
        Play.Run("click Dismiss");
        // After the dismiss only the story quest, id 0, is left.
        Assert.Equal(0, Assert.Single(P.activeQuests).id);
        Assert.DoesNotContain("[button Quest (1)]", Play.Screen());
    }

    [Fact]
    public void MedicHealsAndTheWeaponTraderBuysSellsAndUpgrades()
    {
        InSafehouse();
        P.health = 40;
        P.money = 5000;
        P.ammo_pistol = 90;
        Talk("Medic");
        string screen = Play.Screen();
        // Talking to the medic heals at once to maxHealth. The medic sells but offers no upgrades.
        Assert.Equal(P.maxHealth, P.health);
        Assert.Contains("[button Buy (0)]", screen);
        Assert.DoesNotContain("[button Upgrade (0)]", screen);

        Play.Run("click Close");
        var trader = Talk("WeaponTrader");
        var weapon = (Weapon)trader.inventory[0];
        trader.inventory[23] = new GenericItem { item = GenericItems.Pistol_Ammo }; // the stock is random and fills at most 22
        Play.Run("click Buy (0)");
        // The buying price is five times maxDamage; for example, maxDamage 20 gives "PRICE: 100
        // $".
        Assert.Contains("PRICE: " + weapon.maxDamage * 5 + " $", Play.Screen());
        Play.Run("click Buy", "click Buy (23)", "click Buy");
        Assert.Same(weapon, P.inventory[2]);
        Assert.Null(trader.inventory[0]);
        Assert.Equal(100, P.ammo_pistol); // 20 rounds, capped
        // The expected money is the start sum less the weapon's price and less 150 for the pistol
        // ammo.
        long money = 5000 - weapon.maxDamage * 5 - 150;
        Assert.Equal(money, P.money);

        var batton = (Weapon)P.inventory[1];
        Play.Run("click Sell (1)", "click Sell");
        // Slot 1 held the equipped batton, so selling it leaves weaponIndex at -1. A sale pays
        // twice maxDamage.
        Assert.Equal(-1, P.weaponIndex);
        Assert.Null(P.inventory[1]);
        Assert.Equal(money += batton.maxDamage * 2, P.money);

        Play.Run("click Upgrade (2)", "click Upgrade");
        Assert.Equal(1, weapon.upgradeLevel);
        // Going from upgrade 0 to +1 costs twice the weapon's maxDamage.
        Assert.Equal(money - weapon.maxDamage * 2, P.money);
        Assert.Contains("\"" + weapon.name + " (+1)\"", Play.Screen());
    }

    [Fact]
    public void NoMoneyAFullInventoryAndATopUpgradeBuyNothing()
    {
        InSafehouse();
        var trader = Talk("WeaponTrader");
        var weapon = trader.inventory[0];
        // With a new profile's money the buy fails: the weapon stays with the trader and slot 2
        // stays empty.
        Play.Run("click Buy (0)", "click Buy");
        Assert.Same(weapon, trader.inventory[0]);
        Assert.Null(P.inventory[2]);

        P.money = 5000;
        // Slots 2 to 23 get wrenches, which together with the map and the batton leaves no room
        // for the trader's weapon.
        for (int i = 2; i < 24; i++) P.inventory[i] = Wrench(1);
        ((Weapon)P.inventory[23]).upgradeLevel = 10;
        trader.inventory[23] = new GenericItem { item = GenericItems.Rifle_Ammo };
        Play.Run("click Buy (0)", "click Buy", "click Buy (23)", "click Buy");
        Assert.Same(weapon, trader.inventory[0]);
        Assert.Equal(120, P.ammo_rifle); // ammo needs no slot
        // Only the rifle ammo is paid for (475), since the weapon buy failed for lack of a slot.
        Assert.Equal(5000 - 475, P.money);

        Play.Run("click Upgrade (23)");
        string screen = Play.Screen();
        Assert.Contains("\"Scruffy Wrench (+10)\"", screen);
        // At +10 the trader shows the weapon but no Upgrade button.
        Assert.DoesNotContain("[button Upgrade]", screen);
    }

    [Fact]
    public void TheFirstDailyGiftIsAWrenchCollectedWithAnAd()
    {
        NewGame(gift: true);
        // 250 frames cover the alert and the delay before the gift window appears.
        Play.Frames(250);
        string screen = Play.Screen();
        Assert.Contains("\"Daily gift\"", screen);
        Assert.Contains("[button Collect]", screen);
        // The first gift offers only the plain Collect, and Collect prints the advertisement line
        // on the console.
        Assert.DoesNotContain("[button CollectAd]", screen);

        Assert.Contains("Advertisement shown", Printed(() => Play.Run("click Collect")));
        var gift = Assert.IsType<Weapon>(P.inventory[2]);
        Assert.Equal("Scruffy Wrench", gift.name);
        Assert.DoesNotContain("\"Daily gift\"", Play.Screen());
    }

    [Fact]
    public void NoSecondGiftOnTheSameDayAnotherOnTheNext()
    {
        NewGame();
        // LAST_DATE was set to today in NewGame, so no gift appears even after 300 frames.
        Play.Frames(300);
        Assert.DoesNotContain("\"Daily gift\"", Play.Screen());

        // Setting LAST_DATE to yesterday and saving before the reload makes the next start offer a
        // gift again.
        PlayerPrefs.SetString("LAST_DATE", DateTime.Now.Date.AddDays(-1).Ticks.ToString());
        PlayerPrefs.Save();
        PlayerProfile.current = null;
        Play.Load("GameScene", freshData: false);
        Play.Frames(220); // the alert's 90 frames and 3 seconds
        Assert.Contains("\"Daily gift\"", Play.Screen());
        Play.Run("click Collect");
        Assert.NotNull(P.inventory[2]);
        // Collecting a gift writes today's date ticks back under LAST_DATE.
        Assert.Equal(DateTime.Now.Date.Ticks.ToString(), PlayerPrefs.GetString("LAST_DATE"));
    }
}
