// The host's control of the Unity engine stand-in: runs frames, and keeps the scene's objects, scripts, coroutines, timers and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        public static bool Genuine;
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        // Every line Debug wrote since the last Reset.
        public static readonly List<string> Log = new List<string>();
        // What Resources.Load answers for a path, before any file or placeholder (see Prefab).
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        // The additive levels loaded since the last Reset (they hold nothing: the host builds what they would).
        public static readonly List<string> Additive = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly List<(string name, bool additive, AsyncOperation op, int frame)> loads = new List<(string, bool, AsyncOperation, int)>();
        static readonly List<string> levels = new List<string>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static float time, unscaledTime, deltaTime, unscaledDeltaTime, levelTime, timeScale = 1, fixedDeltaTime = 0.02f;
        internal static int frameCount;
        internal static bool inFixedUpdate;
        internal static string level = "";

        // One frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, then Destroy and level loads.
        public static void Frame(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            // deltaTime is the given seconds times timeScale with no cap, whereas Unity limits it
            // by Time.maximumDeltaTime.
            deltaTime = seconds * timeScale;
            time += deltaTime;
            RunStarts();
            // FixedUpdate runs exactly once a frame while time runs, whatever the frame's length
            // and fixedDeltaTime, whereas Unity runs it once for each fixed step that fits, which
            // may be none or several.
            if (timeScale > 0)
            {
                inFixedUpdate = true;
                Each("FixedUpdate");
                Resume(1);
                inFixedUpdate = false;
            }
            Each("Update");
            RunInvokes();
            Resume(0);
            Each("LateUpdate");
            Resume(2);
            var due = doomed.FindAll(d => d.due <= time);
            doomed.RemoveAll(d => d.due <= time);
            foreach (var d in due)
            {
                DestroyNow(d.obj);
            }
            LoadLevels();
            objects.RemoveAll(o => o.destroyed);
            scripts.RemoveAll(s => s.destroyed);
        }

        // Destroys every object (kept ones too) and starts time, levels and logs over.
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent is null) DestroyNow(go);
            }
            objects.Clear();
            scripts.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            loads.Clear();
            levels.Clear();
            resources.Clear();
            Assets.Clear();
            Additive.Clear();
            Log.Clear();
            PlayerPrefs.prefs = null;
            time = unscaledTime = deltaTime = unscaledDeltaTime = levelTime = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            level = "";
            Genuine = false;
            Platform = RuntimePlatform.Android;
            UnityEngine.Random.InitState(0);
        }

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in scripts.ToArray())
                {
                    if (!b.isOn || b.started) continue;
                    b.started = any = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        static void Each(string message)
        {
            foreach (var b in scripts.ToArray())
            {
                if (b.isOn && b.started && !b.destroyed) Call(b, message);
            }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || time < i.due) continue;
                if (i.rate > 0 && !i.owner.destroyed) i.due += i.rate;
                else invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.name);
            }
        }

        // Awake once the object is first active in the scene, then OnEnable/OnDisable as its enabled-and-active state changes.
        internal static void Refresh(MonoBehaviour b)
        {
            bool live = !b.destroyed && b.gameObject.Live;
            if (live && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                live = !b.destroyed && b.gameObject.Live;
            }
            bool on = live && b.enabled;
            if (on != b.isOn)
            {
                b.isOn = on;
                Call(b, on ? "OnEnable" : "OnDisable");
            }
            if (!live) b.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) Refresh(b);
            }
            foreach (var t in go.transform.children.ToArray())
            {
                RefreshTree(t.gameObject);
            }
        }

        // A template for Instantiate, out of the scene, that Resources.Load answers for the path; build it with AddComponent and children.
        public static GameObject Prefab(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            Assets[path] = go;
            return go;
        }

        // Puts a copied tree into the scene.
        static void Place(GameObject go)
        {
            go.scene = true;
            objects.Add(go);
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour b) scripts.Add(b);
            }
            foreach (var t in go.transform.children)
            {
                Place(t.gameObject);
            }
        }

        internal static MethodInfo Method(Type type, string name, int argc)
        {
            if (!methods.TryGetValue((type, name, argc), out var m))
            {
                for (var t = type; m == null && !Core(t); t = t.BaseType)
                {
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length == argc && !mi.ContainsGenericParameters)
                        {
                            m = mi;
                            break;
                        }
                    }
                }
                methods[(type, name, argc)] = m;
            }
            return m;
        }

        static bool Core(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // Calls a script's message; an exception is logged, as Unity does, and the frame goes on.
        internal static object Call(object target, string name, params object[] args)
        {
            var m = Method(target.GetType(), name, args.Length);
            return m == null ? null : Run(target, m, args);
        }

        internal static object Run(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Unity's SendMessage: every component of the object with a method of that name.
        internal static void Send(GameObject go, string name, object value, bool withValue, SendMessageOptions options)
        {
            bool found = false;
            if (go.Live)
            {
                foreach (var c in go.components.ToArray())
                {
                    var m = withValue ? Method(c.GetType(), name, 1) : null;
                    if (m != null)
                    {
                        Run(c, m, new[] { value });
                    }
                    else if ((m = Method(c.GetType(), name, 0)) != null)
                    {
                        Run(c, m, new object[0]);
                    }
                    found |= m != null;
                }
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs a coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (var waiting in coroutines.ToArray())
                    {
                        if (!waiting.done && waiting.wait == c) Step(waiting);
                    }
                    return;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = top.Current;
                c.frame = frameCount;
                if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
                return;
            }
        }

        // Phase 0: after Update; 1: after FixedUpdate; 2: end of frame.
        static bool Ready(Coroutine c, int phase)
        {
            if (c.wait is WaitForFixedUpdate) return phase == 1;
            if (c.wait is WaitForEndOfFrame) return phase == 2;
            if (phase != 0) return false;
            switch (c.wait)
            {
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                case WaitForSeconds _:
                    return time >= c.until && frameCount > c.frame;
                case WWW www:
                    return www.isDone && frameCount > c.frame;
                default:
                    return frameCount > c.frame;
            }
        }

        static void Resume(int phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && Ready(c, phase)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null) doomed.Add((obj, time + delay));
        }

        // Destroys now: OnDisable, then OnDestroy on the scripts that woke, then the object and its children count as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour b) Dispose(b);
                    }
                }
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            if (obj is Component comp)
            {
                if (comp is MonoBehaviour b) Dispose(b);
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        static void Dispose(MonoBehaviour b)
        {
            if (b.isOn)
            {
                b.isOn = false;
                Call(b, "OnDisable");
            }
            b.StopAllCoroutines();
            invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
            if (b.awoken) Call(b, "OnDestroy");
            b.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transform.children)
            {
                Collect(t.gameObject, all);
            }
        }

        internal static AsyncOperation LoadLevel(string name, bool additive, bool async)
        {
            // Any level name is accepted, whereas Unity refuses a level that has not been added to
            // the build settings.
            var op = new AsyncOperation();
            loads.Add((name, additive, op, async ? frameCount : frameCount - 1));
            return op;
        }

        // A level holds nothing (there are no scene files): loading it unloads what is not kept, then tells the scripts that stay.
        static void LoadLevels()
        {
            foreach (var l in loads.ToArray())
            {
                if (l.frame >= frameCount) continue;
                loads.Remove(l);
                if (!l.additive)
                {
                    foreach (var go in objects.ToArray())
                    {
                        if (!go.destroyed && go.transform.parent is null && !go.keep) DestroyNow(go);
                    }
                    level = l.name;
                    levelTime = time;
                }
                l.op.isDone = true;
                if (l.additive)
                {
                    Additive.Add(l.name);
                    continue;
                }
                if (!levels.Contains(l.name)) levels.Add(l.name);
                // The index is the order in which the level was first loaded since Reset, not the
                // build-settings index that Unity passes to OnLevelWasLoaded.
                int index = levels.IndexOf(l.name);
                foreach (var b in scripts.ToArray())
                {
                    if (!b.destroyed && b.gameObject.Live) Call(b, "OnLevelWasLoaded", index);
                }
            }
        }

        // Unity's Instantiate: copies the tree with its components and their serialized fields; references into the tree point to the copies.
        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original is Component comp)
            {
                var copy = (GameObject)Clone(comp.gameObject, placed, position, rotation);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (!(original is GameObject source))
            {
                var copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            var root = Copy(source, map, pairs);
            foreach (var c in pairs)
            {
                CopyFields(c, (Component)map[c], map);
            }
            root.name = source.name + "(Clone)";
            Place(root);
            root.transform.localPosition = placed ? position : source.transform.position;
            root.transform.localRotation = placed ? rotation : source.transform.rotation;
            RefreshTree(root);
            return root;
        }

        static GameObject Copy(GameObject source, Dictionary<object, object> map, List<Component> pairs)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            go.activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                if (copy is Behaviour copiedBehaviour) copiedBehaviour.on = ((Behaviour)c).on;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(c);
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = Copy(child.gameObject, map, pairs).transform;
                childCopy.parentTransform = go.transform;
                go.transform.children.Add(childCopy);
            }
            return go;
        }

        // The stand-ins' own types keep all their fields; the game's types keep what Unity serializes.
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = from.GetType(); !Core(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (stub || Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);
        }

        static bool Serializable(Type t)
        {
            // Nested containers, such as List<List<int>> or int[][], count as serializable here
            // and are copied, though Unity does not serialize them.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == typeof(Object).Assembly)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case string _:
                    return v;
                case Delegate d:
                    return d.Target is Object target && map.TryGetValue(target, out var to) && d.GetInvocationList().Length == 1
                        ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d;
                case Array a when a.Rank == 1:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    }
                    return array;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l)
                    {
                        list.Add(CopyValue(e, map, depth + 1));
                    }
                    return list;
            }
            var type = v.GetType();
            bool stubType = type.Assembly == typeof(Object).Assembly;
            if (type.IsValueType || !(stubType || Serializable(type)) || type.Assembly == typeof(object).Assembly || depth > 7) return v;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (stub || Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                }
            }
            return copy;
        }

        // A blank asset of the asked type (for Resources and WWW.texture): a GameObject is a template out of the scene.
        internal static Object Blank(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                o = new GameObject(name, false);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                o = new GameObject(name, false).AddComponent(type);
            }
            else
            {
                o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? (Object)Activator.CreateInstance(type, true) : (Object)RuntimeHelpers.GetUninitializedObject(type);
            }
            o.name = name;
            return o;
        }
    }
}
