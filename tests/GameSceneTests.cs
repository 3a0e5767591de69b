using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>GameScene as the host builds it: the start, walking and the city streaming.</summary>
public class GameSceneTests
{
    /// <summary>A first start of the game: no profile in memory, an empty data folder.</summary>
    static void NewGame()
    {
        PlayerProfile.current = null;
        Play.Load("GameScene");
    }

    static ChunkedCityScript City { get { return GameScript.current.level_city.GetComponent<ChunkedCityScript>(); } }

    static Vector3 PlayerPosition { get { return PlayerScript.current.transform.position; } }

    /// <summary>Holds the mouse where the camera sees that point.</summary>
    static void ClickAt(Vector3 world)
    {
        var s = Camera.main.WorldToScreenPoint(world);
        Play.Run(FormattableString.Invariant($"mouse {s.x} {s.y}"));
    }

    /// <summary>Past the "Find shelter!" alert (it pauses the game), without the zombies that spawned
    /// at random around the start.</summary>
    static void ReadyToWalk()
    {
        NewGame();
        Play.Frames(150);
        foreach (var zombie in GameScript.currentLevelZombies.Values) UnityEngine.Object.Destroy(zombie.gameObject);
        GameScript.currentLevelZombies.Clear();
        Play.Frames(1);
    }

    [Fact]
    public void StartWithStarterKitCityAndStoryThenSavedSafehouse()
    {
        NewGame();
        Play.Frames(40);
        string screen = Play.Screen();
        Assert.Contains("\"Find shelter!\"", screen);
        Assert.Contains("[button Map]", screen);
        Assert.Contains("at (2970.0, 2970.0) level 0 weapon Bad Batton", screen);
        Assert.Equal(GenericItems.Map, ((GenericItem)PlayerProfile.current.inventory[0]).item);
        for (int x = 48; x <= 50; x++)
            for (int z = 48; z <= 50; z++)
                Assert.NotNull(City.getChunk(x, z).instance);
        Assert.Equal("Find shelter!", PlayerProfile.current.activeQuests.Single().title);

        // Entering a safehouse saves it; the next start loads the profile and goes in at once.
        Play.Run("click BeamToStory");
        int safehouse = PlayerProfile.current.safeHouse;
        PlayerProfile.current = null;
        Play.Load("GameScene", freshData: false);
        Play.Frames(1);
        Assert.True(GameScript.current.level_safehouse.activeSelf);
        Assert.Contains("at (0.0, -6.0) level " + safehouse + " weapon Bad Batton", Play.Screen());
    }

    [Fact]
    public void ClickingTheGroundRunsThereOnStaminaAndWalksAtHalfSpeedWithout()
    {
        ReadyToWalk();
        var start = PlayerPosition;
        var target = start + new Vector3(0, 0, 8); // up the street: nothing stands there
        ClickAt(target);
        Play.Frames(29);
        Assert.InRange(Vector3.Distance(start, PlayerPosition), 4.5f, 5.5f);
        Assert.InRange(PlayerProfile.current.stamina, 94.5f, 95.5f);
        Play.Frames(30);
        Assert.True(Vector3.Distance(target, PlayerPosition) <= 0.5f);

        PlayerProfile.current.stamina = 0;
        var there = PlayerPosition;
        ClickAt(start);
        Play.Frames(29);
        Assert.InRange(Vector3.Distance(there, PlayerPosition), 2.2f, 2.8f);
        Assert.Contains("stamina 0 ", Play.Screen());
    }

    [Fact]
    public void ACarInTheWayStopsTheWalk()
    {
        ReadyToWalk();
        // Chunk (49, 49) is laid out from its own seed: a car stands at (27, 27), next to the start.
        var car = City.getChunk(49, 49).instance.transform.Cast<Transform>()
            .Single(t => t.name.StartsWith("Car") && t.localPosition == new Vector3(27, 0, 27));
        ClickAt(car.TransformPoint(car.GetComponent<BoxCollider>().center));
        Play.Frames(60);
        var stopped = PlayerPosition;
        Play.Frames(30);
        Assert.Equal(stopped, PlayerPosition);
        var target = PlayerScript.current.getTargetPosition();
        Assert.True(Vector3.Distance(new Vector3(target.x, stopped.y, target.z), stopped) > 0.5f);
        Assert.True(Physics.Raycast(new Ray(stopped + Vector3.up, (target - stopped).normalized), out RaycastHit hit, 0.65f));
        Assert.Equal(car, hit.transform);
        Assert.Equal(100, PlayerProfile.current.stamina);
    }

    [Fact]
    public void ChunksLoadAroundThePlayerAndUnloadBehind()
    {
        NewGame();
        Play.Frames(2);
        var westZombies = City.getChunk(48, 49).instance.GetComponentsInChildren<ZombieScript>().Select(z => z.id).ToList();
        var west = City.getChunk(48, 49).instance;

        // One chunk east, as a walk over the chunk border does.
        PlayerScript.current.transform.position += new Vector3(60, 0, 0);
        Play.Frames(1);
        for (int z = 48; z <= 50; z++)
        {
            Assert.NotNull(City.getChunk(51, z).instance);
            Assert.Null(City.getChunk(48, z).instance);
        }
        Assert.False(west);
        Assert.DoesNotContain(westZombies, id => GameScript.currentLevelZombies.ContainsKey(id));
        Assert.Equal(4, City.getChunk(51, 49).instance.GetComponentsInChildren<FieldScript>().Length);
        Assert.Equal((200 + PlayerPosition.x / 600f) / 255, City.worldLight.color.r, 5);
    }
}
