// Stand-in for the Unity engine (UnityEngine), not Unity itself: objects, components, transforms,
// messages by name, coroutines, time, keys, sphere triggers and rays, and PlayerPrefs in a file.
// Engine adds what Unity's player did outside the scripts: the frame step and key presses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        public string name;

        // A destroyed object equals null, as in Unity.
        public override bool Equals(object other) => other is null ? destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => id;
        public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original) => Serializer.Clone(original);

        // Destroyed at the end of the frame, or of the first frame after t seconds of game time.
        public static void Destroy(GameObject obj, float t = 0f) => Engine.destroyQueue.Add((obj, Time.time + t));
        /// <summary>
        /// Immediate here, where Unity's Destroy waits for the end of the frame.
        /// </summary>
        public static void Destroy(Material obj) => obj.destroyed = true;

        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Unity adds each listed type; here only RectTransform is looked at and any other type
            // is ignored.
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            Serializer.Fill(c);
            if (activeInHierarchy && c is MonoBehaviour b) b.Enable(true);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Activated(value);
        }

        // This object's activeInHierarchy has just become `on`: Awake (first time) and OnEnable, or
        // OnDisable, for it and its children that follow it.
        internal void Activated(bool on)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.Enable(on);
            foreach (var t in transform.children.ToArray())
                if (t.gameObject.activeSelf) t.gameObject.Activated(on);
        }

        internal void Send(string message, params object[] args)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.Send(message, args);
        }
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: unlike Unity, setting it sends no OnEnable or OnDisable, and Step still
        /// gives a disabled script Start and Update.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive object; here it runs to its first
        /// yield, and Step then drops it while the owner is inactive.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);

        public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time));

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Send(methodName);
        }

        public static void print(object message) => Console.WriteLine(message);

        internal void Enable(bool on)
        {
            if (on && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send(on ? "OnEnable" : "OnDisable");
        }

        internal void Send(string message, params object[] args) =>
            Engine.Method(GetType(), message)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        Quaternion localRot = Quaternion.identity;
        [NonSerialized] Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set
            {
                if (parentT is null) { localPosition = value; return; }
                Vector3 p = Quaternion.Inverse(parentT.rotation) * (value - parentT.position), s = parentT.lossyScale;
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        internal float size => Math.Max(Math.Abs(lossyScale.x), Math.Max(Math.Abs(lossyScale.y), Math.Abs(lossyScale.z)));

        // Keeps the world position and rotation, as Unity's parent setter does.
        public Transform parent
        {
            get => parentT;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                bool was = gameObject.activeInHierarchy;
                // Unity's parent setter also keeps world scale by changing localScale; here
                // localScale stays, so world scale follows the new parent.
                SetParent(value);
                position = p;
                rotation = r;
                if (was != gameObject.activeInHierarchy) gameObject.Activated(!was);
            }
        }

        internal void SetParent(Transform value)
        {
            parentT?.children.Remove(this);
            parentT = value;
            value?.children.Add(this);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRot = localRot * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D;
        public Rect rect;
    }

    public struct Rect
    {
        public float height;
    }

    public class Camera : Behaviour
    {
        public int pixelHeight;
    }

    public class Canvas : Behaviour { }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite : Object
    {
        public Bounds bounds;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class MeshRenderer : Behaviour
    {
        [NonSerialized] Material own;
        // Each renderer gets its own material on first use.
        public Material material => own ??= new Material();
    }

    public static class Application
    {
        // No scenes are loaded here; the game runs in the one scene the start builds.
        public static void LoadLevel(string name) { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static float time;
    }

    public enum KeyCode { Escape = 27, A = 97, D = 100, S = 115, W = 119 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public static class PlayerPrefs
    {
        static string file = "snake.prefs.json";
        static Dictionary<string, string> data;

        // Stand-in addition: the file that keeps the preferences between launches.
        public static string path { get => file; set { file = value; data = null; } }

        static Dictionary<string, string> Data => data ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static int GetInt(string key) => Data.TryGetValue(key, out var v) ? int.Parse(v) : 0;
        public static string GetString(string key) => Data.TryGetValue(key, out var v) ? v : string.Empty;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        /// <summary>
        /// Unity keeps changes in memory until Save or quitting; here every set rewrites the whole
        /// file.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Data[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(Data));
        }
    }

    public abstract class Collider : Behaviour { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        internal static HashSet<long> touching = new HashSet<long>();

        static List<(SphereCollider c, Vector3 at, float r)> Spheres() =>
            Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled).Select(c => (c, c.transform.position, c.radius * c.transform.size)).ToList();

        // Sends OnTriggerEnter to both objects of each pair of spheres that began to overlap.
        internal static void Simulate()
        {
            // Unity sends trigger messages only when one collider is a trigger and one body has a
            // Rigidbody; here any two enabled spheres that meet do.
            var all = Spheres();
            var now = new HashSet<long>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if (Vector3.Distance(a.at, b.at) >= a.r + b.r) continue;
                    long key = (long)Math.Min(a.c.id, b.c.id) << 32 | (uint)Math.Max(a.c.id, b.c.id);
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add((a.c, b.c));
                }
            touching = now;
            foreach (var (a, b) in entered)
            {
                if (!a.enabled || !b.enabled) continue;
                a.gameObject.Send("OnTriggerEnter", b);
                b.gameObject.Send("OnTriggerEnter", a);
            }
        }

        // Hits spheres on the mask's layers along the ray, but not one that holds the ray's start.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var (c, at, r) in Spheres())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 oc = origin - at;
                float b = Vector3.Dot(oc, d), q = Vector3.Dot(oc, oc) - r * r, disc = b * b - q;
                if (q <= 0f || disc < 0f) continue;
                float t = -b - MathF.Sqrt(disc);
                if (t >= 0f && t <= maxDistance) hits.Add(new RaycastHit { collider = c, point = origin + d * t });
            }
            return hits.ToArray();
        }
    }

    // Unity's serializer as Instantiate uses it: the fields Unity saves are copied into the clone,
    // and references to objects inside the cloned hierarchy point at their clones.
    static class Serializer
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Namespace == "UnityEngine"))
                        yield return f;
        }

        static bool IsData(Type t) => t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && (typeof(IList).IsAssignableFrom(t) || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false));

        // A new component's lists and serializable fields are never null in Unity.
        internal static void Fill(object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (f.GetValue(target) == null && IsData(f.FieldType)) f.SetValue(target, Activator.CreateInstance(f.FieldType));
        }

        static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(to.GetType())) f.SetValue(to, Value(f.GetValue(from), map));
        }

        static object Value(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v == null || !IsData(v.GetType())) return v;
            object copy = Activator.CreateInstance(v.GetType());
            if (v is IList list) foreach (object e in list) ((IList)copy).Add(Value(e, map));
            else Copy(v, copy, map);
            return copy;
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (var (from, to) in map)
                if (from is Component) Copy(from, to, map);
            clone.SetActive(original.activeSelf);
            return clone;
        }

        // The clone's root stays inactive until its fields are set, so Awake sees them.
        static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = g.tag, layer = g.layer };
            c.SetActive(parent is not null && g.activeSelf);
            c.transform.SetParent(parent);
            map[g] = c;
            map[g.transform] = c.transform;
            foreach (var comp in g.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                c.Attach(copy);
                map[comp] = copy;
            }
            foreach (var t in g.transform.children) CloneTree(t.gameObject, c.transform, map);
            return c;
        }
    }

    // What Unity's player loop does around the scripts, plus the start's own needs: Step runs one
    // frame, Press and Release hold and let go of a key, Reset empties the world.
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(GameObject g, float t)> destroyQueue = new List<(GameObject, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float wake;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Runs the coroutine to its first yield; WaitForSeconds waits game time, anything else a frame.
        internal static void Run(MonoBehaviour owner, IEnumerator body) => Advance(new Routine { owner = owner, body = body });

        static void Advance(Routine r)
        {
            routines.Remove(r);
            if (!r.body.MoveNext()) return;
            r.frame = Time.frameCount;
            r.wake = Time.time + (r.body.Current is WaitForSeconds w ? w.seconds : 0f);
            routines.Add(r);
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Physics.Simulate();
            var live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in live)
            {
                if (b.started || !Live(b)) continue;
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in live)
                if (b.started && Live(b)) b.Send("Update");
            foreach (var r in routines.ToList())
            {
                if (!Live(r.owner)) routines.Remove(r);
                else if (Time.frameCount > r.frame && Time.time >= r.wake) Advance(r);
            }
            Input.down.Clear();
            Input.up.Clear();
            foreach (var d in destroyQueue.Where(d => d.t <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                Kill(d.g);
            }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) g.Activated(false);
            Erase(g);
            g.transform.SetParent(null);
        }

        static void Erase(GameObject g)
        {
            foreach (var t in g.transform.children.ToList()) Erase(t.gameObject);
            foreach (var c in g.components)
            {
                if (c is MonoBehaviour b && b.awoken) b.Send("OnDestroy");
                c.destroyed = true;
            }
            g.destroyed = true;
            objects.Remove(g);
        }

        public static void Press(KeyCode key)
        {
            Input.held.Add(key);
            Input.down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            Input.held.Remove(key);
            Input.up.Add(key);
        }

        public static void Reset()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            objects.Clear();
            destroyQueue.Clear();
            routines.Clear();
            Physics.touching.Clear();
            Input.held.Clear();
            Time.time = 0f;
            Time.timeScale = 1f;
            Advertisements.Advertisement.isInitialized = false;
        }
    }
}
