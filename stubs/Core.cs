// Stand-in for the engine's object model (UnityEngine Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, coroutines, Time, Input, Debug and the inspector attributes). The frame loop
// that sends the messages is EngineHost, in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o is null && destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Done at the end of the frame, or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) EngineHost.QueueDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Clone(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, null, null, parent);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where the object is kept through later scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            EngineHost.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return Live; } }

        internal bool ActiveChain { get { return active && (transform.parent == null || transform.parent.gameObject.ActiveChain); } }
        internal bool IsPrefab { get { return transform.root.gameObject.prefab; } }

        /// <summary>In the running scene, active with all its parents, and not destroyed.</summary>
        internal bool Live { get { return !destroyed && ActiveChain && !IsPrefab; } }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            EngineHost.ChangeHierarchy(this, () => active = value);
        }

        /// <summary>
        /// Only compares the strings here, whereas Unity reports an error when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t)
            {
                Transform old = transform;
                t.CopyPlace(old);
                components[0] = t;
                old.destroyed = true;
                return t;
            }
            components.Add(c);
            EngineHost.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Self first, then depth first; inactive objects only when asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (go.destroyed || (!includeInactive && !go.ActiveChain)) return;
            foreach (Component c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public virtual Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool enableSent;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && go != null && go.Live; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public override Transform transform { get { return this; } }

        internal void CopyPlace(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentT = old.parentT;
            children = old.children;
            foreach (Transform c in children) c.parentT = this;
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>Keeps the world position, rotation and scale unless told not to.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            EngineHost.ChangeHierarchy(gameObject, () =>
            {
                if (parentT != null) parentT.children.Remove(this);
                parentT = p;
                if (p != null) p.children.Add(this);
                if (worldPositionStays)
                {
                    position = pos;
                    rotation = rot;
                    Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                    localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                }
            });
        }

        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
        public void Rotate(Vector3 euler) { Rotate(euler.x, euler.y, euler.z); }

        /// <summary>
        /// Moves along world axes in this stub, unlike Unity, whose Translate(Vector3) by default
        /// moves along the object's own axes. For example, after a 90 degree turn about y,
        /// Translate(Vector3.forward) here adds (0,0,1) to position, while Unity would move the
        /// object along its turned forward, about (1,0,0).
        /// </summary>
        public void Translate(Vector3 v) { position += v; }

        /// <summary>
        /// Matches only a direct child's exact name, while Unity's Find also takes a
        /// slash-separated path to a deeper child. A name containing a slash finds nothing here.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform c in children) if (c.name == n) return c;
            return null;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waiting;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Unlike Unity, where this follows the real clock, here it equals unscaledTime, so it
        /// advances only by FrameTime each time the host steps a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode k) { return held.Contains(k) || down.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static Logger unityLogger = new Logger();

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is dropped here; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.Logged(text, type);
            if (unityLogger.logEnabled) Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
}
