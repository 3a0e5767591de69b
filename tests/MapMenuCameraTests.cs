/*
 * Loads the game scene, plays past the opening alert and removes the random zombies, then checks
 * the screens and objects that follow. The map window is checked against the city chunks around
 * the player: chunk sprites, safehouse markers and quest-marker anchors, in both zoom levels and
 * at the city's edge. Other tests cover the pause menu and its settings, saving on exit, the
 * screenshot key under a temporary HOME, the camera's follow and wall handling, and the debug beam
 * to the quest level. Map and City reach the map window and the chunked city from the scene's
 * current scripts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>GameScene as the host builds it: the map, the pause menu, the screenshot key, the
/// camera and the debug panel.</summary>
public class MapMenuCameraTests
{
    /// <summary>A first start, past the "Find shelter!" alert (it pauses the game) and before the daily
    /// gift, without the zombies that spawned at random around the start.</summary>
    static void Start()
    {
        Play.Load("GameScene");
        Play.Frames(130);
        foreach (var zombie in GameScript.currentLevelZombies.Values) UnityEngine.Object.Destroy(zombie.gameObject);
        GameScript.currentLevelZombies.Clear();
        Play.Frames(1);
    }

    /// <summary>
    /// The map is the second entry of the GUI's window list.
    /// </summary>
    static MapScript Map { get { return GuiScript.current.windows[1].GetComponent<MapScript>(); } }

    static ChunkedCityScript City { get { return GameScript.current.level_city.GetComponent<ChunkedCityScript>(); } }

    [Fact]
    public void TheMapShowsTheChunksAroundThePlayerWithMarkersAndZooms()
    {
        Start();
        Play.Run("click Map");
        string screen = Play.Screen();
        Assert.Contains("[button ZoomIn (disabled)]", screen);
        // The labels name the three columns and rows around chunk 49. Carriage returns are removed
        // so the match holds for either line ending.
        Assert.Contains("\"CW\"\n\"48\"\n\"CX\"\n\"49\"\n\"CY\"\n\"50\"", screen.Replace("\r", ""));
        Assert.Equal(0, Time.timeScale);

        int markers = 0;
        for (int dx = -1; dx <= 1; dx++)
            for (int dz = -1; dz <= 1; dz++)
            {
                var chunk = City.getChunk(49 + dx, 49 + dz);
                // The index runs row by row, with z as the row: (dx -1, dz -1) gives 0, the
                // player's own chunk gives 4, and (1, 1) gives 8.
                var image = Map.chunks[(dz + 1) * 3 + dx + 1];
                Assert.Same(Map.chunkSprites[chunk.chunkType], image.sprite);
                // A field of type 5 is counted as a safehouse, and each one needs one marker on
                // its chunk image.
                int expected = new[] { chunk.fieldType1, chunk.fieldType2, chunk.fieldType3, chunk.fieldType4 }.Count(f => f == 5);
                Assert.Equal(expected, image.transform.Cast<Transform>().Count(t => t.name == "SafehouseMarker(Clone)"));
                markers += expected;
            }
        Assert.True(markers > 0); // "Find shelter!" leads to the safehouse at CY-50
        Assert.Equal(new Vector2(0.5f, 0.5f), Map.marker_Close.anchorMin);
        Assert.Equal(new Vector2(0.495f, 0.495f), Map.marker_Far.anchorMin);
        var quest = PlayerProfile.current.activeQuests.Single().GetDestinationCityCoords();
        // The near map spans chunks 48 to 50, which is 180 units starting at 48 * 60 = 2880. A
        // quest at x 3000, for example, sits at (3000 - 2880) / 180 = 0.667. The player at 2970
        // sits at 0.5, which matches marker_Close.
        Assert.Equal(new Vector2((quest.x - 48 * 60) / 180f, (quest.z - 48 * 60) / 180f), Map.questmarker_near[0].anchorMin);
        Assert.True(Map.questmarker_near[0].gameObject.activeInHierarchy);
        Assert.False(Map.questmarker_near[1].gameObject.activeSelf);

        Play.Run("click ZoomOut");
        // There are two zoom levels: once zoomed out, ZoomOut is disabled and only the far quest
        // marker shows.
        Assert.Contains("[button ZoomOut (disabled)]", Play.Screen());
        Assert.True(Map.questmarker_far[0].gameObject.activeInHierarchy);
        Assert.False(Map.panel_Close.activeSelf);
        Play.Run("click ZoomIn", "click Close");
        Assert.False(Map.gameObject.activeSelf);
        // Closing the map keeps its zoom state, which is back to zoomed in here.
        Assert.True(Map.zoomIn);
    }

    [Fact]
    public void AtTheCitysEdgeTheChunksOutsideStayBlankAndTheFarQuestHasNoNearMarker()
    {
        Start();
        // x and z of 30 lie in chunk 0, so the map spans chunks -1 to 1. resetTarget keeps the
        // player from walking back to the old target.
        PlayerScript.current.transform.position = new Vector3(30, 0, 30);
        PlayerScript.current.resetTarget();
        Play.Frames(1);
        Play.Run("click Map");
        Assert.Contains("\"AZ\"\n\"-1\"\n\"BA\"\n\"0\"\n\"BB\"\n\"1\"", Play.Screen().Replace("\r", ""));
        // Chunks outside the city are drawn fully transparent, while the player's own chunk is
        // white.
        Assert.Equal(new Color(0, 0, 0, 0), Map.chunks[0].color);
        Assert.Equal(Color.white, Map.chunks[4].color);
        Assert.False(Map.questmarker_near[0].gameObject.activeSelf);
        Assert.True(Map.questmarker_far[0].gameObject.activeSelf);
    }

    [Fact]
    public void EscapeOpensThePauseMenuSettingsSwitchAndExitSavesTheProfile()
    {
        Start();
        // AudioListener.volume is static and outlives the test, so the finally block sets it back
        // to 1.
        try
        {
            Play.Run("key Escape", "frames 1");
            Assert.Contains("[button Resume]", Play.Screen());
            Assert.Equal(0, Time.timeScale);
            Play.Run("key Escape");
            Assert.DoesNotContain("[button Resume]", Play.Screen());

            Play.Run("click Menu", "click Settings", "click Shadows", "click Sound");
            string screen = Play.Screen();
            Assert.Contains("\"SHADOWS: OFF\"", screen);
            Assert.Contains("\"SOUND: OFF\"", screen);
            // Turning sound off sets the listener volume to 0. The second Sound click below turns
            // it back on.
            Assert.Equal(0, AudioListener.volume);
            Play.Run("click Sound", "click Back", "click Resume");
            Assert.DoesNotContain("[button Settings]", Play.Screen());
            // Time scale only returns to 1 after a frame has run once the menu is closed.
            Play.Frames(1);
            Assert.Equal(1, Time.timeScale);

            PlayerProfile.current.money = 1234;
            // Exit goes to the main menu and writes the profile file, so the money set above must
            // appear in it.
            Play.Run("click Menu", "click Exit", "frames 2");
            Assert.Contains("\"Main menu\"", Play.Screen());
            string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "profile_default.xml"));
            Assert.Contains("money=\"1234\"", saved);
        }
        finally { AudioListener.volume = 1; }
    }

    [Fact]
    public void KeyTSavesTheNextFreePictureInPicturesUnityEditor()
    {
        // The pictures folder is the user's: a temporary home that holds one (without it .NET on
        // Linux answers "" and the file would land in the working folder).
        string home = Path.Combine(Path.GetTempPath(), "zombiegame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Pictures"));
        string oldHome = Environment.GetEnvironmentVariable("HOME");
        string oldXdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("HOME", home);
        // XDG_CONFIG_HOME is cleared so the pictures folder is found from the temporary HOME
        // alone.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        try
        {
            Start();
            // Two presses give pic_01 and pic_02: each press takes the next free number.
            Play.Run("key T", "key T");
            var pictures = Directory.GetFiles(Path.Combine(home, "Pictures", "UnityEditor")).Select(Path.GetFileName).OrderBy(n => n);
            Assert.Equal(new[] { "pic_01.png", "pic_02.png" }, pictures);
        }
        finally
        {
            // The real HOME and XDG values are restored even if the test fails.
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldXdg);
        }
    }

    [Fact]
    public void TheCameraFollowsThePlayerAndIsPulledInFrontOfAWall()
    {
        Start();
        var camera = Camera.main.transform;
        var player = PlayerScript.current.transform;
        var head = player.position + Vector3.up;
        // Moving from the camera along its forward axis by the camera-to-head distance lands on
        // the head, which shows the camera looks straight at it.
        Assert.True(Vector3.Distance(camera.position + camera.forward * Vector3.Distance(head, camera.position), head) < 0.01f);

        // The player two units in front of a building, the camera's follow point inside it.
        var building = City.getChunk(49, 49).instance.GetComponentsInChildren<Transform>().First(t => t.name == "Building");
        player.position = building.TransformPoint(new Vector3(0, 0, -10));
        PlayerScript.current.resetTarget();
        // The follow point at local z -3 lies inside the building, behind the wall at -8.
        CameraScript.current.setPosition(building.TransformPoint(new Vector3(0, 3, -3)));
        Play.Frames(1);
        var local = building.InverseTransformPoint(camera.position);
        Assert.InRange(local.z, -9.9f, -8.1f); // between the player and the wall at -8
        Assert.Equal(2, camera.position.y, 3);
        // Nothing on the Default layer may lie between the head and the camera.
        Assert.False(Physics.Raycast(new Ray(player.position + Vector3.up, (camera.position - player.position - Vector3.up).normalized),
            out RaycastHit _, Vector3.Distance(camera.position, player.position + Vector3.up), LayerMask.GetMask("Default")));

        // The chunk-middle mode: ten units from the player toward the middle of its chunk, at height 7.
        CameraScript.current.mode = CameraPositioningMode.ChunkMiddle;
        player.position = new Vector3(2950, 0, 2970);
        PlayerScript.current.resetTarget();
        Play.Frames(200);
        // The player at x 2950 is in chunk 49 (2940 to 3000), whose middle is at 2970. Ten units
        // toward it gives x 2960, so after 200 frames the camera should sit at (2960, 7, 2970).
        Assert.True(Vector3.Distance(new Vector3(2960, 7, 2970), camera.position) < 0.2f);
    }

    [Fact]
    public void TheDebugPanelBeamsToTheFirstActiveQuestsLevel()
    {
        Start();
        int target = PlayerProfile.current.activeQuests[0].targetLevel;
        Play.Run("click BeamToStory");
        Assert.Equal(target, PlayerProfile.current.worldLevel);
        Assert.True(GameScript.current.level_safehouse.activeSelf);
        // Beaming lands in the safehouse at (0, -6) on the first active quest's target level.
        Assert.Contains("at (0.0, -6.0) level " + target + " ", Play.Screen());
    }
}
