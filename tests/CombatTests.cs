using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>GameScene as the host builds it: zombies, the fight, loot boxes, death
/// and respawn and the HUD.</summary>
public class CombatTests
{
    static Vector3 PlayerPosition { get { return PlayerScript.current.transform.position; } }

    /// <summary>A first start with today's gift taken, past the "Find shelter!" alert, without the
    /// zombies that spawned at random around the start; the random sequence from then on is fixed.</summary>
    static void ReadyToFight()
    {
        GameScript.currentLevelZombies.Clear();
        Play.Load("GameScene");
        PlayerPrefs.SetString("LAST_DATE", DateTime.Now.Date.Ticks.ToString());
        Play.Frames(150);
        foreach (var zombie in GameScript.currentLevelZombies.Values) UnityEngine.Object.Destroy(zombie.gameObject);
        GameScript.currentLevelZombies.Clear();
        Play.Frames(1);
        UnityEngine.Random.InitState(7);
    }

    static void ClickAt(Vector3 world)
    {
        var s = Camera.main.WorldToScreenPoint(world);
        Play.Run(FormattableString.Invariant($"mouse {s.x} {s.y}"));
    }

    static Vector3 Middle(ZombieScript zombie) { return zombie.transform.position + Vector3.up; }

    /// <summary>A zombie as a spawner makes it, that far north of the player.</summary>
    static ZombieScript Zombie(ZombieTypes type, float distance, int level = 1)
    {
        var go = UnityEngine.Object.Instantiate(Prefabs.current.zombies[ZombieSpawnerScript.GetPrefabIndexByType(type)]);
        go.transform.position = PlayerPosition + new Vector3(0, 0, distance);
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        var zombie = go.GetComponent<ZombieScript>();
        zombie.level = level;
        return zombie;
    }

    /// <summary>Runs the frames; returns the names of the objects and flying texts that showed.</summary>
    static HashSet<string> Watch(int frames)
    {
        var seen = new HashSet<string>();
        for (int i = 0; i < frames; i++)
        {
            Play.Frames(1);
            foreach (var go in Engine.Objects)
            {
                seen.Add(go.name);
                var text = go.GetComponent<TextMesh>();
                if (text != null) seen.Add(text.text);
            }
        }
        return seen;
    }

    static void Equip(Weapon weapon) { PlayerProfile.current.inventory[1] = weapon; PlayerProfile.current.weaponIndex = 1; }

    static Weapon Handgun(int critical) { return new Weapon { name = "Handgun", type = Weapons.Handgun, minDamage = 5, maxDamage = 5, chance_Critical = critical }; }

    [Fact]
    public void SpawnersSpawnNearThePlayerAndEachTypeAttacksItsWay()
    {
        GameScript.currentLevelZombies.Clear();
        Play.Load("GameScene");
        Play.Frames(2);
        // Level 1: only normal zombies, level 1 to 3; the spawners within 45 rolled once and are gone.
        var zombies = GameScript.currentLevelZombies.Values.ToList();
        Assert.NotEmpty(zombies);
        Assert.All(zombies, z => Assert.True(z.type == ZombieTypes.Default && z.level >= 1 && z.level <= 3));
        Assert.DoesNotContain(Engine.Objects.Select(o => o.GetComponent<ZombieSpawnerScript>()).Where(s => s != null),
            s => Vector3.Distance(s.transform.position, PlayerPosition) < 45);

        // Chunk (25, 30) is one of the story's soldier chunks: its spawners make soldiers only.
        PlayerScript.current.transform.position = new Vector3(25 * 60 + 30, 0, 30 * 60 + 30);
        Play.Frames(2);
        var soldiers = GameScript.currentLevelZombies.Values.Where(z => Vector3.Distance(z.transform.position, PlayerPosition) < 30).ToList();
        Assert.NotEmpty(soldiers);
        Assert.All(soldiers, z => Assert.Equal(ZombieTypes.Soldier, z.type));

        ReadyToFight();
        // Each hit shows a splash on the player; the clown's shock, the athlete's ball thrown from
        // afar, the pharao's ray and the soldier's shot have their own effect.
        var attacks = new Dictionary<ZombieTypes, string> { [ZombieTypes.Default] = "PlayerHitSplash(Clone)",
            [ZombieTypes.Clown] = "ElectroShock(Clone)", [ZombieTypes.Athlete] = "Ball(Clone)", [ZombieTypes.Chainsaw] = "PlayerHitSplash(Clone)",
            [ZombieTypes.Pharao] = "PharaoBurst(Clone)", [ZombieTypes.Soldier] = "GunBurst(Clone)" };
        foreach (var attack in attacks)
        {
            var zombie = Zombie(attack.Key, 6);
            var seen = Watch(150);
            Assert.Same(PlayerScript.current, zombie.getTargetPlayer());
            Assert.Contains(attack.Value, seen);
            Assert.Contains("PlayerHitSplash(Clone)", seen);
            UnityEngine.Object.Destroy(zombie.gameObject);
            PlayerProfile.current.health = 100;
        }
    }

    [Fact]
    public void ClickingAZombieChasesAndBeatsItAndTheKillGivesXPAndALevel()
    {
        ReadyToFight();
        PlayerProfile.current.xp = 64; // one short of level 2
        int skills = PlayerProfile.current.availableSkills;
        var zombie = Zombie(ZombieTypes.Default, 5);
        ClickAt(Middle(zombie));
        Assert.Contains("[bar EnemyHealthBar: 25/25]", Play.Screen());
        var seen = Watch(60);
        Assert.True(zombie.isDead());
        Assert.True(Vector3.Distance(zombie.transform.position, PlayerPosition) <= 1.2f);
        Assert.Contains(seen, t => t.StartsWith("-"));
        // This kill drops a weapon (a roll of 0 in 15) into the first free slot.
        Assert.Contains("+ " + ((Weapon)PlayerProfile.current.inventory[2]).name, seen);
        Assert.Equal((65, 2, skills + 1), (PlayerProfile.current.xp, PlayerProfile.current.playerLevel, PlayerProfile.current.availableSkills));
        string screen = Play.Screen();
        Assert.Contains("\"LEVEL UP!\"", screen);
        Assert.DoesNotContain("EnemyHealthBar", screen);
        Assert.False(GameScript.currentLevelZombies.ContainsValue(zombie));
    }

    [Fact]
    public void AGunShootsFromSevenAndACriticalKills()
    {
        ReadyToFight();
        Equip(Handgun(100));
        PlayerProfile.current.ammo_pistol = 10;
        var zombie = Zombie(ZombieTypes.Default, 12, level: 3);
        zombie.transform.rotation = Quaternion.identity; // looking away: it does not notice the player
        ClickAt(Middle(zombie));
        var seen = new HashSet<string>();
        for (int i = 0; i < 60 && !zombie.isDead(); i++) seen.UnionWith(Watch(1));
        Assert.True(zombie.isDead());
        Assert.InRange(Vector3.Distance(zombie.transform.position, PlayerPosition), 6.5f, 7f);
        Assert.Contains("critical", Watch(1));
        Assert.Equal(9, PlayerProfile.current.ammo_pistol);
        Assert.Contains("\"9\"", Play.Screen()); // the HUD's ammo count
    }

    [Fact]
    public void AGunWithoutAmmoOrWithACarInTheWayDoesNotShoot()
    {
        ReadyToFight();
        Equip(Handgun(0));
        PlayerProfile.current.ammo_pistol = 0;
        var zombie = Zombie(ZombieTypes.Default, 12, level: 3);
        zombie.transform.rotation = Quaternion.identity;
        ClickAt(Middle(zombie));
        Play.Frames(60);
        Assert.Equal(75, zombie.health);
        Assert.InRange(Vector3.Distance(zombie.transform.position, PlayerPosition), 6.5f, 7f);
        UnityEngine.Object.Destroy(zombie.gameObject);

        // Chunk (49, 49) has a car at (2967, 2967), next to the start: a zombie behind it, in range.
        PlayerProfile.current.ammo_pistol = 10;
        PlayerScript.current.transform.position = new Vector3(2969.5f, 0, 2969.5f);
        zombie = Zombie(ZombieTypes.Default, 0, level: 3);
        zombie.transform.position = new Vector3(2965, 0, 2965);
        zombie.transform.rotation = Quaternion.Euler(0, 225, 0);
        ClickAt(Middle(zombie));
        Assert.Same(zombie, PlayerScript.current.getTargetZombie());
        Play.Frames(60);
        Assert.True(Vector3.Distance(zombie.transform.position, PlayerPosition) < 7);
        Assert.Equal(75, zombie.health);
        Assert.Equal(10, PlayerProfile.current.ammo_pistol);
    }

    /// <summary>The nearest box of the chunks around the start, with the player put 4 north of it
    /// (the way from the start passes a car).</summary>
    static LootBoxScript NearestBox()
    {
        var box = Engine.Objects.Select(o => o.GetComponent<LootBoxScript>())
            .Where(b => b != null && b.tag == "LootBox" && !(b is LevelGateScript) && !b.isLooted)
            .OrderBy(b => Vector3.Distance(b.transform.position, PlayerPosition)).First();
        PlayerScript.current.transform.position = box.transform.position + new Vector3(0, 0, 4);
        return box;
    }

    static void ClickBox(LootBoxScript box)
    {
        ClickAt(box.transform.TransformPoint(box.GetComponent<SphereCollider>().center));
        Assert.Equal(box.transform.position, PlayerScript.current.getTargetPosition());
    }

    [Fact]
    public void ClickingABoxWalksThereAndOpensIt()
    {
        ReadyToFight();
        var box = NearestBox();
        ClickBox(box);
        long money = PlayerProfile.current.money;
        var seen = Watch(90);
        Assert.True(box.isLooted);
        Assert.False(box.GetComponent<SphereCollider>().enabled);
        Assert.True(Vector3.Distance(box.transform.position, PlayerPosition) <= 1.2f);
        Assert.Contains(seen, t => t == "+ " + (PlayerProfile.current.money - money) + " $");
    }

    [Fact]
    public void AFullInventoryTakesNothingFromABox()
    {
        ReadyToFight();
        for (int i = 0; i < PlayerProfile.current.inventory.Length; i++)
            if (PlayerProfile.current.inventory[i] == null) PlayerProfile.current.inventory[i] = new GenericItem { item = GenericItems.Letter };
        var inventory = PlayerProfile.current.inventory.ToArray();
        var box = NearestBox();
        ClickBox(box);
        var seen = new HashSet<string>();
        // A random sequence, fixed up to the box's opening, in which it rolls a weapon or an item.
        for (int i = 0; i < 90 && !box.isLooted; i++)
        {
            UnityEngine.Random.InitState(14);
            seen.UnionWith(Watch(1));
        }
        seen.UnionWith(Watch(2));
        Assert.True(box.isLooted);
        Assert.Contains("INVENTORY FULL!", seen);
        Assert.Equal(inventory, PlayerProfile.current.inventory);
    }

    [Fact]
    public void DeadPanelThenRespawnForATenthOfTheMoneyInTheCityOrTheSafehouse()
    {
        ReadyToFight();
        PlayerProfile.current.money = 1000;
        PlayerScript.current.hit(150, false); // a zombie's blow
        Play.Frames(1);
        Assert.Contains("\"You are dead.\"", Play.Screen());
        Play.Run("click Respawn", "frames 2");
        string screen = Play.Screen();
        Assert.DoesNotContain("You are dead.", screen);
        Assert.Contains("\"-100 $\"", screen);
        Assert.Contains("health 100/100", screen);
        Assert.Contains("money 900 at (2970.0, 2950.0) level 0", screen);

        // Once a safehouse was entered, the respawn puts the player there.
        Play.Run("click BeamToStory");
        int safehouse = PlayerProfile.current.safeHouse;
        Assert.True(safehouse > 0);
        PlayerScript.current.hit(150, false);
        Play.Run("frames 2", "click Respawn", "frames 2");
        Assert.True(GameScript.current.level_safehouse.activeSelf);
        Assert.Contains("money 810 at (0.0, -6.0) level " + safehouse, Play.Screen());
    }

    [Fact]
    public void HudShowsBarsAmmoAndTheQuickUseButtonsOfTheItemsOwned()
    {
        ReadyToFight();
        var p = PlayerProfile.current;
        foreach (var item in new[] { GenericItems.Normal_Medikit, GenericItems.Good_Medikit, GenericItems.Water_Bottle,
            GenericItems.Lemonade, GenericItems.Compass, GenericItems.Flashlight, GenericItems.Pocket_Lighter })
            p.AddInventoryItem(new GenericItem { item = item });
        Equip(Handgun(0));
        p.ammo_pistol = 42;
        p.health = 10;
        p.stamina = 10;
        Play.Frames(1);
        string screen = Play.Screen();
        foreach (var shown in new[] { "[bar HealthBar: 10/100]", "[bar StaminaBar: 10/100]", "\"42\"", "[button Map]", "[button HealStrong]", "[button Lemonade]" })
            Assert.Contains(shown, screen);
        Assert.DoesNotContain("[button Heal]", screen);
        Assert.DoesNotContain("[button Water]", screen);
        Assert.Equal((true, true, false), (GameScript.current.hud_compass.activeSelf, PlayerScript.current.flashlight.activeSelf, PlayerScript.current.lighter.activeSelf));

        // The strong one first, then the plain one; lemonade first, then water.
        Play.Run("click HealStrong", "click Lemonade");
        Assert.Equal(100, p.health);
        Assert.InRange(p.stamina, 60, 61); // and it comes back resting
        p.health = 10;
        Play.Run("click Heal", "click Water");
        screen = Play.Screen();
        Assert.InRange(p.health, 60, 61);
        Assert.InRange(p.stamina, 85, 87);
        foreach (var hidden in new[] { "[button Heal", "[button Water]", "[button Lemonade]" })
            Assert.DoesNotContain(hidden, screen);
        Assert.DoesNotContain(p.inventory, i => i is GenericItem g && g.item <= GenericItems.Good_Medikit);

        // Without the flashlight the lighter burns.
        p.ConsumeItem(GenericItems.Flashlight);
        Play.Frames(2);
        Assert.True(PlayerScript.current.lighter.activeSelf);
    }
}
