// Stand-in for Unity's Time, Input, Application, PlayerPrefs, Debug, Screen and ScreenCapture.
// Time follows the host's frames; Input is what the host sets; PlayerPrefs live in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Time, Input and PlayerPrefs state here changes only when the host calls Advance and EndFrame
    /// or when the prefs file is read or written, not with the real clock or devices.
    /// </summary>
    public static class Time
    {
        public const float FrameStep = 1f / 30f;
        static readonly DateTime started = DateTime.UtcNow;
        internal static float levelLoadTime;

        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        /// <summary>
        /// Counts whole frames of FrameStep, so it moves with the host's frames, unlike Unity,
        /// where it follows the wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            unscaledTime += FrameStep;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode
    {
        None, Escape, T, Alpha1, Alpha2, Alpha3
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>(), up = new HashSet<string>();
        static readonly HashSet<string> releaseNext = new HashSet<string>();
        static bool mouseHeld;
        static float mouseDeltaX;

        public static Vector3 mousePosition;

        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

        static string Name(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Alpha1: return "1";
                case KeyCode.Alpha2: return "2";
                case KeyCode.Alpha3: return "3";
                default: return key.ToString().ToLowerInvariant();
            }
        }

        /// <summary>The host presses a key (a KeyCode name or a key name): down and held for the
        /// next frame, released (up) on the one after.</summary>
        public static void PressKey(string key)
        {
            string name = !int.TryParse(key, out _) && Enum.TryParse(key, true, out KeyCode code) && code != KeyCode.None ? Name(code) : key.ToLowerInvariant();
            down.Add(name);
            held.Add(name);
            releaseNext.Add(name);
        }

        /// <summary>The host holds the left mouse button at a screen point for the next frame.</summary>
        public static void HoldMouse(float x, float y, float deltaX)
        {
            mousePosition = new Vector3(x, y, 0);
            mouseHeld = true;
            mouseDeltaX = deltaX;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var k in releaseNext.Where(k => !down.Contains(k)).ToList())
            {
                held.Remove(k);
                up.Add(k);
            }
            releaseNext.RemoveWhere(k => up.Contains(k));
            mouseHeld = false;
            mouseDeltaX = 0;
        }

        public static bool GetKey(string name) { return held.Contains(name.ToLowerInvariant()); }
        public static bool GetKey(KeyCode key) { return held.Contains(Name(key)); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(Name(key)); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(Name(key)); }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        /// <summary>
        /// Any axis but "Mouse X" gives 0 here, unlike Unity, which throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axis) { return axis == "Mouse X" ? mouseDeltaX : 0f; }
    }

    public enum SystemLanguage { English, German }

    public enum RuntimePlatform { WindowsEditor, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static SystemLanguage systemLanguage
        {
            get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("de") ? SystemLanguage.German : SystemLanguage.English; }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, or a folder under the user's home; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zombiegame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isMobilePlatform { get { return false; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Only writes the URL to the console, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the next call reads the file again (a new game run).</summary>
        public static void Reload() { lock (typeof(PlayerPrefs)) values = null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { lock (typeof(PlayerPrefs)) Values[key] = value.ToString(); }

        /// <summary>
        /// Line breaks become spaces here, since each pair is one tab-separated line of the file;
        /// Unity keeps the string as given.
        /// </summary>
        public static void SetString(string key, string value) { lock (typeof(PlayerPrefs)) Values[key] = value.Replace("\n", " "); }

        public static void Save()
        {
            lock (typeof(PlayerPrefs)) File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception ex) { Console.WriteLine("Exception: " + ex); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Plain settable fields with a fixed start size, unlike Unity's read-only properties that
        /// follow the window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public static class ScreenCapture
    {
        static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>Writes a blank PNG at the path: there is nothing drawn to capture.</summary>
        public static void CaptureScreenshot(string filename) { File.WriteAllBytes(filename, blankPng); }
    }
}
