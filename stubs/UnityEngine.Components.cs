// Stand-in for the game engine's services and built-in components: application and scenes,
// input, 2D physics, the camera, saved preferences, resources, sound, animation, sprites and the
// Android bridge. Sound and pictures are plain: they hold values and log what is played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese, English, French, German, Portuguese, Russian, Spanish, Turkish,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>Loads scene n at the end of the frame, through the host's builder.</summary>
        public static void LoadLevel(int index) { Engine.pendingLevel = index; }

        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>The language of the current user interface culture.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Name == "zh-CN" || culture.Name == "zh-SG" || culture.Name == "zh-Hans") return SystemLanguage.ChineseSimplified;
                if (culture.Name == "zh-TW" || culture.Name == "zh-HK" || culture.Name == "zh-Hant") return SystemLanguage.ChineseTraditional;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "tr": return SystemLanguage.Turkish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
    }

    public enum KeyCode
    {
        None, Escape
    }

    /// <summary>The pointer and keys, as the host set them before the frame.</summary>
    public static class Input
    {
        static bool held, down, up;
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>Host: moves the pointer to a screen point with the button held or not; a
        /// change of the button holds as down or up for the next frame.</summary>
        public static void SetPointer(Vector3 screenPosition, bool buttonHeld)
        {
            mousePosition = screenPosition;
            down |= buttonHeld && !held;
            up |= !buttonHeld && held;
            held = buttonHeld;
        }

        /// <summary>Host: the key counts as pressed down during the next frame.</summary>
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        internal static void EndFrame()
        {
            down = up = false;
            pressed.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held = false;
            mousePosition = Vector3.zero;
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Holds(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Holds(Vector2 point)
        {
            Vector3 c = transform.position, s = transform.localScale;
            return Math.Abs(point.x - c.x) <= size.x * s.x / 2 && Math.Abs(point.y - c.y) <= size.y * s.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the first active collider that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider2D>())
                .FirstOrDefault(c => c.enabled && c.Holds(origin))
        };
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public Rect rect = new Rect { width = 1, height = 1 };

        /// <summary>The active, enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) / UnitsPerPixel, Screen.height / 2f + (p.y - c.y) / UnitsPerPixel, p.z - c.z);
        }
    }

    /// <summary>Whole numbers kept in one plain file beside the game (PlayerPrefs.txt, key=value a
    /// line), as the device keeps them between launches: read at first use, written back when a
    /// value is set or deleted and by Save.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> loaded;

        static Dictionary<string, int> values => loaded ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => int.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out int v) ? v : 0;
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void Save() { File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture))); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>A text asset from the Resources folder beside the game, any file ending, or null.</summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            string found = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = Path.GetFileName(path) };
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("Sound: " + (clip ? clip.name : "(no clip)") + " on " + name);
        }

        public void Stop() { isPlaying = false; }
    }

    public class AudioLowPassFilter : Behaviour
    {
    }

    public class AudioHighPassFilter : Behaviour
    {
    }

    /// <summary>Records the state last played; the host reads it. A clip event that the scene set
    /// for a state (its name and the message it sends) is sent to the object's scripts when the
    /// state is played.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, string> events = new Dictionary<string, string>();
        public string state { get; private set; } = "";

        public void Play(string stateName)
        {
            state = stateName;
            if (events.TryGetValue(stateName, out string message))
                foreach (MonoBehaviour m in gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(m, message);
        }
    }

    /// <summary>Named floats, as a shader's properties.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0;
        public void SetFloat(string property, float value) { floats[property] = value; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Material material;
    }

    /// <summary>The device's Java side: each call is logged.</summary>
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("Android: new " + className + "(" + string.Join(", ", args) + ")");
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("Android: " + className + "." + fieldName);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
        }

        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
