// Stand-in for the Unity engine API (not Unity's code): textures, sprites, renderers, GL, the
// orthographic camera, particles and sound. Nothing is drawn or heard; values are kept for the
// scripts and the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
        public int width { get; protected set; } = 1;
        public int height { get; protected set; } = 1;
    }

    public class Texture2D : Texture
    {
        private static Texture2D _black;

        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D blackTexture { get { return _black ?? (_black = new Texture2D(4, 4) { name = "black" }); } }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);
        public float pixelsPerUnit { get; private set; } = 1;

        /// <summary>The sprite's size in world units: its rect over its pixels per unit.</summary>
        internal Vector2 Size { get { return new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot is dropped and the sprite is treated as centred. In Unity the pivot places
            // the sprite, and its bounds, relative to the object.
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which gives null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Material() { }

        public Material(Shader shader) { name = shader.name; }

        public Texture mainTexture { get; set; }

        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int sortingOrder { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>Sprite size times the lossy scale, centred on the object.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector2 size = sprite == null ? Vector2.zero : sprite.Size;
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public enum ParticleSystemSimulationSpace
    {
        World,
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Every value here starts at zero or false, except enableEmission. A new Unity particle
        /// system starts with nonzero speed, size, lifetime and particle count, and loops and plays
        /// on awake.
        /// </summary>
        public float startSpeed { get; set; }
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; }
        public float startSize { get; set; }
        public Color startColor { get; set; }
        public float gravityModifier { get; set; }
        public int maxParticles { get; set; }
        public float startLifetime { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    /// <summary>Keeps the vertices drawn in the frame, a shape for each Begin/End pair.</summary>
    public static class GL
    {
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;

        private static EngineLoop.GlShape _current;

        public static void Begin(int mode) { _current = new EngineLoop.GlShape { Mode = mode }; }

        /// <summary>
        /// The texture coordinate is dropped here. Unity applies it to the next vertex.
        /// </summary>
        public static void TexCoord2(float x, float y) { }

        public static void Vertex3(float x, float y, float z) { _current?.Vertices.Add(new Vector3(x, y, z)); }

        public static void End()
        {
            if (_current != null) { EngineLoop.shapes.Add(_current); }
            _current = null;
        }
    }

    /// <summary>An orthographic camera: screen points map to world units around its position.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public static Camera main
        {
            get
            {
                return EngineLoop.LiveObjects().Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
            }
        }

        private float UnitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel, p.y + (position.y - Screen.height / 2f) * UnitsPerPixel, position.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f, (position.y - p.y) / UnitsPerPixel + Screen.height / 2f, position.z - p.z);
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>Plays nothing: it says on the console what it would play.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            PlayOneShot(clip);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine("sound: " + (clip == null ? "(no clip)" : clip.name));
        }
    }

    /// <summary>A blank asset for each path that has a file under the build's Assets/Resources.</summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (_loaded.TryGetValue((path, typeof(T)), out Object asset)) { return (T)asset; }
            string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
            string folder = System.IO.Path.GetDirectoryName(file);
            if (!System.IO.Directory.Exists(folder) || System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(file) + ".*").Length == 0)
            {
                return null;
            }
            T created = (T)Activator.CreateInstance(typeof(T), true);
            created.name = path;
            _loaded[(path, typeof(T))] = created;
            return created;
        }
    }

    /// <summary>Kept in one file under Application.persistentDataPath, written on Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _path;

        private static string FilePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null || _path != FilePath)
                {
                    _path = FilePath;
                    _values = System.IO.File.Exists(_path)
                        ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(_path))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A value stored with SetString is parsed here, so SetString("a", "5") followed by
            // GetInt("a") gives 5. Unity keeps the types apart and would give the default.
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }

        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Nothing reaches disk until Save is called, unlike Unity, which also saves when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values));
        }
    }
}
