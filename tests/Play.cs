using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays a scene as the host does, without the real-time pacing.</summary>
public static class Play
{
    static Play() { Program.RegisterScenes(); }

    /// <summary>A new game run: an empty data folder, then the scene. The clock runs (a window left
    /// open by the last run paused it).</summary>
    public static void Load(string scene, bool freshData = true)
    {
        Time.timeScale = 1;
        if (freshData)
        {
            string dir = Path.Combine(Path.GetTempPath(), "zombiegame-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
            PlayerProfile.current = null;
            PlayerProfileScript.PRO_VERSION = false;
        }
        PlayerPrefs.Reload();
        Engine.LoadScene(scene);
    }

    /// <summary>Runs the typed commands as the host does, each followed by its frames; returns what they printed.</summary>
    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var command in commands)
        {
            int wait = Program.Execute(command, output);
            Engine.Step();
            Frames(wait);
        }
        return output.ToString();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    public static string Screen() { return Program.Show(); }
}
