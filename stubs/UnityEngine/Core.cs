// Stand-in for UnityEngine's services (Debug, Time, Application, Screen, Input, PlayerPrefs, Resources), assets,
// attributes and the components that only hold state (camera, canvas, renderers, animation, particles, audio,
// colliders, GUI), written from the game's callers. Nothing is drawn or played: the state is recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            // Unlike Unity, which writes every message to the console, this stub writes Log and
            // LogWarning messages only when Engine.Verbose is set.
            if (Engine.Verbose)
                Engine.Log.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            if (Engine.Verbose)
                Engine.Log.WriteLine("warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Error(message?.ToString());
        }

        public static void LogException(Exception e)
        {
            Engine.Exception(e);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, where platform and systemLanguage are read-only and report the device,
        /// these are plain fields fixed at LinuxPlayer and English unless the host changes them.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;
        public static bool isPlaying = true;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }

        public static void OpenURL(string url)
        {
            Engine.Record("open url: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity's read-only Screen.width and Screen.height, which report the display, these
        /// are fixed writable fields.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static bool down;
        private static bool pressed;
        private static bool up;
        private static Touch[] current = new Touch[0];

        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return current.Length; }
        }

        public static Touch[] touches
        {
            get { return current.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return current[index];
        }

        /// <summary>
        /// Only button 0 is ever pressed in this stub; Unity also reports buttons 1 and 2, which
        /// here always give false.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && pressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        /// <summary>The host's finger for the next frame: where it is, and whether it touches the screen.</summary>
        public static void SetFinger(Vector2 position, bool touching)
        {
            Vector2 last = mousePosition;
            down = touching && !pressed;
            up = !touching && pressed;
            pressed = touching;
            mousePosition = position;
            TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Moved;
            current = touching || up
                ? new[] { new Touch { position = position, deltaPosition = down ? Vector2.zero : position - last, tapCount = 1, phase = phase } }
                : new Touch[0];
        }

        internal static void FrameDone()
        {
            down = false;
            up = false;
            if (!pressed)
                current = new Touch[0];
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            // Each Set writes the whole file at once; Unity keeps changes in memory until Save or
            // quit.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width = 100;
        public int height = 100;
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        /// <summary>
        /// The rect is always the whole texture, 100 by 100 by default; in Unity a sprite can cover
        /// just part of its texture.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
    }

    public class AudioClip : Object
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Unlike Unity, which gives null for an unknown shader name, this stub gives a new
            // shader for any name.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (loaded.TryGetValue(key, out Object found) && found != null)
                return found;
            Object asset = Make(path, type);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset;
        }

        private static Object Make(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
                string file = Directory.Exists(dir)
                    ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Concat(Directory.GetFiles(dir, Path.GetFileName(path))).FirstOrDefault()
                    : null;
                return file == null ? null : new TextAsset { text = File.ReadAllText(file) };
            }
            // Unlike Unity, which gives null when no asset exists at the path, this stub makes a
            // Sprite or Material for any path, and also any Object type that has a parameterless
            // constructor.
            if (type == typeof(Sprite))
                return new Sprite { texture = new Texture2D { name = path } };
            if (type == typeof(Material))
                return new Material(new Shader { name = "Sprites/Default" });
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = type == typeof(GameObject) ? Prefab(path) : (GameObject)Load(path, typeof(GameObject));
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return (Object)Activator.CreateInstance(type);
            return null;
        }

        private static GameObject Prefab(string path)
        {
            GameObject go = new GameObject(Path.GetFileName(path));
            go.isAsset = true;
            Engine.BuildPrefab(path, go);
            return go;
        }

        /// <summary>
        /// Does nothing here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(null);
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The mapping treats the camera as orthographic and unrotated, with the screen height
            // spanning 2 × orthographicSize world units. With the defaults, unit = 10 / 1920, so
            // screen x 1080 maps to camera x + 540 × unit ≈ camera x + 2.81; Unity also handles
            // perspective cameras, rotation and viewports.
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / unit + Screen.width / 2f, (w.y - c.y) / unit + Screen.height / 2f, w.z - c.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material(new Shader { name = "Sprites/Default" });
        /// <summary>
        /// Gives the very object that material gives; in Unity, material makes a per-renderer copy
        /// and sharedMaterial is the shared asset.
        /// </summary>
        public Material sharedMaterial { get { return material; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class AnimationState
    {
        public float time;
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private float playingUntil = -1f;

        public bool playAutomatically = true;
        public string lastPlayed;

        /// <summary>How long a played clip counts as playing, in game time (the clips themselves are not here).</summary>
        public float clipLength = 0.5f;

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s))
                    states[name] = s = new AnimationState();
                return s;
            }
        }

        public bool isPlaying
        {
            get { return Time.time < playingUntil; }
        }

        public bool Play()
        {
            return Play("");
        }

        /// <summary>
        /// Always returns true, even for a clip name that does not exist, where Unity returns
        /// false; the clip counts as playing for clipLength seconds of Time.time.
        /// </summary>
        public bool Play(string animation)
        {
            lastPlayed = animation;
            playingUntil = Time.time + clipLength;
            return true;
        }

        public void Stop()
        {
            playingUntil = -1f;
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();
        public string state;
        public float speed = 1f;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public enum ParticleSystemGradientMode
    {
        Color, Gradient, TwoColors, TwoGradients, RandomColor
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startSize { get; set; }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public ParticleSystemGradientMode mode { get; set; }

            public MinMaxGradient(Color color) : this()
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public float simulationSpeed { get { return system.simulationSpeed; } set { system.simulationSpeed = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.colorEnabled; } set { system.colorEnabled = value; } }
            public MinMaxGradient color { get { return system.color; } set { system.color = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.sheetEnabled; } set { system.sheetEnabled = value; } }
        }

        internal float duration = 1f;
        internal float simulationSpeed = 1f;
        internal bool colorEnabled;
        internal MinMaxGradient color;
        internal bool sheetEnabled;
        private Particle[] particles = new Particle[0];

        public bool isPlaying { get; private set; }

        public MainModule main { get { return new MainModule { system = this }; } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule { system = this }; } }

        public int particleCount
        {
            get { return particles.Length; }
        }

        /// <summary>
        /// Emits no particles: particleCount stays zero until SetParticles is called, whereas
        /// Unity's Play starts emitting.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public int GetParticles(Particle[] into)
        {
            int n = Math.Min(into.Length, particles.Length);
            Array.Copy(particles, into, n);
            return n;
        }

        public void SetParticles(Particle[] from, int size)
        {
            particles = from.Take(size).ToArray();
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public AudioClip lastPlayed;

        public void Play()
        {
            isPlaying = clip != null;
            lastPlayed = clip;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip shot)
        {
            lastPlayed = shot;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The last text each label showed (nothing is drawn).</summary>
        public static string lastLabel;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            lastLabel = text;
        }
    }

    public class AnimationEvent
    {
    }
}
