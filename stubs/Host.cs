// Stand-in for the engine's player loop: EngineHost loads a scene from a builder, sends the messages,
// steps frames (Start, fixed steps with physics, Update, coroutines, LateUpdate, layout, end of frame),
// runs the destroy queue and takes the keys and pointer presses that a host hands in. Cloner copies a
// hierarchy for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static Action<int> builder;
        static int pendingScene = -1;
        static bool loading;
        static float fixedAcc;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Builds scene index through the builder and wakes what it made.</summary>
        public static void Load(Action<int> sceneBuilder, int index = 0)
        {
            builder = sceneBuilder;
            QuitRequested = false;
            Input.held.Clear();
            LoadNow(index);
        }

        static void LoadNow(int index)
        {
            foreach (GameObject go in objects.ToArray())
            {
                // Every root object is destroyed with no exception, so an object passed to
                // DontDestroyOnLoad is lost too, unlike Unity, where it survives the load.
                if (go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            PhysicsWorld.Clear();
            loading = true;
            try { builder(index); }
            finally { loading = false; }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.Live) Wake(go);
            }
        }

        /// <summary>Makes an object held outside the running scene, to be copied by Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        /// <summary>Runs one frame of FrameTime seconds.</summary>
        public static void Step()
        {
            Time.frameCount++;
            // Here deltaTime is always FrameTime times timeScale, so each frame lasts exactly 1/60
            // second scaled, whereas in Unity it is the measured length of the previous frame. At
            // timeScale 0.5, each Step adds about 0.00833 to Time.time.
            float dt = FrameTime * Time.timeScale;
            // Advances by exactly FrameTime per Step whatever the wall clock does, unlike Unity's
            // measured real time. Realtime timers and Later therefore depend only on how many
            // frames are stepped.
            Time.unscaledTime += FrameTime;
            foreach (KeyCode k in pressed) Input.down.Add(k);
            pressed.Clear();

            RunStarts();
            fixedAcc += dt;
            while (fixedAcc >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                PhysicsWorld.Simulate(Time.fixedDeltaTime);
            }
            Time.time += dt;
            Time.deltaTime = dt;
            // Unity averages recent frame times for smoothDeltaTime; here it simply equals this
            // frame's deltaTime.
            Time.smoothDeltaTime = dt;

            foreach (var l in later.Where(l => l.Key <= Time.unscaledTime).ToArray())
            {
                later.Remove(l);
                Guard(l.Value);
            }
            Send("Update");
            RunCoroutines(false);
            Send("LateUpdate");
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b is HorizontalLayoutGroup h && Ready(b)) h.Layout();
            }
            RunCoroutines(true);
            EndOfFrame();
        }

        /// <summary>Runs frames for the given seconds of game time (real seconds while time is frozen).</summary>
        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void PressKey(KeyCode k) { pressed.Add(k); }
        public static void HoldKey(KeyCode k) { Input.held.Add(k); }
        public static void ReleaseKey(KeyCode k) { Input.held.Remove(k); }

        /// <summary>The live object with that name, the latest made first.</summary>
        public static GameObject Find(string name)
        {
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                if (objects[i].name == name && objects[i].Live) return objects[i];
            }
            return null;
        }

        public static IEnumerable<GameObject> LiveObjects { get { return objects.Where(o => o.Live).ToArray(); } }

        /// <summary>
        /// Taps the active control: pointer down, its onClick when interactable (an exception is logged),
        /// pointer up after the next frame's Update, so one Update sees the press.
        /// </summary>
        public static bool Click(string name)
        {
            Selectable s = Find(name)?.GetComponent<Selectable>();
            if (s == null) return false;
            s.OnPointerDown(new PointerEventData());
            Guard(() => s.OnPointerClick(new PointerEventData()));
            Later(FrameTime * 1.5f, () => s.OnPointerUp(new PointerEventData()));
            return true;
        }

        public static bool Hold(string name, bool down)
        {
            GameObject go = down ? Find(name) : objects.LastOrDefault(o => o.name == name && !o.destroyed);
            Selectable s = go?.GetComponent<Selectable>();
            if (s == null) return false;
            if (down) s.OnPointerDown(new PointerEventData()); else s.OnPointerUp(new PointerEventData());
            return true;
        }

        /// <summary>Runs an action on a later frame, after the given real seconds.</summary>
        public static void Later(float seconds, Action action)
        {
            later.Add(new KeyValuePair<float, Action>(Time.unscaledTime + Math.Max(seconds, FrameTime / 2), action));
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (!loading && c.go.Live) Wake(b);
            }
        }

        internal static bool Ready(MonoBehaviour b) { return !b.destroyed && b.enabled && b.started && b.go.Live; }

        static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && go.Live) Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.enableSent && b.go.Live && !b.destroyed)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.enableSent)
                {
                    b.enableSent = false;
                    StopCoroutines(b);
                    Send(b, "OnDisable");
                }
            }
        }

        static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
            }
            return list;
        }

        /// <summary>Applies a change to the hierarchy and sends OnEnable/OnDisable where liveness changed.</summary>
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            var before = Subtree(go).Select(g => new KeyValuePair<GameObject, bool>(g, g.Live)).ToList();
            change();
            if (loading) return;
            foreach (var p in before)
            {
                if (p.Value && !p.Key.Live) Sleep(p.Key);
            }
            foreach (var p in before)
            {
                if (!p.Value && p.Key.Live) Wake(p.Key);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || !(b is MonoBehaviour m) || b.go == null || !b.go.Live || !m.awoken) return;
            if (m.enabled && !m.enableSent)
            {
                m.enableSent = true;
                Send(m, "OnEnable");
            }
            else if (!m.enabled && m.enableSent)
            {
                m.enableSent = false;
                Send(m, "OnDisable");
            }
        }

        static void RunStarts()
        {
            while (true)
            {
                var pending = behaviours.Where(b => !b.started && b.awoken && b.enabled && !b.destroyed && b.go.Live).ToArray();
                if (pending.Length == 0) return;
                foreach (MonoBehaviour b in pending)
                {
                    if (b.started || b.destroyed || !b.enabled || !b.go.Live) continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Ready(b)) Send(b, message);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message);
                if (found != null) break;
            }
            messages[(type, message)] = found;
            return found;
        }

        /// <summary>Sends a message by name; an exception is logged and the frame goes on.</summary>
        internal static void Send(Component c, string message, object arg = null)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try
            {
                int n = m.GetParameters().Length;
                m.Invoke(c, n == 0 ? null : n == 1 ? new[] { arg } : (object[])arg);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, frame = Time.frameCount };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) c.done = true;
            }
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext())
                {
                    c.waiting = c.routine.Current;
                    if (c.waiting is WaitForSeconds w) c.until = Time.time + w.seconds;
                }
                else
                {
                    c.done = true;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                // Yielding a plain IEnumerator here only resumes the routine on the next frame
                // without running that enumerator, unlike Unity, which runs it as a nested
                // coroutine first. Yielding the Coroutine that StartCoroutine returns does wait
                // until it is done.
                bool ready;
                if (endOfFrame) ready = c.waiting is WaitForEndOfFrame;
                else if (c.frame == Time.frameCount || c.waiting is WaitForEndOfFrame) ready = false;
                else if (c.waiting is WaitForSeconds) ready = Time.time >= c.until - 1e-5f;
                else if (c.waiting is Coroutine n) ready = n.done;
                else ready = true;
                if (!ready) continue;
                c.frame = Time.frameCount;
                Advance(c);
            }
        }

        static void EndOfFrame()
        {
            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToArray())
            {
                destroyQueue.Remove(d);
                if (d.Key) DestroyNow(d.Key);
            }
            coroutines.RemoveAll(c => c.done);
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
            Input.down.Clear();
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadNow(index);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void RequestScene(int index) { pendingScene = index; }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                go.transform.parentT = null;
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all) Sleep(g);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && b.enableSent)
                {
                    b.enableSent = false;
                    Send(b, "OnDisable");
                }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b);
                if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void Wake(List<GameObject> made)
        {
            if (loading) return;
            foreach (GameObject g in made)
            {
                if (g.Live) Wake(g);
            }
        }

        internal static void AddBehaviour(MonoBehaviour b) { behaviours.Add(b); }
    }

    /// <summary>Copies a hierarchy; references to objects inside it point at their copies.</summary>
    static class Cloner
    {
        static readonly string[] skipped = { "destroyed", "awoken", "started", "enableSent", "go" };

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject srcRoot = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            MakeObjects(srcRoot, map, made, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            GameObject root = made[0];
            root.name = srcRoot.name + "(Clone)";
            Transform rt = root.transform;
            rt.parentT = null;
            if (position.HasValue) rt.localPosition = position.Value;
            if (rotation.HasValue) rt.localRotation = rotation.Value;
            if (parent != null)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            EngineHost.Wake(made);
            return (T)map[original];
        }

        static void MakeObjects(GameObject src, Dictionary<object, object> map, List<GameObject> made, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            copy.active = src.active;
            copy.components.Clear();
            map[src] = copy;
            made.Add(copy);
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                // The copy is made without running its constructor or field initializers, unlike
                // Unity, so every field value comes only from CopyFields.
                Component n = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType());
                n.go = copy;
                copy.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.children) MakeObjects(child.gameObject, map, made, pairs);
            foreach (Component n in copy.components)
            {
                if (n is MonoBehaviour b) EngineHost.AddBehaviour(b);
            }
        }

        /// <summary>
        /// Copies every instance field from original to copy, public or private, including fields
        /// marked NonSerialized, and leaves out only the engine flags listed in skipped. Unity's
        /// Instantiate carries over only serialized fields, so here runtime state such as counters
        /// or cached values is duplicated into the clone.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (src is Object && t.Assembly == typeof(Object).Assembly && Array.IndexOf(skipped, f.Name) >= 0) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map));
                }
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object) return v;
            Type type = v.GetType();
            if (type.IsValueType) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                return n;
            }
            if (v is Delegate d)
            {
                // A delegate whose target lies in the copied hierarchy is rebound to that target's
                // copy. Unity does not carry plain delegate fields over to a clone at all.
                if (d.Target != null && map.TryGetValue(d.Target, out object target)) return Delegate.CreateDelegate(type, target, d.Method);
                return d;
            }
            if (v is IList list && type.IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(type);
                foreach (object o in list) n.Add(Copy(o, map));
                return n;
            }
            if ((type.Attributes & TypeAttributes.Serializable) != 0)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            // Any other reference, such as a Dictionary or an instance of a class not marked
            // Serializable, is shared between original and clone here. Unity would not serialize
            // such a field, so its clone would get its own default value.
            return v;
        }
    }
}
