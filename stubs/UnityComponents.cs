// Stand-in for the game engine's (UnityEngine) components and services: camera, sprites,
// textures, audio, 2D colliders and physics, PlayerPrefs, Resources, JsonUtility, Debug,
// Application, GUI, WWW, scenes, analytics and the Android bridge. No renderer: nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's components and services on top of the Engine lists. Geometry comes
    /// from transforms and sprite sizes, and raycasts and trigger checks scan the enabled colliders
    /// of active objects. Assets are read from files beside the program, and several services only
    /// record what was asked.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => Engine.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        float unit => orthographicSize * 2 / Screen.height;

        /// <summary>
        /// Treats every camera as orthographic and unrotated, with no viewport settings; in Unity a
        /// perspective or rotated camera gives a different point.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        /// <summary>For the host: the screen pixel of a world point.</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / unit + Screen.width / 2f, (w.y - c.y) / unit + Screen.height / 2f, w.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        /// <summary>The sprite's size times the scale.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector2 size = sprite ? sprite.size : Vector2.zero;
                Vector3 scale = transform.localScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0));
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        internal Vector2 size => new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
        public Bounds bounds => new Bounds(Vector3.zero, size);

        /// <summary>
        /// The pivot is ignored, so Sprite and SpriteRenderer bounds stay centred, while Unity
        /// offsets them by the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size of a PNG image; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only a PNG header is read, for its size; JPG data, which Unity also decodes, returns
            // false and leaves the size unchanged.
            if (data == null || data.Length < 24 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") return false;
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            return true;
        }

        static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

        /// <summary>A PNG of the texture's size (blank pixels: no image data is kept).</summary>
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            for (int i = 0; i < 4; i++)
            {
                header[i] = (byte)(width >> (24 - 8 * i));
                header[4 + i] = (byte)(height >> (24 - 8 * i));
            }
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 4]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc = ~crc;
            int length = data.Length;
            s.Write(new[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length });
            s.Write(body);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = lengthSamples / (float)frequency };

        /// <summary>Length from a WAV file's header: data bytes over bytes per second.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28), i = 12;
            while (i + 8 <= wav.Length && Encoding.ASCII.GetString(wav, i, 4) != "data") i += 8 + BitConverter.ToInt32(wav, i + 4);
            int dataSize = i + 8 <= wav.Length ? BitConverter.ToInt32(wav, i + 4) : 0;
            return new AudioClip { name = name, length = byteRate > 0 ? dataSize / (float)byteRate : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// playOnAwake is never acted on, so no clip starts by itself as it does in Unity; volume
        /// and mute change nothing.
        /// </summary>
        public bool mute, loop, playOnAwake = true;
        bool playing;
        float startedAt;

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop() => playing = false;

        /// <summary>Until the clip's length has passed, unless it loops; never while disabled.</summary>
        public bool isPlaying => playing && enabled && clip && (loop || Time.time - startedAt < clip.length);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal abstract Rect worldRect { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>At the world position, scaled by localScale.</summary>
        internal override Rect worldRect
        {
            get
            {
                Vector3 p = transform.position, s = transform.localScale;
                float w = size.x * Math.Abs(s.x), h = size.y * Math.Abs(s.y);
                return new Rect(p.x - w / 2, p.y - h / 2, w, h);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Engine.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static int Order(Collider2D c) => c.GetComponent<SpriteRenderer>()?.sortingOrder ?? 0;

        /// <summary>With a zero direction: the collider under the point, the topmost by sorting order, else the newest.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and only the origin point is tested; Unity casts along a
            // nonzero direction.
            Collider2D best = null;
            foreach (Collider2D c in Colliders().Where(c => c.worldRect.Contains(origin)))
                if (best == null || Order(c) > Order(best) || (Order(c) == Order(best) && c.serial > best.serial)) best = c;
            return new RaycastHit2D { collider = best, point = origin };
        }

        static bool Overlap(Rect a, Rect b) => a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;

        /// <summary>Sends OnTriggerEnter2D to both objects when two colliders, one a trigger, start to overlap.</summary>
        internal static void CheckTriggers()
        {
            // Unlike Unity, no Rigidbody2D is needed, OnTriggerStay2D and OnTriggerExit2D are
            // never sent, and disabled scripts get no message.
            List<Collider2D> all = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && Overlap(all[i].worldRect, all[j].worldRect)) now.Add((all[i], all[j]));
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                Engine.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                Engine.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
            }
            contacts = now;
        }
    }

    /// <summary>Kept in memory.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() => text;
    }

    /// <summary>Reads the files under Resources/ beside the program, by path without extension.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".xml", ".json", ".txt", ".wav" })
                if (File.Exists(file + ext))
                {
                    Object asset = ext == ".wav" ? AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file + ext))
                        : new TextAsset { text = File.ReadAllText(file + ext), name = Path.GetFileName(path) };
                    return type.IsInstanceOfType(asset) ? asset : null;
                }
            return null;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also fills public properties and skips private [SerializeField] fields;
        /// Unity's JsonUtility does the reverse on both.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, Android }

    public enum SystemLanguage { English = 10, Spanish = 34 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// A new temporary folder on each run, and settable, whereas Unity's path persists across
        /// runs and is read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = Directory.CreateTempSubdirectory("game-data-").FullName;
        /// <summary>For the host: the last URL opened and whether Quit was asked.</summary>
        public static string openedURL { get; private set; }
        public static bool quitAsked { get; private set; }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[open url] " + url);
            openedURL = url;
        }

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            // Only a flag is set and the program keeps running, unlike Unity's Quit.
            quitAsked = true;
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            var operation = new AsyncOperation();
            // The scene is built synchronously and the operation is done on return, where Unity
            // loads it over later frames.
            Engine.LoadScene(index);
            operation.isDone = true;
            return operation;
        }
    }

    /// <summary>Draws nothing.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static void DrawTexture(Rect position, Texture image) { }
    }

    /// <summary>A GET of the URL with HttpClient, through WebRequest.DefaultWebProxy (http_proxy by default).</summary>
    public class WWW
    {
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            download = Task.Run(async () =>
            {
                using var client = new HttpClient(new HttpClientHandler { Proxy = WebRequest.DefaultWebProxy });
                return await client.GetByteArrayAsync(url);
            });
        }

        public bool isDone => download.IsCompleted;
        public byte[] bytes => download.IsCompletedSuccessfully ? download.Result : null;
        /// <summary>Why the download failed (an error status or no connection), else null.</summary>
        public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(8, 8);
                texture.LoadImage(bytes);
                return texture;
            }
        }
    }

    /// <summary>Java objects of a stand-in Android device whose package manager lists Engine.installedPackages.</summary>
    public class AndroidJavaObject
    {
        readonly object value;
        internal AndroidJavaObject(object value) { this.value = value; }

        public T Call<T>(string method, params object[] args)
        {
            object result = method switch
            {
                "getPackageManager" => new AndroidJavaObject("packageManager"),
                "getInstalledPackages" => new AndroidJavaObject(Engine.installedPackages.ToList()),
                "size" => ((List<string>)value).Count,
                "get" => new AndroidJavaObject(((List<string>)value)[(int)args[0]]),
                _ => throw new ArgumentException("no such Java method: " + method)
            };
            return (T)result;
        }

        public T Get<T>(string field) => field == "packageName" ? (T)value : throw new ArgumentException("no such Java field: " + field);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string field) => field == "currentActivity" ? (T)(object)new AndroidJavaObject("activity") : throw new ArgumentException(field);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at once inside this call; Unity's LoadScene completes in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Prints each event and keeps the last one for the host.</summary>
    public static class Analytics
    {
        public static string lastEvent { get; private set; }
        public static IDictionary<string, object> lastEventData { get; private set; }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            lastEvent = customEventName;
            lastEventData = eventData;
        }
    }
}
