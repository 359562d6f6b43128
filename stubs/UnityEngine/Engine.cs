// Stand-in for Unity's engine services: time, input, screen, application, logging, resources,
// JSON, PlayerPrefs, scenes, the orthographic camera, sprites, animators and audio. Simulated
// time only; nothing reads the wall clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, levelLoadTime;
        internal static long fixedSteps;
        internal static bool inFixedStep;
        internal static float deltaTimeValue;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime { get { return (float)(fixedSteps * (double)fixedDeltaTime); } }
        /// <summary>Inside FixedUpdate and the physics step this is the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaTimeValue; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelLoadTime); } }
        internal static void Reset()
        {
            now = levelLoadTime = 0;
            fixedSteps = 0;
            deltaTimeValue = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Input
    {
        internal static bool pressed, down, downPending;
        /// <summary>
        /// Only the primary button is simulated; buttons 1 and 2 always read false here, while
        /// Unity reports them too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        /// <summary>
        /// This stub always reports Unknown, whereas Unity gives the device's actual orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1920 by 1080 here, unlike Unity, which reports the real display
        /// or window size.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static ScreenOrientation orientation;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Quit here only raises Host.QuitRequested, which ends Program's loop; Unity closes the
        /// player instead.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Log(message.ToString()); }
        public static void LogWarning(object message) { Host.Log("Warning: " + message); }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>An added asset, else Resources/path.json or .txt beside the program as a TextAsset.</summary>
        public static Object Load(string path)
        {
            var asset = Host.assets.FirstOrDefault(a => a.Key == path).Value;
            if (asset != null) return asset;
            foreach (var ext in new[] { ".json", ".txt" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object
        {
            foreach (var a in Host.assets.Where(a => a.Key == path))
            {
                if (a.Value is T t) return t;
                if (a.Value is GameObject go && go.GetComponent<T>() is T c) return c;
            }
            return Load(path) as T;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Host.assets.Where(a => a.Key == path || a.Key.StartsWith(path + "/")).Select(a => a.Value).OfType<T>().ToArray();
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    /// <summary>Integers kept in the file that Host.PlayerPrefsPath names, one key=value a line.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;
        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(Host.PlayerPrefsPath))
                        foreach (var line in File.ReadAllLines(Host.PlayerPrefsPath))
                        {
                            var kv = line.Split('=');
                            if (kv.Length == 2) values[kv[0]] = int.Parse(kv[1]);
                        }
                }
                return values;
            }
        }
        public static int GetInt(string key) { int v; return Values.TryGetValue(key, out v) ? v : 0; }
        /// <summary>
        /// Every SetInt rewrites the whole file at once, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(Host.PlayerPrefsPath, values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Host.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                        return c;
                return null;
            }
        }
        /// <summary>Pixels to world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * pixelWidth, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
        }
    }

    public class Sprite : Object
    {
        /// <summary>Local bounds in world units, centred on the pivot.</summary>
        public Bounds bounds { get; private set; }
        public Sprite(string name, Vector2 size) { this.name = name; bounds = new Bounds(Vector3.zero, size); }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
        public Bounds bounds
        {
            get { return sprite == null ? new Bounds(transform.position, Vector3.zero) : Collider2D.BoxBounds(transform, sprite.bounds.center, sprite.bounds.size); }
        }
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public struct AnimatorStateInfo { public float normalizedTime { get; internal set; } }
    public struct AnimatorClipInfo { public AnimationClip clip { get; internal set; } }

    /// <summary>
    /// Plays its one clip; the time restarts at 0 when enabled or played. There is no state machine,
    /// so parameters change nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        public AnimationClip clip;
        float played;
        float length { get { return clip != null && clip.length > 0 ? clip.length : 1; } }

        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void Play(string stateName, int layer, float normalizedTime) { played = normalizedTime * length; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { normalizedTime = played / length }; }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }
        internal void Advance(float dt) { if (isActiveAndEnabled) played += dt; }
        internal override void Enabled() { played = 0; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>Plays until the clip's length has passed, or on and on when looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1;
        public float spatialBlend;
        bool playing;
        float played;

        public bool isPlaying { get { return playing && clip != null && isActiveAndEnabled && (loop || played < clip.length); } }
        public void Play() { playing = clip != null; played = 0; }
        public void Stop() { playing = false; }
        internal void Advance(float dt) { if (playing) played += dt; }
        internal override void Enabled() { if (playOnAwake) Play(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
    }
}
