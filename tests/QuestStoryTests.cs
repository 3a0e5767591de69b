using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>GameScene as the host builds it: gates, talk, side quests, story.</summary>
public class QuestStoryTests
{
    /// <summary>A first start past the "Find shelter!" alert.</summary>
    static void Ready()
    {
        PlayerProfile.current = null;
        Play.Load("GameScene");
        Play.Frames(150);
    }

    static PlayerProfile Profile { get { return PlayerProfile.current; } }
    static T[] In<T>(GameObject level) where T : Component { return level.GetComponentsInChildren<T>(); }

    static readonly Weapon Deadly = new Weapon { minDamage = 10000, maxDamage = 10000, type = Weapons.Batton };
    static GameObject SafeHouse { get { return GameScript.current.level_safehouse; } }

    /// <summary>What the action printed on the console (the ad stand-in logs there).</summary>
    static string Printed(Action action)
    {
        var old = Console.Out; var log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(old); }
        return log.ToString();
    }

    /// <summary>Clicks the object from a step away, with the camera behind the player: the player
    /// walks up to it and loots, talks or goes through the gate.</summary>
    static void Use(Component target, Vector3 from)
    {
        foreach (var zombie in GameScript.currentLevelZombies.Values) UnityEngine.Object.Destroy(zombie.gameObject);
        GameScript.currentLevelZombies.Clear();
        PlayerScript.current.transform.position = from;
        PlayerScript.current.resetTarget();
        var away = Vector3.Scale(from - target.transform.position, new Vector3(1, 0, 1)).normalized;
        CameraScript.current.setPosition(from + away * 5 + new Vector3(0, 6, 0));
        Play.Frames(1);
        var s = Camera.main.WorldToScreenPoint(target.transform.position + new Vector3(0, 0.5f, 0));
        Play.Run(FormattableString.Invariant($"mouse {s.x} {s.y}"));
        Play.Frames(40);
    }
    static void Use(Component target) { Use(target, target.transform.position + new Vector3(0, 0, -1.6f)); }

    static NpcScript Npc(GameObject level, string name) { return In<NpcScript>(level).First(n => n.gameObject.name == name); }
    static ChunkedCityScript City { get { return GameScript.current.level_city.GetComponent<ChunkedCityScript>(); } }
    static int FirstLevel(LevelTypes type) { return City.getSubLevels().Values.First(s => s.type == type).id; }

    [Fact]
    public void GatesLeadIntoTheLevelsAndTheDoorBackToTheCity()
    {
        Ready();
        typeof(SafeHouseScript).GetField("enteredSafeHouseCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        var gate = In<LevelGateScript>(City.gameObject).First(g => g.name == "SafeHouseGate");
        int id = gate.levelID;
        var door = LevelGateScript.worldPositionByLevelID(id); // in front of the gate
        Assert.InRange(gate.transform.Find("GateMarker(Clone)").localScale.x, 0.15f, 0.45f);
        string saved = Path.Combine(Application.persistentDataPath, "profile_default.xml");
        File.Delete(saved);
        Assert.DoesNotContain("Advertisement shown", Printed(() => Use(gate, door)));
        Assert.True(File.Exists(saved));
        Assert.True(SafeHouse.activeSelf && !GameScript.current.level_city.activeSelf);
        Assert.Equal(id, Profile.safeHouse);
        Assert.Contains("at (0.0, -6.0) level " + id + " ", Play.Screen());

        // Out at the door, in again: the second visit without PRO shows an ad.
        Use(In<LevelGateScript>(SafeHouse).Single(g => g.name == "Exit"));
        Assert.True(GameScript.current.level_city.activeSelf && Profile.worldLevel == 0);
        Assert.True(Vector3.Distance(door, PlayerScript.current.transform.position) < 1.5f);
        gate = In<LevelGateScript>(City.gameObject).Single(g => g.levelID == id);
        Assert.Contains("Advertisement shown", Printed(() => Use(gate, door)));

        // A subway: the same rooms on each visit, from the entrance up to the last row.
        Func<string> rooms = () => string.Join(";", Enter(FirstLevel(LevelTypes.Subway)).GetComponentsInChildren<Transform>()
            .Where(t => t.name == "Platform(Clone)").Select(t => t.position.ToString()));
        string first = rooms();
        Assert.Contains("(0.0, 0.0, 10.0)", first);
        Assert.Contains(", 80.0)", first);
        Assert.Equal(first, rooms());
        var lights = GameScript.current.level_subway.GetComponentsInChildren<Light>();
        bool flickered = false;
        for (int i = 0; i < 40; i++) { Play.Frames(1); flickered |= lights.Any(l => !l.enabled); }
        Assert.True(flickered);

        // An apartment: rows of rooms around the middle column, the entrance room at (0, 0, 0).
        var cells = Enter(FirstLevel(LevelTypes.Appartment)).GetComponentsInChildren<Transform>()
            .Where(t => t.name == "Room(Clone)").Select(t => t.position).ToList();
        Assert.Contains(Vector3.zero, cells);
        Assert.All(cells, c => Assert.Contains(new Vector3(0, 0, c.z), cells));

        // The church: level 666, left at its door in chunk (60, 60).
        LevelGateScript.changeLevel(666);
        Play.Frames(1);
        Assert.Equal(new Color(1f, 50f / 255f, 40f / 255f), City.worldLight.color);
        Use(In<LevelGateScript>(GameScript.current.level_churchfinal).Single(g => g.name == "Exit"));
        Assert.Contains("at (3630.0, 3651.0) level 0 ", Play.Screen());
    }

    /// <summary>In the story's first safehouse (the debug panel beams there), next to Resident 0.</summary>
    static NpcScript InSafeHouseAt(string resident)
    {
        Ready();
        Play.Run("click BeamToStory", "frames 1");
        return Npc(SafeHouse, resident);
    }

    /// <summary>Asks the NPC for a quest and accepts it.</summary>
    static Quest Accept(NpcScript npc)
    {
        Use(npc);
        Play.Run("click OK", "click OK", "click Cancel");
        Play.Frames(95);
        return Profile.activeQuests.Last();
    }

    [Fact]
    public void TalkHelloSmalltalkOfferAcceptShowsTheAddressDeclineAnswers()
    {
        var npc = InSafeHouseAt("Resident 0");
        ((List<int>)typeof(NpcDialogWindow).GetField("knownNPCs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Use(npc);
        Assert.Matches("\"(Hi, I am|Hey, my name is|Hey, I am|Hello Testplayer, please call me) " + npc.name + "[.,]", Play.Screen());
        Assert.Contains("\"Can I help?\"", Play.Screen());
        Play.Run("click OK");
        // The offer is seeded by the NPC: the same NPC offers the same quest.
        UnityEngine.Random.InitState(npc.GetID());
        var expected = Quest.Generate(npc, Profile);
        Assert.Contains(expected.questParameterString, Play.Screen());
        Assert.Contains(" /  / REWARD: / " + expected.rewardWeapon.name + " / " + expected.rewardMoney + "$\"", Play.Screen());
        Play.Run("click Cancel");
        Assert.Contains("\"Good bye.\"", Play.Screen());
        Assert.Single(Profile.activeQuests);

        // Known now: asked again, the offer is accepted and the answer names the address.
        Play.Run("click Cancel");
        Use(npc);
        Assert.Matches("\"(Hi|Hey|Hello) Testplayer\\. ", Play.Screen());
        Play.Run("click OK", "click OK");
        Assert.Equal(expected.title, Profile.activeQuests.Last().title);
        var sub = City.getSubLevels()[expected.targetLevel];
        Assert.Contains("'" + MapScript.GetChunkAddress(sub.cX, sub.cZ) + "'", Play.Screen());
        Play.Run("click Cancel");
        Assert.Contains("\"You have a new mission.\"", Play.Screen());
    }

    /// <summary>Out at the door and into that level, as the debug panel beams (LevelGateScript.changeLevel).</summary>
    static GameObject Enter(int level)
    {
        LevelGateScript.changeLevel(0);
        Play.Frames(1);
        // The church door shows only while the story leads there.
        Assert.Equal(level == 666, City.levelGate_ChurchFinal.activeSelf);
        if (level == 666) City.levelGate_ChurchFinal.GetComponent<LevelGateScript>().loot();
        else LevelGateScript.changeLevel(level);
        Play.Frames(1);
        var g = GameScript.current;
        return new[] { g.level_safehouse, g.level_subway, g.level_appartment, g.level_churchfinal }.Single(l => l.activeSelf);
    }

    [Fact]
    public void SideQuestsSolvedInTheirLevelPayOutAtTheGiverWhoThenGreetsAsSolved()
    {
        var giver = InSafeHouseAt("Resident 0");
        int home = Profile.worldLevel;
        var quest = Accept(giver);
        Assert.Equal(QuestType.FindItem, quest.type);

        // The quest box stands in the apartment.
        Use(In<LootBoxScript>(Enter(quest.targetLevel)).Single(b => b.questID == quest.id));
        Assert.Contains("\"Get your reward!\"", Play.Screen());
        Assert.Equal(1, quest.questStep);
        Play.Frames(95);

        Enter(home);
        long money = Profile.money;
        Use(giver);
        Play.Run("click Cancel");
        Assert.Contains("\"Quest completed.\"", Play.Screen());
        Assert.Equal(money + quest.rewardMoney, Profile.money);
        Assert.Contains(quest.rewardWeapon, Profile.inventory);
        Assert.Contains(quest.id, Profile.solvedQuests);
        Play.Frames(95);
        Use(giver);
        Assert.Matches("nice to see you|I'm glad you're here|always great|always an honor", Play.Screen());
        Assert.DoesNotContain("[button OK]", Play.Screen());
        Play.Run("click Cancel");

        // A kill quest in a subway: its zombie carries the quest.
        var kill = Accept(Npc(SafeHouse, "Resident 4"));
        kill.type = QuestType.KillZombie;
        kill.targetLevel = FirstLevel(LevelTypes.Subway);
        var questZombie = In<ZombieScript>(Enter(kill.targetLevel)).Single(z => z.questID == kill.id);
        Assert.InRange(questZombie.transform.position.z, 75f, 85f); // in the top row's room, the walk's end
        questZombie.hit(Deadly);
        Play.Frames(1);
        Assert.Contains("\"Get your reward!\"", Play.Screen());
        Assert.Equal(1, kill.questStep);
    }

    [Fact]
    public void NoSecondOfferNoFourthQuestAQuestPersonTalksOnceAFullInventoryLosesTheWeapon()
    {
        // Resident 4 asks to bring an item to someone in another safehouse: the quest NPC there.
        var giver = InSafeHouseAt("Resident 4");
        int home = Profile.worldLevel;
        var bring = Accept(giver);
        Assert.Equal(QuestType.BringItem, bring.type);
        Use(giver);
        Assert.Matches("what's news|back again|Did you achieve|something to do", Play.Screen());
        Assert.DoesNotContain("[button OK]", Play.Screen());
        Play.Run("click Cancel");

        // A third active quest (as the Trader would give): no one offers a fourth.
        Profile.activeQuests.Add(Quest.Generate(Npc(SafeHouse, "Trader"), Profile));
        Use(Npc(SafeHouse, "Resident 0"));
        Assert.DoesNotContain("[button OK]", Play.Screen());
        Play.Run("click Cancel");

        var person = In<NpcScript>(Enter(bring.targetLevel)).Single(n => n.GetID() == bring.id);
        Use(person);
        Play.Run("click Cancel");
        Assert.Contains("\"Get your reward!\"", Play.Screen());
        Assert.Equal(1, bring.questStep);
        Play.Frames(95);
        Use(person);
        Assert.DoesNotContain("[button Cancel]", Play.Screen());

        // Back at the giver with no free slot: the money comes, the weapon is lost.
        Enter(home);
        for (int i = 0; i < Profile.inventory.Length; i++)
            if (Profile.inventory[i] == null) Profile.inventory[i] = new GenericItem { item = GenericItems.Water_Bottle };
        long money = Profile.money;
        Use(Npc(SafeHouse, "Resident 4"));
        Play.Run("click Cancel");
        Assert.Contains("\"Quest completed.\"", Play.Screen());
        Assert.Equal(money + bring.rewardMoney, Profile.money);
        Assert.DoesNotContain(bring.rewardWeapon, Profile.inventory);
    }

    [Fact]
    public void StoryFromFindShelterOverProfessorSmithToTheChurchAndStoryCompleted()
    {
        Ready();
        var story = Profile.activeQuests.Single(q => q.title == "Find shelter!");
        Play.Run("click BeamToStory", "frames 1");
        Use(In<NpcScript>(SafeHouse).Single(n => n.GetID() == 0));
        Assert.Contains("\"Professor Smith\"\n\"Hello, I'm Professor Smith. I need you to help me", Play.Screen());
        Play.Run("click Cancel");
        Assert.Contains("\"Get Professor Smith's notes!\"", Play.Screen());
        Play.Frames(95);

        // His notes lie in the apartment that the debug panel beams to.
        Play.Run("click BeamToStory", "frames 1");
        Use(In<LootBoxScript>(GameScript.current.level_appartment).Single(b => b.questID == 0));
        Assert.Contains("\"Talk to Prof. Smith!\"", Play.Screen());
        Assert.Equal(2, story.storyStep);

        // The other steps through the same calls: talk to the person, loot the box, kill the zombie.
        var looks = new Dictionary<string, string>
        {
            { Story.NAME_PROF_SMITH, "Male 11 26 A" }, { Story.NAME_DR_LENARD, "Male 10 12 A" }, { Story.NAME_DR_HANSEN, "Male 46 34 A" },
            { Story.NAME_MRS_HANSEN, "Female 32 40 A" }, { Story.NAME_AGENT_K, "Male 13 13 C" }, { Story.NAME_AGENT_A, "Male 13 14 C" },
        };
        var titles = new List<string>();
        while (Profile.activeQuests.Contains(story))
        {
            int step = story.storyStep;
            var level = Enter(story.targetLevel);
            if (story.type == QuestType.FindPerson)
            {
                var npc = In<NpcScript>(level).Single(n => n.npcType == NpcTypes.Quest && n.GetID() == 0);
                var m = npc.model;
                string glasses = m.GetComponentsInChildren<Transform>().Single(t => t.name.StartsWith("head_add_glasses_")).name.Substring(17);
                Assert.Equal(looks[npc.name], m.gender + " " + m.bodyIndex + " " + m.headIndex + " " + glasses);
                npc.loot();
                Assert.Contains("\"" + npc.name + "\"", Play.Screen());
                Assert.Contains(story.story.Replace("\n", " / "), Play.Screen());
                Play.Run("click Cancel");
            }
            else if (story.type == QuestType.FindItem)
                In<LootBoxScript>(level).Single(b => b.questID == 0).loot();
            else
                In<ZombieScript>(level).Single(z => z.questID == 0).hit(Deadly);
            Play.Frames(1);
            Assert.Equal(step + 1, story.storyStep);
            Assert.Contains("\"" + story.title + "\"", Play.Screen());
            titles.Add(story.title);
        }
        Assert.Equal(25, titles.Count);
        Assert.Equal(new[] { "Get the transponder from the church!", "Take the transponder to Agent A.!", "Story completed!" }, titles.Skip(22));
    }
}
