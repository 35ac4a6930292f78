// Stands in for the Unity engine (Unity is not on these machines): logging, JSON, player prefs,
// screen, camera, maths and audio, with only the members the game's scripts call. Sprites and
// audio clips are blank placeholders: a name and nothing else.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    // Hands on to Newtonsoft.Json, which reads and writes public fields.
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Newtonsoft matches JSON keys to fields regardless of case, where Unity's JsonUtility
        /// needs the exact field name.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    // Keeps its strings in the file PlayerPrefs.json in the working directory.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                return prefs;
            }
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        public static string GetString(string key)
        {
            return Prefs.TryGetValue(key, out string value) ? value : "";
        }

        /// <summary>
        /// Prefs reach the file only through Save or DeleteAll, whereas Unity also writes them when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(Prefs));
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }

    public static class Application
    {
        // Read by the player, which ends the program at the end of the frame.
        internal static bool quitting;

        public static void Quit()
        {
            quitting = true;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Returns the Camera on the first active object that has one, with no tag check, unlike
        /// Unity, which looks for a camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return SceneManagement.SceneManager.All().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator /(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x / b.x, a.y / b.y);
        }

        public static Vector2 operator /(Vector2 a, float d)
        {
            return new Vector2(a.x / d, a.y / d);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2, y + height / 2); }
            set
            {
                x = value.x - width / 2;
                y = value.y - height / 2;
            }
        }

        public override string ToString()
        {
            return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1); }
        }

        public static Color yellow
        {
            get { return new Color(1, 0.9215686f, 0.01568628f); }
        }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Plays no sound, and isPlaying stays true until Stop, whereas Unity clears it when a
        /// non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void PlayOneShot(AudioClip clip)
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
