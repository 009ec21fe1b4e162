// Stand-in for the game's UnityEngine (CoreModule, ImageConversion, AssetBundle): plain objects in
// memory, no renderer. Only the members the plug-in and its host call.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => id;

        /// <summary>As in Unity, a destroyed object compares equal to null and tests false.</summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Copies the object and its components (not its children) under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var clone = (GameObject)original.MemberwiseClone();
            clone.id = ++lastId;
            clone.name = original.name + "(Clone)";
            clone.components = original.components.Select(c => (Component)c.MemberwiseClone()).ToList();
            foreach (var component in clone.components)
            {
                component.id = ++lastId;
                component.gameObject = clone;
            }
            clone.transform.parent = parent;
            GameObject.all.Add(clone);
            return clone;
        }

        /// <summary>
        /// This marks the object destroyed at once, unlike Unity, which destroys it after the
        /// current frame's update. The GameObject's children are not destroyed here, unlike Unity,
        /// which destroys them with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject)
                gameObject.components.ForEach(c => c.destroyed = true);
        }

        /// <summary>The stand-in unloads no scene, so nothing needs keeping.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// sortMode is ignored and results come in the order their GameObjects were created, unlike
        /// Unity, which sorts by instance ID when InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            GameObject.all.Where(g => g).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public enum FindObjectsSortMode { None, InstanceID }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Runs the component's Awake, as Unity does; a UI component gets a RectTransform.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(UI.Graphic).IsAssignableFrom(typeof(T)) && !(transform is RectTransform))
                components[0] = new RectTransform { gameObject = this, parent = transform.parent };
            var component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                ?.Invoke(component, null);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>As in Unity, a component goes by its GameObject's name.</summary>
        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }
        public Vector3 localScale { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localPosition { get; set; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
    }

    public class MonoBehaviour : Component
    {
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> running = new List<(MonoBehaviour, IEnumerator)>();

        /// <summary>Runs the routine up to its first yield now, then a step each frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                running.Add((this, routine));
        }

        /// <summary>Stand-in only: the host calls it once a frame.</summary>
        public static void RunFrame()
        {
            foreach (var coroutine in running.ToArray())
            {
                // Whatever a routine yields waits exactly one RunFrame here, unlike Unity, which
                // waits as the yielded instruction asks.
                if (!coroutine.owner || !coroutine.routine.MoveNext())
                    running.Remove(coroutine);
            }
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

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
    }

    public struct Quaternion
    {
        public float x, y, z, w;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; }
        public float y { get; }
        public float width { get; }
        public float height { get; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    /// <summary>Holds no pixels: a texture carries the PNG it was loaded from.</summary>
    public class Texture : Object
    {
        internal byte[] png;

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

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>Takes the size from the PNG's IHDR header and keeps the bytes.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || System.Text.Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
                return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            png = data;
            return true;
        }

        /// <summary>
        /// This gives back the bytes LoadImage kept, or null for a texture never loaded, unlike
        /// Unity, which encodes the texture's current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => png;

        /// <summary>
        /// The rectangle and offsets are ignored and the whole PNG of the active render texture is
        /// taken, unlike Unity, which copies that rectangle's pixels into this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) => png = RenderTexture.active.png;

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture { width = width, height = height };

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// The source's bytes are copied without scaling to dest's size, so the result keeps the
        /// source's dimensions; Unity draws the source scaled into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) => dest.png = source.png;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, textureRect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class SpriteRenderer : Component
    {
        public virtual Sprite sprite { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Texture GetTexture(string name) => textures.TryGetValue(name, out var texture) ? texture : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var color) ? color : default;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>Stand-in only: the folder that holds the game's assets, as &lt;path&gt;.txt files.</summary>
        public static string AssetFolder { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(AssetFolder ?? "", path + ".txt");
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !File.Exists(file))
                return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    /// <summary>Reads none of the bundle's bytes: each asset asked for is made new under its name.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle() : null;

        public T LoadAsset<T>(string name) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = name;
            return asset;
        }
    }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum VerticalWrapMode { Truncate, Overflow }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Makes the scene active at once and raises sceneLoaded; no object is unloaded.</summary>
        public static void LoadScene(string sceneName)
        {
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsDestroyed() => !this;
    }
}
