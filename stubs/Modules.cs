// Stand-in for Unity's modules: scenes (UnityEngine.SceneManagement), UnityEvent
// (UnityEngine.Events), the event system (UnityEngine.EventSystems), uGUI (UnityEngine.UI), the
// audio mixer (UnityEngine.Audio) and the navigation agent (UnityEngine.AI).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string pending;
        static bool initialized;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host side: the code that builds a scene's objects, standing in for the scene file.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => active;

        /// <summary>Acts at the end of the frame, or at once outside one.</summary>
        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
            if (!EngineLoop.inFrame) FinishLoad();
        }

        internal static void FinishLoad()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            if (!initialized)
            {
                initialized = true;
                foreach (var m in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                    .SelectMany(a => a.GetTypes())
                    .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                        m.Invoke(null, null);
            }
            foreach (var o in EngineLoop.objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Object.DestroyNow(o);
            active = new Scene { name = name };
            if (builders.TryGetValue(name, out var build)) build();
            else Debug.LogError($"Scene '{name}' couldn't be loaded: it is not registered");
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            builders.Clear();
            active = default;
            pending = null;
            initialized = false;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        /// <summary>A copy for Instantiate: a listener on an object of the copied hierarchy calls
        /// its copy; the others stay.</summary>
        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.CopyListeners(map);
            return copy;
        }

        internal abstract void CopyListeners(Dictionary<Object, Object> map);

        internal static T Rebind<T>(T call, Dictionary<Object, Object> map) where T : Delegate
            => call.Target is Object o && map.TryGetValue(o, out var to) ? (T)Delegate.CreateDelegate(typeof(T), to, call.Method) : call;
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (var c in calls.ToList()) c(); }
        internal override void CopyListeners(Dictionary<Object, Object> map) => calls = calls.Select(c => Rebind(c, map)).ToList();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in calls.ToList()) c(arg0); }
        internal override void CopyListeners(Dictionary<Object, Object> map) => calls = calls.Select(c => Rebind(c, map)).ToList();
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem _current;
        public static EventSystem current => _current;
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() => _current = this;
        /// <summary>
        /// Disabling the current system leaves current null here even if another EventSystem is
        /// enabled. Unity's current falls back to another enabled one.
        /// </summary>
        void OnDisable() { if (_current == this) _current = null; }

        /// <summary>Sends OnDeselect to the old selection's handlers and OnSelect to the new one's.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            var data = new BaseEventData(this);
            // Handlers are called here even on disabled components or inactive objects. Unity's
            // event execution skips behaviours that are not active and enabled.
            if (old) foreach (var h in old.components.OfType<IDeselectHandler>().ToList()) h.OnDeselect(data);
            if (selected) foreach (var h in selected.components.OfType<ISelectHandler>().ToList()) h.OnSelect(data);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        Color _color = Color.white;
        public virtual Color color { get => _color; set => _color = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        float _value;
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>Clamped to 0..1; raises onValueChanged only when it changes.</summary>
        public virtual float value
        {
            get => _value;
            set
            {
                value = Mathf.Clamp01(value);
                if (value == _value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// This Button has no pointer or submit handling, so only an explicit onClick.Invoke raises
        /// the event. Unity's Button invokes onClick when it is clicked or submitted.
        /// </summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}

namespace UnityEngine.Audio
{
    /// <summary>Exposed parameters in decibels; answers false for a name it does not expose.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        internal void Expose(string name, float value) => exposed[name] = value;

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves its object in a straight line toward the destination each frame.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public Vector3 destination { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            // Always succeeds and has a path at once; Update then moves at full speed without
            // acceleration and without turning the object. Unity computes the path on the navmesh,
            // can return false, and by default accelerates and rotates the agent.
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() => hasPath = false;

        void Update()
        {
            if (!hasPath || isStopped) return;
            var to = destination - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = to.magnitude <= step ? destination : transform.position + to.normalized * step;
        }
    }
}
