// Stands in for Unity's assets and plain-data components: Resources, TextAsset, Texture(2D), Material, Renderer, Collider,
// Camera, Animator, AudioSource/Listener/Clip, TextMesh, GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly HashSet<string> told = new HashSet<string>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null) return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;

            string file = new[] { ".txt", ".json", ".bytes", "" }.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e))
                .FirstOrDefault(File.Exists);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset { name = Path.GetFileNameWithoutExtension(path), bytes = File.ReadAllBytes(file) };

            if (type == typeof(Object))
                type = path.Contains("Perfab") || path.Contains("Prefab") ? typeof(GameObject) : path.Contains("Material") ? typeof(Material) : typeof(Texture2D);
            else if (type == typeof(Texture)) type = typeof(Texture2D);
            string key = type.Name + ":" + path;
            if (Engine.assets.TryGetValue(key, out Object cached)) return cached;
            // A path with no asset gets a placeholder object, cached under its type and path,
            // where Unity's Resources.Load gives null.
            if (told.Add(path)) Debug.Log($"Resources.Load: placeholder {type.Name} for '{path}'");
            Object o;
            if (type == typeof(GameObject)) o = Engine.Template(() => new GameObject(Path.GetFileName(path)));
            else if (typeof(Component).IsAssignableFrom(type)) o = Engine.Template(() => new GameObject(Path.GetFileName(path))).AddComponent(type);
            else { o = (Object)Activator.CreateInstance(type, true); o.name = path; }
            return Engine.assets[key] = o;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class Texture : Object
    {
        public virtual int width { get; internal set; } = 2;
        public virtual int height { get; internal set; } = 2;
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] png;
        internal Texture2D() { }

        // A real (blank) PNG; its tEXt chunk carries the name, so different placeholders encode differently.
        public byte[] EncodeToPNG()
        {
            if (png != null) return png;
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                byte[] t = Encoding.ASCII.GetBytes(type);
                ms.Write(BE(data.Length));
                ms.Write(t); ms.Write(data);
                ms.Write(BE((int)Crc(t.Concat(data))));
            }
            Chunk("IHDR", BE(width).Concat(BE(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk("tEXt", Encoding.Latin1.GetBytes("Title\0" + name));
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal)) zs.Write(new byte[(width * 4 + 1) * height]);
            Chunk("IDAT", z.ToArray());
            Chunk("IEND", new byte[0]);
            return ms.ToArray();
        }

        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        static uint Crc(IEnumerable<byte> data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }

        internal static Texture2D FromBytes(string name, byte[] data)
        {
            var t = new Texture2D { name = name };
            if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                t.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                t.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                t.png = data;
            }
            return t;
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Material() { }
        /// <summary>
        /// Only the name, color and textures are copied here, while Unity's copy constructor copies
        /// the shader and every property.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get => textures.GetValueOrDefault("_MainTex"); set => textures["_MainTex"] = value; }
        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
    }

    public sealed class AudioClip : Object { }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        [NonSerialized] bool own;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => mats.FirstOrDefault(); set { mats = new[] { value }; own = false; } }
        public Material[] sharedMaterials { get => mats; set { mats = value; own = false; } }
        public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }
        // Like Unity, the first read gives this renderer its own copies of its materials.
        public Material[] materials
        {
            get
            {
                if (!own) { mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); own = true; }
                return mats;
            }
            set { mats = value; own = true; }
        }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// This stub never reports a hit, whereas Unity's Collider.Raycast tests the ray against
        /// the collider's shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class Camera : Behaviour
    {
        static IEnumerable<Camera> Active() =>
            Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Camera>().Where(c => c.enabled);
        public static Camera main => Active().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        public static Camera[] allCameras => Active().ToArray();
        /// <summary>
        /// Screen and world coordinates are treated as the same here: the ray runs straight along
        /// +z from the point at the camera's depth, and WorldToScreenPoint gives back its input,
        /// where Unity projects through the camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying is set here and never cleared, unlike Unity, where it turns false once the
        /// clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class GUIStyle { }

    public class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
