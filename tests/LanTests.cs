using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The multiplayer window, and LAN play between this game and a second one on this
/// machine: the host program in a child process (the engine stand-in holds one game a process).</summary>
public class LanTests : IDisposable
{
    /// <summary>The game's time scale outlives a scene (an open window or an alert stops the
    /// time): the next test starts at normal time, as a new run of the game does.</summary>
    public void Dispose() { Time.timeScale = 1; }

    /// <summary>Runs our game at its real pace until the condition holds (at most 20 s).</summary>
    static bool Until(Func<bool> done, int seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        for (int frame = 1; clock.Elapsed.TotalSeconds < seconds; frame++)
        {
            if (done()) return true;
            Play.Frames(1);
            Thread.Sleep((int)Math.Max(0, frame * 1000 * Time.FrameStep - clock.ElapsedMilliseconds));
        }
        return done();
    }

    /// <summary>A new data folder in which the menu went through a paid purchase: the store gets a
    /// receipt by this test's own call, and the menu's IAP_Update saves PRO in the prefs.</summary>
    static string BuyPro()
    {
        var pro = IAPButton.IAPButtonStoreManager.Instance.GetProduct("proversion");
        PlayerProfile.current = null;
        Play.Load("MenuScene");
        pro.GrantReceiptForTest("test receipt");
        try { Play.Frames(2); }
        finally { pro.GrantReceiptForTest(null); }
        Assert.Equal(100, PlayerPrefs.GetInt("PRO_VERSION"));
        return Application.persistentDataPath;
    }

    /// <summary>The other game: the host program in a child process with its own data folder, fed
    /// typed commands; it starts in the menu, which reads the saved PRO.</summary>
    sealed class OtherGame : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public OtherGame(string dataPath, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
            start.Environment["MASTER_SERVER_HOST"] = "127.0.0.1";
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            Send(commands);
        }

        public void Send(params string[] commands)
        {
            foreach (var command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>The other game's screen (empty if it doesn't answer within 10 s: it plays its
        /// frames at their real pace, a "frames 150" in 5 s).</summary>
        public string Screen()
        {
            lock (output) output.Clear();
            Send("show", "end");
            string screen = "";
            Assert.True(Until(() => { lock (output) screen = output.ToString(); return screen.Contains("unknown command: end"); }, 10));
            return screen;
        }

        public bool Shows(string text) { return Until(() => Screen().Contains(text)); }

        /// <summary>Ends the other game as its user does (quit), and surely.</summary>
        public void Dispose()
        {
            try { Send("quit"); } catch (IOException) { }
            if (!process.WaitForExit(5000)) process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }

    /// <summary>The other game, PRO, renamed Bert, hosts a game; ours, PRO too, joins it from the
    /// lobby, where discovery lists it.</summary>
    static OtherGame HostAndJoin()
    {
        var other = new OtherGame(BuyPro(), "click Edit", "type Name Bert", "click Apply", "click Play",
            "frames 150", "click Multiplayer", "click Host");
        try
        {
            BuyPro();
            Play.Run("click Play");
            Play.Frames(150);
            Assert.True(other.Shows("\"Hosting a game\""));
            Play.Run("click Multiplayer");
            Assert.True(Until(() => Play.Screen().Contains("\"Bert\"")));
            Assert.Contains("\"1 games available\"", Play.Screen());
            // The window pauses the game (its time): the join goes on once the window is closed.
            Play.Run("click Join", "click Close");
            Assert.True(Until(() => Play.Screen().Contains("\"connected\"")));
            // Ours were spawned under index 0, the host's, so the same spawners gave the same ids:
            // the host's take their place.
            Assert.All(GameScript.currentLevelZombies.Values, z => Assert.True(z.isNetworkControlled));
            return other;
        }
        catch
        {
            other.Dispose();
            throw;
        }
    }

    [Fact]
    public void WithoutProTheWindowAsksForProAndGetProOpensTheMenusOffer()
    {
        Play.Load("GameScene");
        Play.Frames(150);
        Play.Run("click Multiplayer");
        string screen = Play.Screen();
        Assert.Contains("\"PRO required\"", screen);
        Assert.DoesNotContain("[button Host]", screen);

        PlayerProfile.current.money = 123; // what the game earned since its last save
        Play.Run("click GetPRO");
        Play.Frames(2);
        Assert.Equal("MenuScene", Engine.CurrentScene);
        Assert.Contains("money=\"123\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "profile_default.xml")));
        screen = Play.Screen();
        Assert.Contains("\"PRO version: all heads and bodies, multiplayer, no ads.\"", screen);
        Assert.Contains("[button Buy]", screen);
    }

    [Fact]
    public void TwoGamesOnThisMachinePlayTogetherThenLeave()
    {
        using (var other = HostAndJoin())
        {
            // Players: each game shows the other's player where it stands.
            Assert.True(Until(() => Play.Screen().Contains("object Player NetworkPlayer 0 at")));
            Assert.True(other.Shows("object Player NetworkPlayer 1 at"));

            // Zombies: the host's come over, run by the host.
            ZombieScript zombie = null;
            Assert.True(Until(() => (zombie = GameScript.currentLevelZombies.Values.Where(z => z.isNetworkControlled)
                .OrderBy(z => Vector3.Distance(z.transform.position, PlayerScript.current.transform.position)).FirstOrDefault()) != null));
            float health = zombie.health;
            int level = zombie.level;

            // Hits: ours go to the host, which takes the health off and sends it back; the kill's
            // XP is shared by both players.
            var s = Camera.main.WorldToScreenPoint(zombie.transform.position + Vector3.up);
            Play.Run(FormattableString.Invariant($"mouse {s.x} {s.y}"));
            Assert.True(Until(() => zombie.health < health));
            Assert.True(Until(() => PlayerProfile.current.xp == level, 30));
            Assert.Equal(level, LANMultiplayerScript.SharedXP);
            Assert.True(other.Shows(" xp " + level + " "));

            // Leave: our lobby again, and each game's copy of the other player goes.
            Play.Run("click Multiplayer", "click Leave");
            Assert.Contains("[button Host]", Play.Screen());
            Assert.True(Until(() => !Play.Screen().Contains("NetworkPlayer")));
            Assert.True(Until(() => !other.Screen().Contains("NetworkPlayer")));
            Assert.Contains("\"Hosting a game\"", other.Screen());
        }
    }

    [Fact]
    public void AHostThatStoppedHostsAgain()
    {
        BuyPro();
        Play.Run("click Play");
        Play.Frames(150);
        Play.Run("click Multiplayer", "click Host");
        Assert.True(Until(() => Play.Screen().Contains("\"connected\""))); // it listens
        Play.Run("click Stop");
        Thread.Sleep(500); // a user's pace
        Play.Run("click Host");
        Assert.True(Until(() => Play.Screen().Contains("\"connected\""))); // it listens on the port again
        Play.Run("click Stop");
    }

    [Fact]
    public void ATeammatesAvatarRunsAfterAZombieOnItsOwnStamina()
    {
        Play.Load("GameScene");
        Play.Frames(150);
        // A live one: the static list may still hold the last game's destroyed zombies.
        var zombie = GameScript.currentLevelZombies.Values.First(z => z != null);
        var mate = NetworkScript.current.playerData[1]; // as the host's server thread fills it
        mate.enabled = true;
        mate.position = zombie.transform.position + new Vector3(20, 0, 0);
        mate.targetID = zombie.id;
        NetworkScript.current.networkEnabled = true;
        NetworkScript.current.UpdateRequired();
        PlayerProfile.current.stamina = 0;
        Play.Frames(30);
        Assert.True(Vector3.Distance(NetworkScript.current.networkPlayers[1].transform.position, zombie.transform.position) < 17);
        Assert.Equal(10f, PlayerProfile.current.stamina, 0.5f); // ours, at rest, comes back at 10 a second
    }

    [Fact]
    public void WhenTheHostGoesTheClientShowsConnectionLost()
    {
        using (var other = HostAndJoin()) { }
        Assert.True(Until(() => Play.Screen().Contains("\"CONNECTION LOST\"")));
        Assert.False(LANMultiplayerScript.IsMultiplayer);
        Assert.DoesNotContain("NetworkPlayer", Play.Screen());
        Play.Run("click Multiplayer");
        Assert.Contains("[button Host]", Play.Screen());
    }
}
