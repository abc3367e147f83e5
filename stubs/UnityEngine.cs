// Stand-in for Unity's core engine (UnityEngine): objects, components and their life cycle, the
// frame loop with time and coroutines, and the engine's small services (Debug, Application,
// Cursor, Resources, Camera, Gizmos). It renders nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            // Outside a frame the object goes at once, unlike Unity, which always puts off
            // destruction until after the current Update loop; inside a frame it goes after
            // LateUpdate.
            if (EngineLoop.inFrame) EngineLoop.toDestroy.Add(obj);
            else DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>A copy of a GameObject (a prefab is an inactive one) is active and awake;
        /// a component gives the matching component of the copied object.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // The copy's root is always made active here, unlike Unity, where a copy keeps the
            // original's activeSelf, so an inactive object gives an inactive copy.
            if (original is GameObject go) return go.Clone(out _) as T;
            if (original is Component c) { c.gameObject.Clone(out var map); return map[c] as T; }
            return (T)original.MemberwiseClone();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.kept = true;
        }

        public static T FindAnyObjectByType<T>() where T : Object
            => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
            => EngineLoop.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>()).ToArray();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public static bool operator ==(Object x, Object y)
            => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
    }

    public enum FindObjectsSortMode { None }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public Transform transform => go.transform;
        public GameObject gameObject => go;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.TryGetComponent(out T c)) return c;
            return default;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
            => go.Tree(includeInactive).SelectMany(o => o.components.OfType<T>()).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public bool CompareTag(string tag) => go.tag == tag;

        /// <summary>Calls a message method (Awake, Update, OnTriggerEnter...) found by name at any
        /// access level; an exception is logged, as the engine does, and the frame goes on.</summary>
        internal void Send(string message, object arg = null)
        {
            var m = EngineLoop.FindMessage(GetType(), message);
            if (m == null) return;
            try
            {
                var result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && this is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal virtual void Wake()
        {
            awoken = true;
            Send("Awake");
        }

        internal virtual void Sleep() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool live;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && !destroyed && go.activeInHierarchy) { if (value) TurnOn(); else Sleep(); }
            }
        }

        internal override void Wake()
        {
            base.Wake();
            if (_enabled && !destroyed && !go.destroyed) TurnOn();
        }

        internal void TurnOn()
        {
            live = true;
            Send("OnEnable");
        }

        internal override void Sleep()
        {
            if (!live) return;
            live = false;
            Send("OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.coroutines.Where(c => c.owner == (object)this)) c.done = true;
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this, name = name, awoken = true };
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public bool activeInHierarchy
            => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>This object and its descendants, depth first; inactive ones (and what is
        /// under them) only when asked.</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var o in child.gameObject.Tree(includeInactive)) yield return o;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            ChangeHierarchy(() => activeSelf = value);
        }

        /// <summary>Runs a change, then wakes or puts to sleep each object of the subtree whose
        /// activeInHierarchy it changed.</summary>
        internal void ChangeHierarchy(Action change)
        {
            var tree = Tree(true).Select(o => (o, o.activeInHierarchy)).ToList();
            change();
            foreach (var (o, was) in tree)
            {
                if (o.destroyed || was == o.activeInHierarchy) continue;
                foreach (var c in o.components.ToList())
                {
                    if (c.destroyed) continue;
                    if (was) c.Sleep();
                    else if (!c.awoken) c.Wake();
                    else if (c is Behaviour b && b.enabled) b.TurnOn();
                }
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        internal Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => Tree(false).SelectMany(o => o.components.OfType<T>()).ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            c.name = name;
            components.Add(c);
            if (activeInHierarchy) c.Wake();
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            c.Sleep();
            if (c.awoken) c.Send("OnDestroy");
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyTree()
        {
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (var c in components.ToList()) c.Sleep();
            foreach (var c in components.ToList())
            {
                if (c.awoken) c.Send("OnDestroy");
                c.destroyed = true;
            }
            destroyed = true;
            transform.parent?.children.Remove(transform);
            EngineLoop.objects.Remove(this);
        }

        /// <summary>Copies this object, its children and their components; fields that point into
        /// the original point at the copies. The copy's root is made active.</summary>
        internal GameObject Clone(out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var copy = CopyTree(null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.ChangeHierarchy(() => copy.activeSelf = true);
            return copy;
        }

        GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name + (parent == null ? "(Clone)" : "")) { tag = tag, layer = layer };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                cc.name = copy.name;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children) child.gameObject.CopyTree(copy.transform, map);
            copy.activeSelf = parent != null && activeSelf;
            return copy;
        }

        /// <summary>
        /// Every instance field is copied, private and unserialized ones included, unlike Unity's
        /// Instantiate, which copies only serialized fields and leaves the rest at their defaults.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out var copy): return copy;
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case Events.UnityEventBase e: return e.Copy(map);
                default: return value;
            }
        }

        /// <summary>
        /// Only the name is matched, unlike Unity, where a name containing '/' is read as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
            => EngineLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// Any tag gives an array, empty when nothing matches, unlike Unity, which throws when the
        /// tag is not defined in its tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineLoop.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            internal set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Transform root => parent == null ? this : parent.root;
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value
                : Vector3.Unscale(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t?.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        /// <summary>Keeps the world pose.</summary>
        public void SetParent(Transform p)
        {
            var (pos, rot, scale) = (position, rotation, lossyScale);
            gameObject.ChangeHierarchy(() => parent = p);
            position = pos;
            rotation = rot;
            localScale = p == null ? scale : Vector3.Unscale(scale, p.lossyScale);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;

        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None)
            .FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>Viewport (0..1, 0..1): the centre looks along forward.</summary>
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((pos.x * 2f - 1f) * h * aspect, (pos.y * 2f - 1f) * h, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial;
        Material _material;

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get => _material ??= (sharedMaterial == null ? new Material((Material)null) : new Material(sharedMaterial));
            set => _material = sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object { }
    public sealed class Sprite : Object { }
    public sealed class Texture2D : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    /// <summary>Plays nothing: keeps what it was asked to play, for the host to read.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public readonly List<AudioClip> played = new List<AudioClip>();
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            played.Add(clip);
            // isPlaying stays true until Stop is called, unlike Unity, where it turns false once
            // the clip has finished.
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public sealed class AudioClip : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Any name is accepted and an unset one reads false, unlike Unity, which logs a warning
        /// for a parameter the controller does not define.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public sealed class CanvasGroup : Behaviour { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        object wait;
        float since;
        int frame;

        bool Ready()
        {
            if (Time.frameCount <= frame) return false;
            switch (wait)
            {
                case WaitForSeconds w: return Time.time - since >= w.seconds - 1e-4f;
                case WaitForSecondsRealtime w: return Time.unscaledTime - since >= w.time - 1e-4f;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Advance()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e) { done = true; Debug.LogError(e); return; }
            wait = routine.Current is IEnumerator nested ? owner.StartCoroutine(nested) : routine.Current;
            since = wait is WaitForSecondsRealtime ? Time.unscaledTime : Time.time;
            frame = Time.frameCount;
        }

        internal void Step()
        {
            if (done) return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) done = true;
            else if (Ready()) Advance();
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float time;
        public WaitForSecondsRealtime(float time) => this.time = time;
    }

    /// <summary>Host side: the engine's main loop, run by the tests and the example.</summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool inFrame;
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return messages[(type, name)] = m;
        }

        static void Call(string message)
        {
            foreach (var o in objects.ToList())
                foreach (var c in o.components.ToList())
                    if (c is Behaviour b && b.live && b.started && !b.destroyed) b.Send(message);
        }

        /// <summary>One frame: Starts, fixed steps with physics, Update, coroutines, tweens,
        /// LateUpdate, then destroys and a pending scene load.</summary>
        public static void Frame(float seconds)
        {
            inFrame = true;
            Time.frameCount++;
            float dt = seconds * Time.timeScale;
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (var o in objects.ToList())
                foreach (var c in o.components.ToList())
                    if (c is Behaviour b && b.live && !b.started && !b.destroyed) { b.started = true; b.Send("Start"); }
            fixedTime += dt;
            // Time.time keeps the frame's value during fixed steps, unlike Unity, where it reads
            // the fixed time inside FixedUpdate; nor is the number of steps capped, as Unity does
            // through maximumDeltaTime, so a long frame runs every fixed step it owes.
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }
            Call("Update");
            foreach (var c in coroutines.ToList()) c.Step();
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Step(dt, seconds);
            Call("LateUpdate");
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var o in list) Object.DestroyNow(o);
            }
            inFrame = false;
            SceneManager.FinishLoad();
        }

        /// <summary>Runs frames of 1/60 s until that much time has passed.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += 1f / 60f) Frame(1f / 60f);
        }

        /// <summary>Destroys every object and clears scenes, tweens, input, time and clocks.</summary>
        public static void Reset()
        {
            inFrame = false;
            foreach (var o in objects.Where(o => o.transform.parent == null).ToList()) Object.DestroyNow(o);
            objects.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            SceneManager.Clear();
            DG.Tweening.DOTween.Clear();
            InputSystem.InputSystem.Clear();
            Physics.Clear();
            Application.Clear();
            Resources.loaded.Clear();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            fixedTime = 0f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only the quitting event is raised and the program goes on running, unlike a Unity
        /// player, which then closes.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
        internal static void Clear() => quitting = null;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>Draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Resources
    {
        /// <summary>Each asset is loaded once, until the engine is reset.</summary>
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>An AudioMixer from Resources/&lt;path&gt;.mixer beside the program (one
        /// exposed parameter a line, Name=decibels); null when absent.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mixer");
            // Only an AudioMixer read from a text file can load, and any other type gives null,
            // unlike Unity, which loads any asset type kept under a Resources folder.
            if (!typeof(T).IsAssignableFrom(typeof(AudioMixer)) || !File.Exists(file)) return null;
            if (loaded.TryGetValue(path, out var asset)) return asset as T;
            var mixer = new AudioMixer { name = path };
            loaded[path] = mixer;
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split('=');
                if (parts.Length == 2) mixer.Expose(parts[0].Trim(), float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            return mixer as T;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        internal readonly RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
    }
}
