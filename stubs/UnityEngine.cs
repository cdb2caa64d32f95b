// Stand-in for the Unity engine (UnityEngine): a plain engine core that lets the game's scripts run
// without Unity. It keeps the scene's objects, runs their messages, coroutines and Invokes as Unity
// does, and leaves drawing, audio and input to the host, which steps the frames (Engine.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object CloneFields() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Engine.CloneTree(source);
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent);
            return original is GameObject ? (T)(Object)clone : (T)(Object)clone.components[source.components.IndexOf(original as Component)];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original, null, true);
            (clone as GameObject ?? (clone as Component).gameObject).transform.position = position;
            return clone;
        }

        /// <summary>Carried out at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null)) Engine.pendingDestroy.Add(obj);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        /// <summary>Naming typeof(RectTransform) gives the object a RectTransform, as in Unity.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Transform t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.objects.Add(this);
            foreach (Type type in types.Where(type => !typeof(Transform).IsAssignableFrom(type))) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// This stub also returns components on inactive objects. Unity's GetComponentInChildren
        /// and GetComponentsInChildren without includeInactive skip inactive GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                Engine.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, null, routine);
        public void StartCoroutine(string methodName) => Engine.Run(this, methodName, (IEnumerator)Engine.Send(this, methodName));
        public void StopCoroutine(string methodName) => Engine.Stop(this, methodName);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field in this stub: moving a parent does not move its children. In Unity,
        /// position is the world position derived from the parent chain. Instantiate also ignores
        /// worldPositionStays here.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            Engine.Refresh(gameObject);
        }

        public void SetAsFirstSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The engine's side that the host drives: the scenes it can build, the clock and the frame step.
    /// </summary>
    public static class Engine
    {
        /// <summary>Builders of the scenes by build index; loading runs one with Awake held back.</summary>
        public static List<Action> scenes = new List<Action>();
        public static double time;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static List<Routine> routines = new List<Routine>();
        static bool loading;

        class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public double at;
            public bool done;
        }

        /// <summary>
        /// The scene is replaced at once, inside the call. Unity's SceneManager.LoadScene completes
        /// the load in the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject g in objects.ToArray()) Remove(g);
            pendingDestroy.Clear();
            loading = true;
            scenes[buildIndex]();
            loading = false;
            foreach (GameObject g in objects.ToArray()) Apply(g);
        }

        /// <summary>One frame: the clock, Start and Update, due Invokes, coroutines, tweens, then Destroys.</summary>
        public static void Step(float deltaTime)
        {
            time += deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => b.isOn && !b.started))
            {
                b.started = true;
                // A Start that returns IEnumerator is only called here, and its body never runs.
                // Unity runs such a Start as a coroutine.
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.isOn && b.started)) Send(b, "Update");
            foreach (var call in invokes.Where(call => call.at <= time).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed) Send(call.owner, call.method);
            }
            foreach (Routine r in routines.Where(r => r.at <= time).ToList()) Advance(r);
            DG.Tweening.DOTween.Step(time);
            foreach (Object o in pendingDestroy.ToList()) Remove(o);
            pendingDestroy.Clear();
            Input.keys.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static object Send(MonoBehaviour target, string method)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                return m?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Runs Awake on first activation and OnEnable/OnDisable as the object's state changes.</summary>
        internal static void Refresh(GameObject root)
        {
            if (loading || root is null) return;
            foreach (GameObject g in Tree(root).ToList()) Apply(g);
        }

        static void Apply(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                bool active = g.activeInHierarchy && !b.destroyed;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                bool on = active && b.enabled;
                if (on == b.isOn) continue;
                b.isOn = on;
                if (!on) Stop(b, null);
                Send(b, on ? "OnEnable" : "OnDisable");
            }
        }

        static void Remove(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                c.destroyed = true;
                Apply(c.gameObject);
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)o;
            foreach (GameObject child in Tree(g).ToList())
            {
                foreach (Component k in child.components.Skip(1).ToList()) Remove(k);
                child.destroyed = child.transform.destroyed = true;
                objects.Remove(child);
            }
            g.transform.parentTransform?.children.Remove(g.transform);
        }

        internal static GameObject CloneTree(GameObject source)
        {
            var g = new GameObject(source.name) { tag = source.tag, active = source.active };
            g.components.Clear();
            foreach (Component c in source.components)
            {
                var copy = (Component)c.CloneFields();
                copy.gameObject = g;
                if (copy is MonoBehaviour b) b.awoken = b.started = b.isOn = false;
                if (copy is Transform t)
                {
                    t.parentTransform = null;
                    t.children = new List<Transform>();
                }
                g.components.Add(copy);
            }
            foreach (Transform child in source.transform.children)
            {
                Transform copy = CloneTree(child.gameObject).transform;
                copy.parentTransform = g.transform;
                g.transform.children.Add(copy);
            }
            return g;
        }

        internal static void Run(MonoBehaviour owner, string name, IEnumerator body)
        {
            var r = new Routine { owner = owner, name = name, body = body };
            routines.Add(r);
            Advance(r);
        }

        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Routine r in routines.Where(r => r.owner == owner && (name == null || r.name == name)).ToList())
            {
                r.done = true;
                routines.Remove(r);
            }
        }

        static void Advance(Routine r)
        {
            if (r.done) return;
            if (!r.body.MoveNext())
            {
                r.done = true;
                routines.Remove(r);
                return;
            }
            // A plain yield waits for the next frame.
            r.at = r.body.Current is WaitForSeconds w ? time + w.seconds : time + 1e-9;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>Art is not shipped: a sprite or clip is a named blank.</summary>
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        // No audio device: it prints which clip played.
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    /// <summary>Kept in memory and, where the host names a file, loaded from and saved to it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        /// <summary>Host side: the file of this launch, or null for prefs in memory only; starts from its values.</summary>
        public static void Open(string path)
        {
            file = path;
            values.Clear();
            if (path != null && File.Exists(path))
                foreach (string[] pair in File.ReadAllLines(path).Select(line => line.Split('=')))
                    values[pair[0]] = int.Parse(pair[1]);
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // Every SetInt writes the whole file at once. Unity keeps prefs in memory and writes
            // them to disk on Save or when the application quits.
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        internal static HashSet<string> keys = new HashSet<string>();

        /// <summary>Host side: the key is down for the next frame.</summary>
        public static void Press(string key) => keys.Add(key);
        public static bool GetKeyDown(string name) => keys.Contains(name);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes in this stub. In Unity, Screen.width and Screen.height are
        /// read-only and come from the display.
        /// </summary>
        public static int width = 414;
        public static int height = 736;
    }

    public static class ScreenCapture
    {
        /// <summary>No renderer: writes a blank (white) PNG of the screen's size times superSize.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // The file is written at once, during the call. Unity takes the capture at the end of
            // the frame.
            int w = Screen.width * superSize, h = Screen.height * superSize;
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                byte[] row = Enumerable.Repeat((byte)255, w + 1).ToArray();
                row[0] = 0;
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(filename, png.ToArray());
        }

        static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = type.Select(ch => (byte)ch).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)~crc));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys the scene's objects and has the host's builder make that scene again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
        /// <summary>
        /// Does nothing here. Unity's SetNativeSize resizes the RectTransform to the sprite's
        /// native size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Outline : Behaviour { }
}
