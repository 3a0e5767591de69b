// The game's master-server client (MasterServer.cs) against the stand-in server, started in
// this process on 127.0.0.1 at the game's port. The activation code is read from the server's
// console, as a user reads the mail.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MasterServerTests
{
    // MasterServer.HOST is read once: set it before any test touches the class.
    [ModuleInitializer]
    internal static void UseLoopback() { Environment.SetEnvironmentVariable("MASTER_SERVER_HOST", "127.0.0.1"); }

    readonly StringWriter console = new StringWriter();

    // A new game run in the menu, with the server up.
    void Start()
    {
        Play.Load("MenuScene");
        MasterServerStandIn.Start(MasterServer.PORT, TextWriter.Synchronized(console));
        PlayerProfile.LoadIfRequired();
        Play.Frames(1); // the scene's Start (the menu loads the prefs) before the test's calls
    }

    // Registers and activates a new account with the code from the server's console; returns its email.
    string NewPlayer(string name)
    {
        string email = name + "-" + Guid.NewGuid().ToString("N") + "@example.test";
        Assert.True(MasterServer.RegisterAccount(email, name, "secret1", true));
        string code = Regex.Match(console.ToString(), "activation code for " + Regex.Escape(email) + ": (\\d+)").Groups[1].Value;
        Assert.NotEqual("", code);
        Assert.True(MasterServer.ActivateAccount(code));
        return email;
    }

    // Steps frames until a BackgroundWorker callback has given its result.
    static T Await<T>(Action<Action<T>> call)
    {
        T result = default;
        bool done = false;
        call(r => { result = r; done = true; });
        for (int i = 0; i < 300 && !done; i++)
        {
            Engine.Step();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(done, "no callback");
        return result;
    }

    [Fact]
    public void RegisterActivateLoginLogoutAndPrefs()
    {
        Start();
        string email = NewPlayer("Anna");
        int id = MasterServer.PlayerID;
        Assert.True(id > 0);
        Assert.Equal("127.0.0.1", MasterServer.GetBestCluster()); // the session from the activation works

        MasterServer.SavePrefs();
        MasterServer.PlayerID = -1;
        MasterServer.PlayerEMail = MasterServer.PlayerPassword = "";
        PlayerPrefs.Reload(); // read from the file again
        MasterServer.LoadPrefs();
        Assert.Equal((id, email, "secret1"), (MasterServer.PlayerID, MasterServer.PlayerEMail, MasterServer.PlayerPassword));

        Assert.False(MasterServer.Login(email, "wrong", false));
        Assert.False(MasterServer.IsLoggedIn);
        Assert.True(MasterServer.Login(email, "secret1", false));
        Assert.Equal("127.0.0.1", MasterServer.GetBestCluster());
        Assert.True(MasterServer.IsLoggedIn); // a call with the session keeps it
        Assert.True(MasterServer.Logout());
        Assert.False(MasterServer.IsLoggedIn);
        Assert.Null(MasterServer.GetBestCluster()); // the session has ended: the server answers ERROR
    }

    [Fact]
    public void AdImageAsyncLoadsThePng()
    {
        Start();
        Sprite ad = Await<Sprite>(cb => MasterServer.GetAdImageAsync(cb));
        byte[] png = ad.texture.imageData;
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
        Assert.Equal("IEND", System.Text.Encoding.ASCII.GetString(png, png.Length - 8, 4)); // read to its end
        Assert.Equal(new Rect(0, 0, 256, 64), ad.rect);
    }

    [Fact]
    public void InvitationAndOnlineInfo()
    {
        Start();
        string anna = NewPlayer("Anna");
        int annaId = MasterServer.PlayerID;
        string bert = NewPlayer("Bert");
        int bertId = MasterServer.PlayerID;
        var here = new Vector3(1.5f, 0, -2.25f);
        Assert.Empty(MasterServer.GetOnlineInfo(3, 42, here).Invitations); // Bert is seen in level 42

        MasterServer.PlayerID = annaId; // Anna again, as her saved prefs give her id
        Assert.True(MasterServer.Login(anna, "secret1", false));
        Assert.True(Await<bool>(cb => MasterServer.InvitePlayerAsync(bertId, "127.0.0.1", "room7", cb)));
        OnlineInfo annaSees = Await<OnlineInfo>(cb => MasterServer.GetOnlineInfoAsync(1, 42, here, cb));
        var seen = annaSees.Players.Single(p => p.id == bertId);
        Assert.Equal(("Bert", 3), (seen.name, seen.level));

        MasterServer.PlayerID = bertId;
        Assert.True(MasterServer.Login(bert, "secret1", false));
        OnlineInfo bertSees = MasterServer.GetOnlineInfo(3, 42, here);
        var invitation = Assert.Single(bertSees.Invitations);
        Assert.Equal(("Anna", "127.0.0.1", "room7"), (invitation.name, invitation.hostAddress, invitation.roomID));
        Assert.Contains(bertSees.Players, p => p.id == annaId);
    }

    [Fact]
    public void WrongSecretIsRefused()
    {
        Start();
        using var tcp = new TcpClient("127.0.0.1", MasterServer.PORT);
        var stream = tcp.GetStream();
        var writer = new StreamWriter(stream);
        writer.Write("not the secret\nadimage\n");
        writer.Flush();
        Assert.Equal("ERROR", new StreamReader(stream).ReadLine());
    }
}
