/*
 * Checks the game's rules by calling its own classes directly, with no scene. The covered areas
 * are level and XP math, item and weapon prices, random weapon generation, upgrade effects,
 * localized text, soldier chunks, profile saving and loading, and the big-endian stream format.
 * The language and data-folder settings live in process-wide environment variables, so
 * FreshDataFolder and WithLanguage set them and each test reads them only after that. Where
 * results are random, the test either fixes Unity's seed or repeats enough draws to cover the
 * expected range.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>The rules the jobs rest on, through the game's own classes, without a scene.</summary>
public class RulesTests
{
    /// <summary>A new, empty data folder, as a first game run has.</summary>
    static string FreshDataFolder()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each call names a folder no
        // earlier test has used. The folder itself is not created here.
        string dir = Path.Combine(Path.GetTempPath(), "zombiegame-tests", Guid.NewGuid().ToString("N"));
        // The data path is taken from this variable, so the profile tests write into and check the
        // new folder.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        // Reload runs after the variable changes, so anything read from the data folder, such as
        // PlayerID, comes from the new empty folder.
        PlayerPrefs.Reload();
        return dir;
    }

    /// <summary>Runs the check with the system language LANG, then puts LANG back.</summary>
    static void WithLanguage(string lang, Action check)
    {
        // The old value may be null, and setting null back removes the variable again.
        string old = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", lang);
        // The finally block restores LANG even when an assertion inside check throws, so a failing
        // test leaves no language behind for later tests.
        try { check(); }
        finally { Environment.SetEnvironmentVariable("LANG", old); }
    }

    static Weapon MakeWeapon(Weapons type, int upgradeLevel)
    {
        // All helper-made weapons share these stats, so prices and descriptions below can be
        // traced from maxDamage 60, knock-out 2, critical 3 and level 4.
        return new Weapon { type = type, name = "Good " + type, minDamage = 10, maxDamage = 60, minLevel = 4,
            chance_KnockOut = 2, chance_Critical = 3, upgradeLevel = upgradeLevel };
    }

    // Level n needs ((n + 5)^2 - 36) * 5 XP; one XP less is still the level before.
    [Theory]
    [InlineData(1, 0)]
    [InlineData(2, 65)]
    [InlineData(5, 320)]
    [InlineData(10, 945)]
    public void LevelAndRequiredXpAreInverse(int level, long xp)
    {
        // Worked values for level 5: (10^2 - 36) * 5 = 64 * 5 = 320, and for level 10: (15^2 - 36)
        // * 5 = 189 * 5 = 945.
        Assert.Equal(xp, GameMath.GetRequiredXP(level));
        Assert.Equal(level, GameMath.GetLevelByXP(xp));
        // For level 1, xp - 1 would be -1, so it is clamped to 0, and the expected level is
        // clamped to 1 instead of 0.
        Assert.Equal(Math.Max(1, level - 1), GameMath.GetLevelByXP(Math.Max(0, xp - 1)));
    }

    // Listed items have their own price, others 30 + their number; selling pays half, rounded down.
    [Theory]
    [InlineData(GenericItems.Map, 500, 250)]
    [InlineData(GenericItems.Normal_Medikit, 120, 60)]
    [InlineData(GenericItems.Canned_Food, 5, 2)]
    [InlineData(GenericItems.Rifle_Ammo, 475, 237)]
    [InlineData(GenericItems.Key, 42, 21)]
    public void ItemPricesBuyAndSell(GenericItems item, int buy, int sell)
    {
        var generic = new GenericItem { item = item };
        // By the rule above, Key is not listed, so 42 = 30 + 12, and 42 / 2 = 21 when sold;
        // Rifle_Ammo 475 sells for 237 because the half is rounded down.
        Assert.Equal(buy, GameMath.GetPrice(generic, true));
        Assert.Equal(sell, GameMath.GetPrice(generic, false));
    }

    // A weapon costs 5 x its maximum damage, sells for 2 x; upgrade n+1 costs maxDamage * 2 (n + 1)^2.
    [Fact]
    public void WeaponPricesAndUpgradePrice()
    {
        var weapon = MakeWeapon(Weapons.Hammer, 0);
        // With maxDamage 60 the buy price is 5 * 60 = 300 and the sell price is 2 * 60 = 120.
        Assert.Equal(300, GameMath.GetPrice(weapon, true));
        Assert.Equal(120, GameMath.GetPrice(weapon, false));
        // At upgrade 0 the next step is n + 1 = 1, so the price is 60 * 2 * 1^2 = 120; at upgrade
        // 2 it is 60 * 2 * 3^2 = 1080.
        Assert.Equal(120, GameMath.GetWeaponUpgradePrice(weapon));
        weapon.upgradeLevel = 2;
        Assert.Equal(1080, GameMath.GetWeaponUpgradePrice(weapon));
    }

    // minDamage (2 + type) * 5, maxDamage (4 + (type + 1) * 15 + condition) * 3 + 0..5; guns halve both.
    [Theory]
    [InlineData(Weapons.Batton, WeaponConditions.Bad, 10, 60, 65, "Bad Batton")]
    [InlineData(Weapons.Katana, WeaponConditions.Unfeasible, 120, 1047, 1052, "Unfeasible Katana")]
    [InlineData(Weapons.Shotgun, WeaponConditions.Perfect, 52, 468, 470, "Perfect Shotgun")]
    [InlineData(Weapons.Assault_Rifle, WeaponConditions.Brutal, 62, 559, 562, "Brutal Assault Rifle")]
    public void GeneratedWeaponStats(Weapons type, WeaponConditions condition, int min, int maxLow, int maxHigh, string name)
    {
        // The names are English phrases like "Bad Batton", so the language is fixed to keep the
        // name comparison independent of the machine's LANG.
        WithLanguage("en_US.UTF-8", () =>
        {
            // Fifty draws give the random 0..5 part of maxDamage and both chance values room to
            // spread while staying inside their stated ranges.
            for (int i = 0; i < 50; i++)
            {
                // The last argument, 3, comes back as minLevel, as the tuple check on the next
                // line expects.
                var w = Weapon.generate(type, condition, 3);
                Assert.Equal((type, name, 3, min), (w.type, w.name, w.minLevel, w.minDamage));
                Assert.InRange(w.maxDamage, maxLow, maxHigh);
                Assert.InRange(w.chance_Critical, 0, 4);
                Assert.InRange(w.chance_KnockOut, 0, 4);
            }
        });
    }

    // At player level L the weapon level is 1..L+2 and the type at most 3 + round(level / 5), never above 23.
    [Theory]
    [InlineData(1, 4)]
    [InlineData(100, 23)]
    public void RandomWeaponsFollowThePlayerLevel(int playerLevel, int topType)
    {
        // A fixed seed makes the 2000 draws repeat, so the exact maxima below are stable and not a
        // matter of chance.
        Random.InitState(7);
        var weapons = Enumerable.Range(0, 2000).Select(_ => Weapon.generate(playerLevel)).ToList();
        foreach (var w in weapons)
        {
            Assert.InRange(w.minLevel, 1, playerLevel + 2);
            // For player level 1 the weapon level reaches at most 3, and 3 / 5 = 0.6 rounds to 1,
            // so types 0..4 are allowed. For level 100 the weapon level reaches 102, giving 3 + 20
            // = 23, which the cap also limits to 23.
            Assert.InRange((int)w.type, 0, Math.Min(23, 3 + (int)Math.Round(w.minLevel / 5d)));
        }
        Assert.Equal(topType, weapons.Max(w => (int)w.type));
        Assert.Equal(playerLevel + 2, weapons.Max(w => w.minLevel));
    }

    // Each upgrade adds 10 % to the maximum damage, 1 to critical and 2 to knock-out chance.
    [Theory]
    [InlineData(0, 65, "Bad Batton")]
    [InlineData(1, 71, "Bad Batton (+1)")]
    [InlineData(3, 84, "Bad Batton (+3)")]
    public void DamageGrowsWithUpgrades(int upgradeLevel, int top, string name)
    {
        // Base chances are critical 2 and knock-out 3, so upgrade n should read 2 + n and 3 + 2n.
        var w = new Weapon { type = Weapons.Batton, name = "Bad Batton", minDamage = 10, maxDamage = 65,
            chance_Critical = 2, chance_KnockOut = 3, upgradeLevel = upgradeLevel };
        // A fixed seed lets 3000 hits reliably reach both the minimum and the top damage.
        Random.InitState(3);
        var hits = Enumerable.Range(0, 3000).Select(_ => w.GetDamage()).ToList();
        // Every hit must be a whole number; fractional damage is floored.
        Assert.All(hits, d => Assert.Equal(Math.Floor(d), d));
        Assert.Equal(10f, hits.Min());
        // Growth is linear: upgrade 1 gives 65 * 1.1 = 71.5, floored to 71, and upgrade 3 gives 65
        // * 1.3 = 84.5, floored to 84, while the minimum stays 10.
        Assert.Equal((float)top, hits.Max());
        Assert.Equal((float)(2 + upgradeLevel), w.GetChance_Critical());
        Assert.Equal((float)(3 + 2 * upgradeLevel), w.GetChance_KnockOut());
        Assert.Equal(name, w.GetName());
    }

    /// <summary>
    /// Items with an effect show its amount; the Flashlight shows a hint, and the Key shows a
    /// not-usable label.
    /// </summary>
    [Theory]
    [InlineData(GenericItems.Normal_Medikit, "+50 Health")]
    [InlineData(GenericItems.Good_Medikit, "+125 Health")]
    [InlineData(GenericItems.Syringe, "+100 Stamina")]
    [InlineData(GenericItems.Lemonade, "+50 Stamina")]
    [InlineData(GenericItems.Shotgun_Shells, "+20 Shells")]
    [InlineData(GenericItems.Flashlight, "Keep this item in your inventory.")]
    [InlineData(GenericItems.Key, "(not usable)")]
    public void ItemDescriptions(GenericItems item, string description)
    {
        Assert.Equal(description, new GenericItem { item = item }.GetDescription());
    }

    /// <summary>
    /// Each row pairs a language with the expected texts. German weapon names put the condition
    /// after " - ", while English puts it in front.
    /// </summary>
    [Theory]
    [InlineData("de_DE.UTF-8", "Knüppel - schlecht", "Schrotflinte - brutal", "Dosengericht", "meine Karte", "mein Handy", "meinen Schlüssel", "VERBINDUNG UNTERBROCHEN", "Kann ich helfen?")]
    [InlineData("en_US.UTF-8", "Bad Batton", "Brutal Shotgun", "Canned Food", "my Map", "my Cell Phone", "my Key", "CONNECTION LOST", "Can I help?")]
    public void LocalizedNamesAndLabels(string lang, string batton, string shotgun, string food, string myMap, string myPhone, string myKey, string lost, string help)
    {
        WithLanguage(lang, () =>
        {
            Assert.Equal(batton, Localizer.GetWeaponName(Weapons.Batton, WeaponConditions.Bad));
            Assert.Equal(shotgun, Localizer.GetWeaponName(Weapons.Shotgun, WeaponConditions.Brutal));
            Assert.Equal(food, new GenericItem { item = GenericItems.Canned_Food }.GetName());
            // seq_myItem is used as a function, and the German rows show it choosing the article
            // by item, "meine", "mein" or "meinen".
            Assert.Equal(new[] { myMap, myPhone, myKey },
                new[] { GenericItems.Map, GenericItems.Cell_Phone, GenericItems.Key }.Select(Localizer.seq_myItem));
            Assert.Equal(lost, Localizer.label_connectionlost);
            Assert.Equal(help, Localizer.btn_dialog_request);
        });
    }

    // The German tables name each weapon, condition and item once, none left to the fallback.
    [Fact]
    public void GermanTablesNameEveryWeaponConditionAndItem()
    {
        WithLanguage("de_DE.UTF-8", () =>
        {
            // Splitting on " - " only works because German names have the form "type - condition";
            // part 0 is the type here and part 1 the condition below.
            var types = Enum.GetValues<Weapons>().Select(t => Localizer.GetWeaponName(t, WeaponConditions.Good).Split(" - ")[0]).ToList();
            var conditions = Enum.GetValues<WeaponConditions>().Select(c => Localizer.GetWeaponName(Weapons.Pick, c).Split(" - ")[1]).ToList();
            var items = Enum.GetValues<GenericItems>().Select(Localizer.GetItemName).ToList();
            // Distinct counts of 24, 10 and 33 mean no two enum values share a German name, and
            // the "Waffe" and "unbekannt" checks rule out the fallback words.
            Assert.Equal(24, types.Distinct().Count());
            Assert.DoesNotContain("Waffe", types);
            Assert.Equal(10, conditions.Distinct().Count());
            Assert.DoesNotContain("unbekannt", conditions);
            Assert.Equal(33, items.Distinct().Count());
        });
    }

    // A weapon at upgrade 2 (maxDamage 60): +12 damage, +4 knock-out, +2 critical; the next step adds 6, 2, 1.
    [Theory]
    [InlineData("en_US.UTF-8", "Damage", "Block", "Critical", "Required Level")]
    [InlineData("de_DE.UTF-8", "Schaden", "Betäubung", "Kritisch", "Benötigter Level")]
    public void WeaponDescriptionsShowUpgrades(string lang, string damage, string knockOut, string critical, string level)
    {
        WithLanguage(lang, () =>
        {
            var w = MakeWeapon(Weapons.Hammer, 2);
            // GetDescription(0) describes the weapon without upgrades, so only base stats appear.
            Assert.Equal($"{damage}: 10-60\n{knockOut}: 2%\n{critical}: 3%\n{level}: 4", w.GetDescription(0));
            // At upgrade 2 the extras are 60 * 10 % * 2 = 12 damage, 2 * 2 = 4 knock-out and 1 * 2
            // = 2 critical.
            Assert.Equal($"{damage}: 10-60 +12\n{knockOut}: 2 +4 %\n{critical}: 3 +2 %\n{level}: 4", w.GetDescription());
            // The bracketed part is one further step: 60 * 10 % = 6 damage, 2 knock-out and 1
            // critical. Note the spacing differs from GetDescription: "2 +4%" here, but "2 +4 %"
            // there.
            Assert.Equal($"{damage}: 10-60 +12   (+ 6)\n{knockOut}: 2 +4%   (+ 2 %)\n{critical}: 3 +2%   (+ 1 %)\n{level}: 4",
                w.GetUpgradeDescription());
            w.upgradeLevel = 0;
            // At upgrade 0 the "+n" part is dropped entirely, while the bracketed next step stays
            // the same.
            Assert.Equal($"{damage}: 10-60   (+ 6)\n{knockOut}: 2%   (+ 2 %)\n{critical}: 3%   (+ 1 %)\n{level}: 4",
                w.GetUpgradeDescription());
        });
    }

    /// <summary>
    /// Chunks (25, 30), (85, 25) and (86, 26) must have soldiers; (30, 25) and (87, 25) must not.
    /// </summary>
    [Theory]
    [InlineData(25, 30, true)]
    [InlineData(85, 25, true)]
    [InlineData(86, 26, true)]
    [InlineData(30, 25, false)]
    [InlineData(87, 25, false)]
    public void SoldierChunks(int x, int y, bool soldiers)
    {
        // Only the boolean result is checked here, not which soldiers appear.
        Assert.Equal(soldiers, Story.ChunkMustHaveSoldiers(x, y));
    }

    // Without saved files a profile holds the starter kit: a map and an equipped bad batton.
    [Fact]
    public void NewProfileGetsTheStarterKit()
    {
        // An empty folder makes Load find no saved files, so it has to build the starter profile.
        string dir = FreshDataFolder();
        var profile = new PlayerProfile();
        profile.Load();
        var map = Assert.IsType<GenericItem>(profile.inventory[0]);
        var batton = Assert.IsType<Weapon>(profile.inventory[1]);
        Assert.Equal(GenericItems.Map, map.item);
        Assert.Equal((Weapons.Batton, 1, 10), (batton.type, batton.minLevel, batton.minDamage));
        // The batton's maxDamage falls in the same 60..65 range as a generated Bad Batton.
        Assert.InRange(batton.maxDamage, 60, 65);
        Assert.Equal(1, profile.weaponIndex);
        // Only slots 0 and 1 are filled, and weaponIndex 1 points to the batton as the equipped
        // weapon.
        Assert.All(profile.inventory.Skip(2), item => Assert.Null(item));
        Assert.Equal(("Testplayer", 0L, 5, -1), (profile.name, profile.money, profile.availableSkills, profile.safeHouse));
        // Loading without files must not write any; saving happens only through Save.
        Assert.Empty(Directory.GetFiles(dir, "*.xml"));
    }

    // The profile, inventory, active and solved quests come back as saved, in the files of the PlayerID.
    [Theory]
    [InlineData(-1, "default")]
    [InlineData(7, "0007")]
    public void ProfileSaveAndLoadRoundTrip(int playerId, string fileTag)
    {
        string dir = FreshDataFolder();
        // Without a PlayerID the files use the tag "default"; with ID 7 the tag is zero-padded to
        // four digits, "0007".
        if (playerId >= 0) PlayerPrefs.SetInt("PlayerID", playerId);
        var reward = MakeWeapon(Weapons.Knife, 0);
        var gun = MakeWeapon(Weapons.Revolver, 3);
        // health is saved as 20 but is expected back as 120, so Load refills health to maxHealth,
        // and stamina to maxStamina.
        var saved = new PlayerProfile
        {
            name = "Alice", gender = CharacterGender.Female, headType = 3, bodyType = 6, money = 1234, xp = 945,
            playerLevel = 10, worldLevel = 5, safeHouse = 12, maxHealth = 120, maxStamina = 110, health = 20,
            availableSkills = 2, skill_health = 4, skill_stamina = 2, skill_melee = 1, skill_guns = 3,
            ammo_pistol = 7, ammo_shotgun = 8, ammo_rifle = 9, cityPosition = new Vector3(1.5f, 0, -2.25f), weaponIndex = 5,
        };
        saved.inventory[0] = new GenericItem { item = GenericItems.Compass };
        saved.inventory[5] = gun;
        saved.activeQuests.Add(new Quest { id = 42, type = QuestType.FindPerson, title = "Bob: Save Eve", story = "Find Eve.",
            questParameterInt = 1, questParameterString = "Eve", ownerLevel = 5, targetLevel = 9, questStep = 1,
            storyStep = 0, rewardMoney = 250, rewardWeapon = reward });
        saved.solvedQuests.AddRange(new[] { 0, 17 });
        // Save writes two files, profile and localdata, both named with the same tag.
        saved.Save();

        Assert.True(File.Exists(Path.Combine(dir, $"profile_{fileTag}.xml")));
        Assert.True(File.Exists(Path.Combine(dir, $"localdata_{fileTag}.xml")));
        var loaded = new PlayerProfile();
        loaded.Load();
        Assert.Equal(("Alice", CharacterGender.Female, 3, 6, 1234L, 945L, 10, 5, 12),
            (loaded.name, loaded.gender, loaded.headType, loaded.bodyType, loaded.money, loaded.xp, loaded.playerLevel, loaded.worldLevel, loaded.safeHouse));
        // The tuple orders these as maxHealth, health, maxStamina, stamina.
        Assert.Equal((120f, 120f, 110f, 110f), (loaded.maxHealth, loaded.health, loaded.maxStamina, loaded.stamina));
        Assert.Equal((2, 4, 2, 1, 3, 7, 8, 9), (loaded.availableSkills, loaded.skill_health, loaded.skill_stamina,
            loaded.skill_melee, loaded.skill_guns, loaded.ammo_pistol, loaded.ammo_shotgun, loaded.ammo_rifle));
        Assert.Equal(new Vector3(1.5f, 0, -2.25f), loaded.cityPosition);
        Assert.Equal(GenericItems.Compass, Assert.IsType<GenericItem>(loaded.inventory[0]).item);
        AssertSameWeapon(gun, loaded.inventory[5]);
        // Two filled slots plus 22 empty ones means 24 inventory slots survive the round trip,
        // with the empty slots staying null.
        Assert.Equal(22, loaded.inventory.Count(i => i == null));
        Assert.Equal(5, loaded.weaponIndex);
        var quest = Assert.Single(loaded.activeQuests);
        Assert.Equal((42, QuestType.FindPerson, "Bob: Save Eve", "Find Eve.", 1, "Eve", 5, 9, 1, 0, 250),
            (quest.id, quest.type, quest.title, quest.story, quest.questParameterInt, quest.questParameterString,
             quest.ownerLevel, quest.targetLevel, quest.questStep, quest.storyStep, quest.rewardMoney));
        AssertSameWeapon(reward, quest.rewardWeapon);
        Assert.Equal(new[] { 0, 17 }, loaded.solvedQuests);
        // Both lookups must work on the loaded lists, not just their contents.
        Assert.True(loaded.HasQuestSolved(17) && loaded.HasQuestOpen(42));
    }

    /// <summary>
    /// Compares weapons field by field, since the loaded weapon is a new object.
    /// </summary>
    static void AssertSameWeapon(Weapon expected, InventoryItemBase actual)
    {
        var w = Assert.IsType<Weapon>(actual);
        Assert.Equal((expected.type, expected.name, expected.minLevel, expected.minDamage, expected.maxDamage,
                expected.upgradeLevel, expected.chance_Critical, expected.chance_KnockOut),
            (w.type, w.name, w.minLevel, w.minDamage, w.maxDamage, w.upgradeLevel, w.chance_Critical, w.chance_KnockOut));
    }

    /// <summary>Hands out one byte per read, as a network stream may.</summary>
    class TrickleStream : MemoryStream
    {
        public TrickleStream(byte[] bytes) : base(bytes) { }
        /// <summary>
        /// Returning at most one byte per call forces the reader to keep reading until a value is
        /// complete, instead of trusting one Read to fill it.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 1)); }
    }

    // Ints, floats and bools go out most significant byte first (a bool as the int 1 or 0) and come back.
    [Fact]
    public void BigEndianStreamRoundTrip()
    {
        var buffer = new MemoryStream();
        var writer = new BigEndianStreamWriter(buffer);
        writer.Write(0x01020304);
        writer.Write(-2);
        writer.Write(1.5f);
        writer.Write(-0.1f);
        writer.Write(true);
        writer.Write(false);
        writer.Flush();
        byte[] bytes = buffer.ToArray();
        // Six values take four bytes each, 24 bytes in all, and each bool takes a full int.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFF, 0xFF, 0xFE, 0x3F, 0xC0, 0, 0, 0xBD, 0xCC, 0xCC, 0xCD, 0, 0, 0, 1, 0, 0, 0, 0 }, bytes);

        // Reading through the trickle stream shows that the values decode correctly even when
        // every Read returns one byte.
        var reader = new BigEndianStreamReader(new TrickleStream(bytes));
        Assert.Equal(0x01020304, reader.ReadInt32());
        Assert.Equal(-2, reader.ReadInt32());
        Assert.Equal(1.5f, reader.ReadSingle());
        Assert.Equal(-0.1f, reader.ReadSingle());
        Assert.True(reader.ReadBoolean());
        Assert.False(reader.ReadBoolean());
    }

    // A stream that ends inside a value is an error, not a short value.
    [Fact]
    public void BigEndianReaderThrowsAtEndOfStream()
    {
        // Three bytes are one short of an Int32, so the reader must throw instead of returning a
        // partial value.
        var reader = new BigEndianStreamReader(new MemoryStream(new byte[] { 0, 0, 1 }));
        Assert.Throws<EndOfStreamException>(() => reader.ReadInt32());
    }
}
