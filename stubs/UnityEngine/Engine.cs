// Stand-in for the Unity engine's player loop: the object registry, the messages (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, ...), coroutines, Invoke, end-of-frame destroys and
// scene loads. The start program drives it with Engine.Step/Advance and builds scenes inside Engine.Build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Engine
    {
        /// <summary>Game time of one frame at a time scale of 1.</summary>
        public const float FrameTime = 0.02f;

        private class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
        }

        private static long orderCounter;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int building;
        private static string pendingScene;

        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static int ErrorCount { get; internal set; }

        #region Registry
        internal static long NextOrder() { return ++orderCounter; }
        internal static void Register(GameObject go) { objects.Add(go); }

        /// <summary>Start program: an object kept out of the scene (a prefab): no messages, not found.</summary>
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        /// <summary>The live (in scene, active) objects, in creation order.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.Live) yield return go;
            }
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        /// <summary>Start program: builds objects as a scene does: messages wait until all are made.</summary>
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                foreach (GameObject go in objects.ToArray()) RefreshObject(go);
            }
        }
        #endregion

        #region Messages
        internal static void Refresh(GameObject go)
        {
            if (building > 0) return;
            RefreshTree(go.transform);
        }

        private static void RefreshTree(Transform t)
        {
            RefreshObject(t.gameObjectRef);
            foreach (Transform child in t.children.ToArray()) RefreshTree(child);
        }

        private static void RefreshObject(GameObject g)
        {
            if (g.isDestroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (null == (object)b || b.isDestroyed) continue;
                if (g.Live && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                bool on = g.Live && b.enabledFlag && !b.isDestroyed;
                if (on && !b.enabledState)
                {
                    b.enabledState = true;
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (null != (object)mb)
                    {
                        live.Add(mb);
                        if (!mb.started) pendingStart.Add(mb);
                        Send(b, "OnEnable");
                    }
                }
                else if (!on && b.enabledState)
                {
                    Disable(b);
                }
            }
            if (!g.Live)
            {
                foreach (Coroutine co in coroutines)
                {
                    if (ReferenceEquals(co.owner.gameObjectRef, g)) co.done = true;
                }
            }
        }

        private static void Disable(Behaviour b)
        {
            b.enabledState = false;
            MonoBehaviour mb = b as MonoBehaviour;
            if (null == (object)mb) return;
            live.Remove(mb);
            Send(b, "OnDisable");
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; null != t && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (null != found) break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the message method of that name on a behaviour, if it has one.</summary>
        public static void Send(Behaviour b, string message, params object[] args)
        {
            if (!(b is MonoBehaviour)) return;
            MethodInfo m = FindMethod(b.GetType(), message);
            if (null == m) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                IEnumerator routine = r as IEnumerator;
                if (null != routine) StartCoroutine((MonoBehaviour)b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Sends a message to every enabled behaviour of a scene object.</summary>
        public static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (null != (object)b && b.enabledState) Send(b, message, args);
            }
        }

        /// <summary>Sends a message to every enabled behaviour (OnApplicationPause, OnApplicationQuit).</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in live.ToArray())
            {
                if (mb.enabledState) Send(mb, message, args);
            }
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in live.ToArray())
            {
                if (mb.enabledState && mb.started && null != FindMethod(mb.GetType(), message)) Send(mb, message);
            }
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (!mb.enabledState || mb.started) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }
        #endregion

        #region Coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (null == routine) return null;
            if (!owner.gameObjectRef.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        private static void Resume(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (!c.done)
            {
                if (!c.owner.gameObjectRef.Live)
                {
                    c.done = true;
                    break;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    break;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (null != nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                WaitForSeconds w = y as WaitForSeconds;
                if (null != w) c.resumeAt = Time.timeD + w.seconds - 1E-05;
                break;
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForSeconds) return Time.timeD >= c.resumeAt;
            WaitUntil until = c.wait as WaitUntil;
            if (null != until) return until.predicate();
            Coroutine other = c.wait as Coroutine;
            if (null != other) return other.done;
            // Any yielded value not handled above, null included, resumes on a later frame after
            // Update and the other coroutines. Unity resumes WaitForEndOfFrame later in the same
            // frame and WaitForFixedUpdate after the next FixedUpdate, but this stub treats both
            // as one-frame waits.
            return c.lastFrame != Time.frameCount;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.isDestroyed || !c.owner.gameObjectRef.Live)
                {
                    c.done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    continue;
                }
                if (ready) Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner) && (null == routine || c.stack.Contains(routine))) c.done = true;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.timeD + time - 1E-05, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (null == method || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => ReferenceEquals(i.owner, owner) && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner.isDestroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (Time.timeD < i.due) continue;
                if (i.repeat > 0f) i.due += i.repeat;
                else invokes.Remove(i);
                Send(i.owner, i.method);
            }
        }
        #endregion

        #region Destroy
        internal static void ScheduleDestroy(Object obj, double due)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, due - 1E-05));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.isDestroyed) return;
            GameObject go = obj as GameObject;
            if (null != (object)go)
            {
                DisableTree(go.transform);
                if (null != (object)go.transform.parentRef) go.transform.parentRef.children.Remove(go.transform);
                go.transform.parentRef = null;
                return;
            }
            Component c = obj as Component;
            // Destroying a Transform does nothing and reports nothing in this stub. Unity logs an
            // error for it and leaves the object as it is.
            if (null == (object)c || c is Transform) return;
            Behaviour b = c as Behaviour;
            if (null != (object)b && b.enabledState) Disable(b);
            if (null != (object)b && b.awoken) Send(b, "OnDestroy");
            Forget(c);
            c.gameObjectRef.components.Remove(c);
        }

        private static void DisableTree(Transform t)
        {
            GameObject g = t.gameObjectRef;
            if (g.isDestroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (null != (object)b && b.enabledState) Disable(b);
            }
            foreach (Transform child in t.children.ToArray()) DisableTree(child);
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (null != (object)b && b.awoken) Send(b, "OnDestroy");
                Forget(c);
            }
            g.isDestroyed = true;
            objects.Remove(g);
        }

        private static void Forget(Component c)
        {
            c.isDestroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (null == (object)mb) return;
            live.Remove(mb);
            pendingStart.Remove(mb);
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, mb)) co.done = true;
            }
            invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
        }
        #endregion

        #region Frames
        /// <summary>Runs one frame: FixedUpdate and physics, Update, coroutines and Invoke, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.timeD += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            Time.frameCount++;
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame here, and only while the
            // time scale is above zero, using the frame's scaled delta as the step. Unity runs
            // them zero or more times per frame on a fixed timestep, so a frame with a large delta
            // gets several fixed steps in Unity and only one here.
            if (Time.timeScale > 0f)
            {
                CallAll("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
                RunStarts();
            }
            CallAll("Update");
            RunCoroutines();
            RunInvokes();
            CallAll("LateUpdate");
            EndOfFrame();
        }

        /// <summary>Runs frames for that many seconds (frames of 0.02 s at a time scale of 1).</summary>
        public static void Advance(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Application.QuitRequested; i++) Step();
        }

        private static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, double> d in destroyQueue.ToArray())
            {
                if (Time.timeD < d.Value) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            Input.EndFrame();
            if (null != pendingScene)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.isDestroyed && null == (object)go.transform.parentRef && !go.keepOnLoad) DestroyNow(go);
                }
                destroyQueue.RemoveAll(d => d.Key.isDestroyed);
                SceneManager.Activate(scene);
            }
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Tests and the start program: destroys every object and resets the clock and the scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (null == (object)go.transform.parentRef) DestroyNow(go);
            }
            objects.Clear();
            live.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            building = 0;
            Time.timeD = 0;
            Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.deltaTime = FrameTime;
            Input.EndFrame();
            Physics.ResetState();
            Application.QuitRequested = false;
            ErrorCount = 0;
        }
        #endregion
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            Component comp = original as Component;
            GameObject src = null != (object)comp ? comp.gameObjectRef : (GameObject)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Engine.building++;
            try
            {
                copy = CopyTree(src.transform, map);
                copy.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
                Transform t = copy.transform;
                if (null != (object)parent)
                {
                    if (worldSpace) t.SetParent(parent, true);
                    else
                    {
                        t.parentRef = parent;
                        parent.children.Add(t);
                    }
                }
                if (pos.HasValue) t.position = pos.Value;
                if (rot.HasValue) t.rotation = rot.Value;
            }
            finally
            {
                Engine.building--;
            }
            Engine.Refresh(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(Transform src, Dictionary<object, object> map)
        {
            GameObject s = src.gameObjectRef;
            GameObject g = new GameObject(s.name, false);
            g.tag = s.tag;
            g.layer = s.layer;
            g.activeSelfFlag = s.activeSelfFlag;
            map[s] = g;
            map[src] = g.transform;
            g.transform.localPosition = src.localPosition;
            g.transform.localRotation = src.localRotation;
            g.transform.localScale = src.localScale;
            foreach (Component c in s.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObjectRef = g;
                Behaviour b = c as Behaviour;
                if (null != (object)b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.children)
            {
                GameObject cg = CopyTree(child, map);
                cg.transform.parentRef = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        private static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            bool stub = IsStub(src.GetType());
            for (Type t = src.GetType(); null != t && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!stub && !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (!stub && !Serializable(f.FieldType)) continue;
                    bool skip;
                    object v = CopyValue(f.GetValue(src), f.FieldType, map, out skip);
                    if (!skip) f.SetValue(dst, v);
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists pass this check through the recursion and get
            // copied here. Unity's serializer does not copy nested arrays or lists, so after a
            // real Instantiate such fields are not carried over.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.IsValueType) return IsStub(t) || t.IsSerializable;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        private static object CopyValue(object v, Type type, Dictionary<object, object> map, out bool skip)
        {
            skip = false;
            if (null == v)
            {
                if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
                // A null field of a custom serializable class stays null in the copy here. Unity's
                // serializer gives the clone a new default instance for such a field.
                return null;
            }
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            Type vt = v.GetType();
            if (v is Object || vt.IsValueType || v is string) return v;
            Array arr = v as Array;
            if (null != arr)
            {
                Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), vt.GetElementType(), map, out skip), i);
                skip = false;
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) list.Add(CopyValue(e, vt.GetGenericArguments()[0], map, out skip));
                skip = false;
                return list;
            }
            Delegate d = v as Delegate;
            if (null != d)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                {
                    object target;
                    Delegate n = null != one.Target && map.TryGetValue(one.Target, out target)
                        ? Delegate.CreateDelegate(one.GetType(), target, one.Method) : one;
                    result = Delegate.Combine(result, n);
                }
                return result;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && (IsStub(vt) || vt.Assembly != typeof(object).Assembly))
            {
                object copy = null != vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                    ? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
                // The copy is registered before its fields are filled, so every field that pointed
                // at the same source object gets this one shared copy. Unity's serializer, without
                // SerializeReference, gives each such field a separate copy.
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            skip = true;
            return null;
        }
    }
}
