// The host example: does Unity's part for the game's scripts. It builds the scenes in code (one
// builder per scene), runs the frame loop at 30 frames a second and takes typed commands from
// standard input, one a line: frames N, click NAME, type NAME TEXT, toggle NAME, key KEY,
// mouse X Y [DX], show, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            RegisterScenes();
            Engine.LoadScene(args.Length > 0 ? args[0] : "MenuScene");

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            long frame = 0;
            int waitFrames = 0;
            while (!Engine.QuitRequested)
            {
                if (waitFrames == 0)
                {
                    if (lines.TryTake(out var line)) waitFrames = Execute(line, Console.Out);
                    else if (lines.IsCompleted) break;
                }
                else waitFrames--;
                Engine.Step();
                frame++;
                long due = (long)(frame * 1000 * Time.FrameStep) - clock.ElapsedMilliseconds;
                if (due > 0) Thread.Sleep((int)due);
            }
            Environment.Exit(0);
        }

        /// <summary>The scenes that the game loads by name.</summary>
        public static void RegisterScenes()
        {
            Engine.SceneBuilders["MenuScene"] = MenuScene.Build;
            Engine.SceneBuilders["GameScene"] = GameScene.Build;
            Engine.SceneBuilders["MonsterViewer"] = MonsterViewer.Build;
        }

        /// <summary>Carries out one typed command before the next frame; returns how many more
        /// frames pass before the next command is taken.</summary>
        public static int Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return 0;
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "frames":
                    return Math.Max(0, int.Parse(arg) - 1);
                case "click":
                    // The name is the rest of the line: slots are named like "Item (3)".
                    string name = line.Trim().Substring(5).Trim();
                    var button = Find<Button>(name);
                    if (button != null) button.Press();
                    else GUI.Click(name);
                    return 0;
                case "type":
                    var field = Find<InputField>(arg);
                    if (field != null) field.text = words.Length > 2 ? words[2] : "";
                    else output.WriteLine("no input field " + arg);
                    return 0;
                case "toggle":
                    var toggle = Find<Toggle>(arg);
                    if (toggle != null) toggle.isOn = !toggle.isOn;
                    else output.WriteLine("no toggle " + arg);
                    return 0;
                case "key":
                    Input.PressKey(arg);
                    return 1;
                case "mouse":
                    var n = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1)
                        .Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    Input.HoldMouse(n[0], n[1], n.Length > 2 ? n[2] : 0);
                    return 0;
                case "show":
                    output.Write(Show());
                    return 0;
                case "quit":
                    Engine.QuitRequested = true;
                    return 0;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    return 0;
            }
        }

        /// <summary>The first active component of that type on an object of that name.</summary>
        public static T Find<T>(string name) where T : Component
        {
            return Engine.Objects.Where(o => o.activeInHierarchy && o.name == name)
                .Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>The screen as text: the active UI, images, lights and flying texts, the OnGUI
        /// buttons, the player's state, the camera and the objects with a collider that it sees,
        /// with what they play.</summary>
        public static string Show()
        {
            var screen = new StringBuilder();
            foreach (var root in Engine.Objects.Where(o => o.transform.parent == null).ToList())
                ShowTree(root, screen);
            foreach (var caption in GUI.Buttons) screen.AppendLine("[gui " + caption + "]");
            if (PlayerScript.current != null && PlayerProfile.current != null)
            {
                var p = PlayerProfile.current;
                var pos = PlayerScript.current.transform.position;
                var weapon = p.weaponIndex >= 0 ? p.inventory[p.weaponIndex] as Weapon : null;
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture,
                    "player {0}: health {1:0}/{2} stamina {3:0} level {4} xp {5} money {6} at ({7:0.0}, {8:0.0}) level {9} weapon {10}",
                    p.name, p.health, p.maxHealth, p.stamina, p.playerLevel, p.xp, p.money, pos.x, pos.z, p.worldLevel,
                    weapon != null ? weapon.name : "none"));
            }
            var camera = Camera.main;
            if (camera == null) return screen.ToString();
            var c = camera.transform.position;
            screen.Append(string.Format(CultureInfo.InvariantCulture, "camera at ({0:0.0}, {1:0.0}, {2:0.0})", c.x, c.y, c.z));
            foreach (Transform child in camera.transform)
                if (child.gameObject.activeSelf) screen.Append(" with " + child.name);
            screen.AppendLine();
            foreach (var go in Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Collider>() != null))
            {
                // The collider's middle, within the reach of a click (60).
                var s = camera.WorldToScreenPoint(go.transform.TransformPoint(go.GetComponent<Collider>().center));
                if (s.z > 0 && s.z <= 60 && s.x >= 0 && s.y >= 0 && s.x <= Screen.width && s.y <= Screen.height)
                    screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "object {0} {1} at ({2:0}, {3:0})", go.tag, go.name, s.x, s.y) + Playing(go));
            }
            return screen.ToString();
        }

        /// <summary>The clip or state that the object's model plays, and the object's y angle.</summary>
        static string Playing(GameObject go)
        {
            var animation = go.GetComponentInChildren<Animation>();
            var animator = go.GetComponentInChildren<Animator>();
            string clip = animation != null ? animation.currentClip : animator != null ? animator.currentState : null;
            return clip == null ? "" : string.Format(CultureInfo.InvariantCulture, " playing {0} facing {1:0}", clip, go.transform.eulerAngles.y);
        }

        static void ShowTree(GameObject go, StringBuilder screen)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Text text && text.enabled && text.text.Length > 0) screen.AppendLine("\"" + text.text.Replace("\n", " / ") + "\"");
                else if (c is InputField field) screen.AppendLine("[field " + go.name + ": " + field.text + "]");
                else if (c is Toggle toggle) screen.AppendLine("[toggle " + go.name + ": " + (toggle.isOn ? "on" : "off") + "]");
                else if (c is Button button) screen.AppendLine("[button " + go.name + (button.interactable ? "" : " (disabled)") + "]");
                else if (c is UIUnitFrame_Bar bar) screen.AppendLine("[bar " + go.name + ": " + bar.value + "/" + bar.maxValue + "]");
                else if (c is TextMesh mesh && mesh.text.Length > 0) screen.AppendLine("text \"" + mesh.text + "\" (flying)");
                else if (c is Image image) screen.AppendLine("[image " + go.name + (image.sprite != null ? ": " + image.sprite.name : "") + "]");
                else if (c is Light light && light.enabled)
                    screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "[light {0}: {1:0.00} {2:0.00} {3:0.00}]", go.name, light.color.r, light.color.g, light.color.b));
            }
            foreach (Transform child in go.transform) ShowTree(child.gameObject, screen);
        }
    }
}
