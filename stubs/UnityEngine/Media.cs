// Stand-in for Unity's drawing and sound: lights, audio, animation, text meshes, textures, sprites,
// gizmos and the immediate-mode GUI. Nothing is drawn or played; the state is kept so that the
// scripts run and the host can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public LightShadows shadows;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void Play() { }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>Records the state it was last told to play.</summary>
    public class Animator : Behaviour
    {
        public string currentState { get; private set; }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            currentState = stateName;
        }
    }

    /// <summary>Records the clip it was last told to play.</summary>
    public class Animation : Behaviour
    {
        public string currentClip { get; private set; }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            currentClip = animation;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public int width { get; }
        public int height { get; }
        /// <summary>The encoded image given to LoadImage, kept as it is.</summary>
        public byte[] imageData { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }

        public bool LoadImage(byte[] data)
        {
            imageData = data;
            return data != null && data.Length > 0;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>GUI.Button returns true once when the host has clicked that caption; the captions
    /// drawn in the last frame are kept for the host's screen.</summary>
    public static class GUI
    {
        static string pendingClick;
        static bool clicked;
        static List<string> drawing = new List<string>();

        public static IReadOnlyList<string> Buttons { get; private set; } = new List<string>();

        /// <summary>The host clicks the button with this caption on the next OnGUI pass.</summary>
        public static void Click(string caption) { pendingClick = caption; }

        internal static void BeginPass()
        {
            drawing = new List<string>();
            clicked = false;
        }

        internal static void EndPass()
        {
            Buttons = drawing;
            pendingClick = null;
        }

        public static bool Button(Rect position, string text)
        {
            drawing.Add(text);
            if (pendingClick != text || clicked) return false;
            clicked = true;
            return true;
        }
    }
}
