using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>MenuScene, played through typed commands as the host builds the scene.</summary>
public class MenuTests
{
    /// <summary>A new run of the game: the saved profile is read again, then the menu's first frame.</summary>
    static void StartMenu(bool freshData = true)
    {
        // Play.Load clears the profile only with freshData, so clearing it here also makes a
        // freshData: false start read the saved profile from its file.
        PlayerProfile.current = null;
        Play.Load("MenuScene", freshData);
        // One frame lets the scene's Start run before any command is typed.
        Play.Frames(1);
    }

    /// <summary>Frames until the master server's answer has come back (the loading indicator goes).</summary>
    static void WaitForAnswer()
    {
        // Stops once no active "Loading" object is left, or after 500 rounds (at least 5 s of
        // sleeping); it returns without asserting, so a timeout shows up in the assertions that
        // follow.
        for (int i = 0; i < 500 && Engine.Objects.Any(o => o.name == "Loading" && o.activeInHierarchy); i++)
        {
            // The sleep gives the server's answer real time to arrive; the frame after it lets the
            // scene react to it.
            Thread.Sleep(10);
            Play.Frames(1);
        }
    }

    /// <summary>What the action printed on the console (the server's activation code, OpenURL).</summary>
    static string Printed(Action action)
    {
        var old = System.Console.Out;
        var log = new StringWriter();
        // Synchronized so that writes coming from several threads are serialized into the one
        // writer.
        System.Console.SetOut(TextWriter.Synchronized(log));
        try { action(); }
        finally { System.Console.SetOut(old); }
        return log.ToString();
    }

    /// <summary>Registers from the main menu; returns the activation code that the server printed.</summary>
    static string Register(string email, string password)
    {
        string log = Printed(() =>
        {
            // Started inside the capture so that whatever it prints during registration lands in
            // the log.
            MasterServerStandIn.Start(MasterServer.PORT);
            // The first "click Register" opens the form from the main menu, and the last one
            // submits it.
            Play.Run("click Register", "type Email " + email, "type Name Anna", "type Password " + password,
                "type Password2 " + password, "click Register");
            WaitForAnswer();
        });
        // Regex.Escape keeps the '.' in the email literal; with no match, Groups[1].Value is ""
        // and that is what the caller gets.
        return Regex.Match(log, "activation code for " + Regex.Escape(email) + ": (\\d+)").Groups[1].Value;
    }

    static string NewEmail() { return "anna" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test"; }

    [Fact]
    public void MainMenuOpensWithTheSavedCharacterAndGetPro()
    {
        StartMenu();
        // Saved into the fresh data folder that the first start created; the second start keeps
        // that folder and reads this profile back.
        new PlayerProfile { gender = CharacterGender.Female, headType = 2, bodyType = 5 }.Save();
        StartMenu(freshData: false);
        string screen = Play.Screen();
        Assert.Contains("\"Main menu\"", screen);
        Assert.Contains("object Untagged FemaleHead2", screen);
        Assert.Contains("object Untagged FemaleBody5", screen);
        Assert.Contains("[button GetPRO]", screen);
        // Play.Load with fresh data resets PRO_VERSION, so no PRO label is shown.
        Assert.DoesNotContain("\"PRO\"", screen);
    }

    [Fact]
    public void LogInWithTheAccountsPassword()
    {
        StartMenu();
        string email = NewEmail();
        string code = Register(email, "secret1");
        // Typed into the activation window that Register leaves open.
        Play.Run("type Code " + code, "click Activate");
        WaitForAnswer();
        Play.Run("click Login", "type Email " + email, "type Password wrong", "click Login");
        WaitForAnswer();
        // The screen joins message lines with " / ", so " /  / " is an empty line inside the
        // message.
        Assert.Contains("\"Login failed. /  / Your email/password is invalid", Play.Screen());
        // Only the password is typed again: the Email field still holds its text once OK dismisses
        // the error.
        Play.Run("click OK", "type Password secret1", "click Login");
        WaitForAnswer();
        Assert.True(MasterServer.IsLoggedIn);
        Assert.Contains("\"Main menu\"", Play.Screen());
    }

    [Fact]
    public void EmptyFieldIsInvalidInputAndStayOfflineGoesBack()
    {
        StartMenu();
        // The Password field stays empty; no server is started here, so the form itself turns the
        // input down.
        Play.Run("click Login", "type Email anna@example.test", "click Login");
        Assert.Contains("\"Invalid input. / Please fill out the form correctly.\"", Play.Screen());
        Play.Run("click OK", "click StayOffline");
        string screen = Play.Screen();
        Assert.Contains("\"Main menu\"", screen);
        Assert.DoesNotContain("[field Email", screen);
    }

    [Fact]
    public void RegisterOpensTheActivationWindow()
    {
        StartMenu();
        // The printed code is exactly six digits.
        Assert.Matches("^\\d{6}$", Register(NewEmail(), "secret1"));
        string screen = Play.Screen();
        Assert.Contains("\"Enter the activation code from the email\"", screen);
        Assert.Contains("[field Code: ]", screen);
    }

    [Fact]
    public void PasswordMismatchIsInvalidInput()
    {
        StartMenu();
        Play.Run("click Register", "type Email anna@example.test", "type Name Anna", "type Password secret1",
            "type Password2 secret2", "click Register");
        string screen = Play.Screen();
        Assert.Contains("\"Invalid input. / Please fill out the form correctly.\"", screen);
        // The form stays open with the fields as they were typed.
        Assert.Contains("[field Password2: secret2]", screen);
    }

    [Fact]
    public void ActivateWithTheIssuedCode()
    {
        StartMenu();
        string code = Register(NewEmail(), "secret1");
        Play.Run("type Code 000000", "click Activate");
        WaitForAnswer();
        Assert.Contains("\"Activation failed. /  / Your input is invalid", Play.Screen());
        Play.Run("click OK", "type Code " + code, "click Activate");
        WaitForAnswer();
        Assert.Contains("\"Main menu\"", Play.Screen());
        Assert.True(MasterServer.IsRegistered);
        // Activation writes the player's id into PlayerPrefs under "PlayerID".
        Assert.Equal(MasterServer.PlayerID, PlayerPrefs.GetInt("PlayerID", -1));
    }

    [Fact]
    public void EditTheCharacterAndApply()
    {
        StartMenu();
        // From a fresh profile's head 0 and body 0, two HeadRight clicks give head 2 and one
        // BodyRight gives body 1.
        Play.Run("click Edit", "toggle Female", "click HeadRight", "click HeadRight", "click BodyRight", "type Name Anna", "click Apply");
        var profile = PlayerProfile.current;
        Assert.Equal((CharacterGender.Female, 2, 1, "Anna"), (profile.gender, profile.headType, profile.bodyType, profile.name));
        string screen = Play.Screen();
        Assert.Contains("\"Main menu\"", screen);
        Assert.Contains("object Untagged FemaleHead2", screen);
    }

    [Fact]
    public void ProOnlyHeadHidesApplyAndEscapeLeaves()
    {
        StartMenu();
        Play.Run("click Edit");
        // The sixth step reaches a head marked PRO only, which hides Apply; Escape then leaves
        // without applying, so headType stays 0.
        for (int i = 0; i < 6; i++) Play.Run("click HeadRight");
        string screen = Play.Screen();
        Assert.Contains("\"Head: PRO only\"", screen);
        Assert.DoesNotContain("[button Apply]", screen);
        Play.Run("key Escape");
        Assert.Contains("\"Main menu\"", Play.Screen());
        Assert.Equal(0, PlayerProfile.current.headType);
    }

    [Fact]
    public void PlayLoadsGameSceneAndExitQuits()
    {
        StartMenu();
        Play.Run("click Exit");
        Assert.True(Engine.QuitRequested);
        // The flag is static, so it is cleared before the next start.
        Engine.QuitRequested = false;
        StartMenu();
        Play.Run("click Play");
        Assert.Equal("GameScene", Engine.CurrentScene);
    }

    [Fact]
    public void TheStoreAnswersUnpaid()
    {
        StartMenu();
        // The store answers that payment was declined: the purchase window closes, the GetPRO
        // button stays and PRO stays off.
        Play.Run("click GetPRO", "click Buy");
        string screen = Play.Screen();
        Assert.Contains("\"PaymentDeclined\"", screen);
        Assert.DoesNotContain("[button Buy]", screen);
        Assert.Contains("[button GetPRO]", screen);
        Assert.False(PlayerProfileScript.PRO_VERSION);
    }

    [Fact]
    public void AReceiptTurnsProOnAndIsKept()
    {
        // The product is read once from the store manager's shared instance; the finally block
        // takes the receipt back and starts a fresh menu, so later tests see no PRO.
        var product = IAPButton.IAPButtonStoreManager.Instance.GetProduct("proversion");
        try
        {
            StartMenu();
            Play.Run("click GetPRO");
            product.GrantReceiptForTest("test receipt");
            Play.Frames(2);
            product.GrantReceiptForTest(null);
            // The receipt has already been withdrawn here, so PRO on the next start can only come
            // from this saved pref.
            Assert.Equal(100, PlayerPrefs.GetInt("PRO_VERSION"));
            // freshData: false keeps the data folder and its prefs.
            StartMenu(freshData: false);
            string screen = Play.Screen();
            Assert.Contains("\"PRO\"", screen);
            Assert.DoesNotContain("[button GetPRO]", screen);
            Assert.DoesNotContain("[button Buy]", screen);
        }
        finally
        {
            product.GrantReceiptForTest(null);
            StartMenu();
        }
    }

    [Fact]
    public void CreditsOpenAndClose()
    {
        StartMenu();
        Play.Run("click Credits");
        Assert.Contains("\"Credits: game, code and art by the game's makers.\"", Play.Screen());
        Play.Run("click Back");
        Assert.DoesNotContain("Credits:", Play.Screen());
    }

    [Fact]
    public void RateDialogOnceBackInTheMenuAfterAMinute()
    {
        StartMenu();
        // 1800 frames pass before going back to the menu; the dialog shows within the 20 frames
        // after that return.
        Play.Frames(1800);
        Play.Run("click Login", "click StayOffline");
        Play.Frames(20);
        Assert.Contains("\"Do you like this game?\"", Play.Screen());
        string log = Printed(() => Play.Run("click Yes", "click Rate"));
        Assert.Contains("OpenURL: https://apps.example/zombiegame/ios", log);
        // A second return to the menu shows no dialog.
        Play.Run("click Cancel", "click Login", "click StayOffline");
        Play.Frames(20);
        Assert.DoesNotContain("[button Yes]", Play.Screen());

        // A fresh run shows the dialog again within 20 frames; "No" followed by "Mail" opens a
        // mailto link.
        StartMenu();
        Play.Frames(20);
        log = Printed(() => Play.Run("click No", "click Mail"));
        Assert.Contains("OpenURL: mailto:", log);
    }

    [Fact]
    public void GermanTextsWithAGermanSystemLanguage()
    {
        // The process-wide LANG is saved here and put back in the finally block.
        string lang = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
        try
        {
            StartMenu();
            Play.Frames(1800);
            Play.Run("click Login", "click StayOffline");
            Play.Frames(20);
            string screen = Play.Screen();
            Assert.Contains("\"Hauptmenü\"", screen);
            Assert.Contains("\"Gefällt dir dieses Spiel?\"", screen);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }
}
