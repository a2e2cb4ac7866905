// Stand-in for the Unity player's frame loop and engine internals. UnityEngine.Engine is an addition
// for the host and the tests (Run, Step, Tap, Reset, Objects, FrameTime); the rest of this file stands
// in for Unity's Time, Input, Random, Debug, Application and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

// IsNotSerialized / IsSerializable read the [NonSerialized] / [Serializable] marks Unity's serializer uses.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. One frame is one fixed step of FrameTime seconds: pending Starts, FixedUpdate
    /// and rigid bodies, Update, coroutines, Invoke timers, tweens, armatures, LateUpdate, then the end
    /// of the frame (WaitForEndOfFrame coroutines, destroys, scene switch).
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        const double Epsilon = 1e-5;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class Timer
        {
            public MonoBehaviour owner;
            public string name;
            public double due;
            public bool cancelled;
        }

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static List<Coroutine> endOfFrame = new List<Coroutine>();
        static string pendingScene;
        static bool inFrame;

        // ---------------------------------------------------------------- host API

        /// <summary>Every live (not destroyed) GameObject, active or not, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => live.ToArray();

        /// <summary>Steps frames until that much game time has passed (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>A tap at (x, y) for the next frame: GetMouseButtonDown(0) is true in that frame only.</summary>
        public static void Tap(float x, float y) => Input.taps.Enqueue(new Vector3(x, y, 0f));

        public static void Step()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("Engine.Step cannot be called from inside a frame.");
            }
            inFrame = true;
            try
            {
                ProcessDestroys(); // asked for between frames, by the host
                Time.BeginFrame();
                Input.BeginFrame();
                RunStarts();
                RunMessage("FixedUpdate");
                MoveBodies();
                RunMessage("Update");
                RunCoroutines();
                RunInvokes();
                Guard(() => DG.Tweening.TweenManager.Tick(Time.deltaTime));
                Guard(() => DragonBones.ArmatureClock.Tick(Time.deltaTime));
                RunMessage("LateUpdate");
                EndOfFrame();
            }
            finally
            {
                inFrame = false;
            }
        }

        /// <summary>Forgets every object (no messages), timer, coroutine, tween and scene; fresh clock and seed.</summary>
        public static void Reset()
        {
            foreach (GameObject g in live)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            live.Clear();
            behaviours.Clear();
            startQueue.Clear();
            coroutines.Clear();
            endOfFrame.Clear();
            timers.Clear();
            destroyQueue.Clear();
            sceneOps.Clear();
            pendingScene = null;
            inFrame = false;
            Guard(DG.Tweening.TweenManager.Clear);
            Guard(DragonBones.ArmatureClock.Clear);
            SceneManager.ResetState();
            Time.ResetState();
            Input.ResetState();
            Random.InitState(Random.DefaultSeed);
        }

        // ---------------------------------------------------------------- frame phases

        static void RunStarts()
        {
            List<MonoBehaviour> queue = startQueue;
            List<MonoBehaviour> waiting = new List<MonoBehaviour>();
            startQueue = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in queue)
            {
                if (mb.destroyed || mb.started)
                {
                    continue;
                }
                if (!mb.enabledField || !mb.go.activeInHierarchy)
                {
                    waiting.Add(mb);
                    continue;
                }
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            waiting.AddRange(startQueue); // woken during this phase: they start next frame
            startQueue = waiting;
        }

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabledField && mb.go.activeInHierarchy)
                {
                    Call(mb, message);
                }
            }
        }

        /// <summary>
        /// Velocity is the only thing applied here. There is no gravity, drag or collision, and
        /// kinematic bodies never move. Unity's Rigidbody2D applies gravity scale, drag and
        /// contacts, and its kinematic bodies still move by their velocity.
        /// </summary>
        static void MoveBodies()
        {
            foreach (GameObject g in live.ToArray())
            {
                foreach (Rigidbody2D body in g.GetComponents<Rigidbody2D>())
                {
                    if (!g.destroyed && g.activeInHierarchy && !body.isKinematic)
                    {
                        g.tr.position = g.tr.position + (Vector3)(body.velocity * Time.deltaTime);
                    }
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co))
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            // due timers in time order; the sort is stable, so equal times keep their call order
            foreach (Timer t in timers.Where(t => !t.cancelled && Time.timeD >= t.due - Epsilon).OrderBy(t => t.due).ToList())
            {
                if (t.cancelled || t.owner.destroyed)
                {
                    continue;
                }
                t.cancelled = true;
                MethodInfo method = FindMessage(t.owner.GetType(), t.name);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.name + " couldn't be called.");
                }
                else
                {
                    InvokeMethod(method, t.owner);
                }
            }
            timers.RemoveAll(t => t.cancelled || t.owner.destroyed);
        }

        static void EndOfFrame()
        {
            List<Coroutine> waiting = endOfFrame;
            endOfFrame = new List<Coroutine>();
            foreach (Coroutine co in waiting)
            {
                if (!co.done)
                {
                    Advance(co);
                }
            }
            ProcessDestroys();
            if (pendingScene != null)
            {
                SwitchScene();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------------------------------------------------------- messages

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>The parameterless method of that name, any visibility, searched up from the class.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo method;
            if (!messages.TryGetValue((type, name), out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    method = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        /// <summary>An exception thrown by the method is printed and swallowed, like Unity's console.</summary>
        static object InvokeMethod(MethodInfo method, object target)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMessage(mb.GetType(), message);
            return method == null ? null : InvokeMethod(method, mb);
        }

        // ---------------------------------------------------------------- objects and activation

        internal static GameObject[] LiveObjects() => live.ToArray();

        internal static List<GameObject> PreOrder(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                list.InsertRange(i + 1, list[i].tr.children.Select(child => child.go));
            }
            return list;
        }

        internal static bool IsPendingDestroy(GameObject g)
        {
            for (Transform t = g.tr; t is object; t = t.parentT)
            {
                if (t.go.pendingDestroy)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Register(GameObject g)
        {
            g.registered = true;
            live.Add(g);
            behaviours.AddRange(g.components.OfType<MonoBehaviour>());
        }

        /// <summary>Awake (first time) and OnEnable, or OnDisable and the end of coroutines, down the hierarchy.</summary>
        internal static void HierarchyActiveChanged(GameObject root, bool nowActive)
        {
            if (!root.registered)
            {
                return;
            }
            foreach (GameObject g in PreOrder(root))
            {
                foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                {
                    if (g.destroyed || g.activeInHierarchy != nowActive)
                    {
                        break; // a message changed it again
                    }
                    if (nowActive)
                    {
                        Activate(mb);
                        continue;
                    }
                    if (mb.enableCalled)
                    {
                        mb.enableCalled = false;
                        Call(mb, "OnDisable");
                    }
                    StopCoroutines(mb, co => true);
                }
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                startQueue.Add(mb);
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabledField && !mb.enableCalled && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.awoken || mb.go is null || !mb.go.activeInHierarchy)
            {
                return;
            }
            if (mb.enabledField && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabledField && mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (g.destroyed || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type.Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(RectTransform) && !(g.tr is RectTransform) ? UseRectTransform(g) : g.tr;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in require.types)
                {
                    if (needed != null && g.GetComponent(needed) is null)
                    {
                        AddComponent(g, needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour mb && g.registered)
            {
                behaviours.Add(mb);
                if (g.activeInHierarchy)
                {
                    Activate(mb);
                }
            }
            return c;
        }

        /// <summary>Replaces the object's Transform by a RectTransform in place.</summary>
        static RectTransform UseRectTransform(GameObject g)
        {
            Transform old = g.tr;
            RectTransform rt = new RectTransform { go = g, localPos = old.localPos, localScl = old.localScl };
            rt.parentT = old.parentT;
            rt.children = old.children;
            rt.children.ForEach(child => child.parentT = rt);
            if (old.parentT is object)
            {
                old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            }
            g.components[g.components.IndexOf(old)] = rt;
            g.tr = rt;
            old.destroyed = true;
            return rt;
        }

        internal static void Reparent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (t.destroyed || ReferenceEquals(parent, t.parentT))
            {
                return;
            }
            if (parent is object && parent.IsChildOf(t))
            {
                Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                return;
            }
            bool before = t.go.activeInHierarchy;
            Vector3 world = t.position;
            t.parentT?.children.Remove(t);
            t.parentT = parent;
            parent?.children.Add(t);
            if (worldPositionStays)
            {
                // Only the world position is kept when reparenting here. Unity's SetParent with
                // worldPositionStays also keeps the world rotation and scale.
                t.position = world;
            }
            if (before != t.go.activeInHierarchy)
            {
                HierarchyActiveChanged(t.go, !before);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g is null)
            {
                return;
            }
            if (g.tr.parentT is object)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            g.persistent = true;
        }

        /// <summary>
        /// GameObjects and components of that type (interfaces too). Without includeInactive, only those
        /// on active objects and not being destroyed.
        /// </summary>
        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in live.ToArray())
            {
                if (!includeInactive && (!g.activeInHierarchy || IsPendingDestroy(g)))
                {
                    continue;
                }
                if (type.IsInstanceOfType(g))
                {
                    found.Add(g);
                }
                found.AddRange(g.components.Where(c => !c.destroyed && (includeInactive || !c.pendingDestroy) && type.IsInstanceOfType(c)));
            }
            return found;
        }

        // ---------------------------------------------------------------- Instantiate

        /// <summary>
        /// Deep copy of the original's GameObject hierarchy. Components are made with their
        /// constructors, then their serialized fields are copied (stand-in fields unless
        /// [NonSerialized]; game fields when public or [SerializeField]); references into the copied
        /// hierarchy point to the copies. The copy is active when the original's activeSelf is.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool hasPosition, Vector3 position)
        {
            if (Object.IsDead(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source is null)
            {
                Object copy = original.ShallowCopy();
                copy.pendingDestroy = false;
                copy.objectName = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneTree(source, null, map, created);
            root.objectName = source.objectName + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                }
            }
            Transform rt = root.tr;
            if (!Object.IsDead(parent))
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            if (hasPosition)
            {
                rt.position = position;
            }
            else if (rt.parentT is null)
            {
                rt.position = source.tr.position;
            }
            created.ForEach(Register);
            if (root.activeInHierarchy)
            {
                HierarchyActiveChanged(root, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            Transform t = (Transform)Activator.CreateInstance(source.tr.GetType(), true);
            GameObject g = new GameObject(source.objectName, t) { tag = source.tag, activeSelfField = source.activeSelfField };
            map[source] = g;
            map[source.tr] = t;
            created.Add(g);
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            if (parent is object)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            foreach (Transform child in source.tr.children.Where(child => !child.destroyed))
            {
                CloneTree(child.go, t, map, created);
            }
            return g;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    bool wanted = standIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (wanted && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
                    }
                }
            }
        }

        /// <summary>What Unity's serializer keeps: values, strings, engine objects, lists/arrays of those, [Serializable] classes.</summary>
        static bool IsSerializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (element != null)
            {
                return IsSerializable(element) && !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>));
            }
            bool system = t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable && !system;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            Type type = value?.GetType();
            // A null field holding a [Serializable] class stays null in the copy. Unity's
            // serializer gives such a field a fresh instance, so a clone made by Unity never holds
            // null there.
            if (value == null || type.IsValueType || value is string)
            {
                return value;
            }
            if (value is Object engineObject)
            {
                return map.TryGetValue(engineObject, out Object mapped) ? mapped : engineObject;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            if (depth >= 8)
            {
                return null;
            }
            object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, type, map, depth + 1);
            return result;
        }

        // ---------------------------------------------------------------- Destroy

        internal static void Destroy(Object obj)
        {
            if (Object.IsDead(obj) || obj.pendingDestroy)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else
            {
                obj.pendingDestroy = true;
                destroyQueue.Add(obj);
            }
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        /// <summary>OnDisable and OnDestroy, then the object (with its children) is gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsDead(obj) || obj is Transform)
            {
                return;
            }
            obj.pendingDestroy = true;
            if (obj is GameObject g)
            {
                List<GameObject> all = PreOrder(g);
                all.ForEach(d => d.pendingDestroy = true);
                List<MonoBehaviour> scripts = all.SelectMany(d => d.GetComponents<MonoBehaviour>()).ToList();
                scripts.ForEach(Disable);
                scripts.Where(mb => mb.awoken && !mb.destroyed).ToList().ForEach(mb => Call(mb, "OnDestroy"));
                g.tr.parentT?.children.Remove(g.tr);
                g.tr.parentT = null;
                foreach (GameObject d in PreOrder(g))
                {
                    d.destroyed = true;
                    live.Remove(d);
                    d.components.ForEach(Forget);
                }
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken)
                    {
                        Call(mb, "OnDestroy");
                    }
                }
                component.go?.components.Remove(component);
                Forget(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.pendingDestroy = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            if (operation != null)
            {
                sceneOps.Add(operation);
            }
        }

        /// <summary>Ends every root object not kept by DontDestroyOnLoad, then raises sceneLoaded.</summary>
        static void SwitchScene()
        {
            string name = pendingScene;
            pendingScene = null;
            List<GameObject> roots = live.Where(g => g.tr.parentT is null && !g.persistent).ToList();
            roots.ForEach(g => g.pendingDestroy = true);
            roots.ForEach(DestroyNow);
            ProcessDestroys();
            List<AsyncOperation> operations = new List<AsyncOperation>(sceneOps);
            sceneOps.Clear();
            SceneManager.Loaded(name);
            operations.ForEach(operation => operation.Finish());
        }

        // ---------------------------------------------------------------- coroutines

        /// <summary>An IEnumerator method of that name taking nothing, or one parameter that value fits.</summary>
        internal static MethodInfo FindCoroutineMethod(Type type, string name, object value)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared).Where(m => m.Name == name && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if ((ps.Length == 0 && value == null)
                        || (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))))
                    {
                        return m;
                    }
                    fallback = fallback ?? (ps.Length <= 1 ? m : null);
                }
            }
            return fallback;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: routine is null.");
                return null;
            }
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static bool Ready(Coroutine co)
        {
            object wait = co.waitFor;
            if (wait is WaitForEndOfFrame || co.waitFrame >= Time.frameCount)
            {
                return false;
            }
            // Any other yielded value resumes in the next frame's coroutine phase, after Update.
            // That includes null and WaitForFixedUpdate. Unity resumes WaitForFixedUpdate after
            // its physics step instead.
            return wait is WaitForSeconds ? Time.timeD >= co.waitUntil - Epsilon
                : wait is AsyncOperation operation ? operation.isDone
                : wait is Coroutine inner ? inner.done
                : true;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done || !more)
            {
                co.done = true;
                return;
            }
            object current = co.routine.Current;
            co.waitFor = current;
            co.waitFrame = Time.frameCount;
            if (current is WaitForSeconds wait)
            {
                co.waitUntil = Time.timeD + wait.seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                endOfFrame.Add(co);
            }
            else if (current is IEnumerator nested)
            {
                co.waitFor = StartCoroutine(co.owner, nested, null);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.Where(co => ReferenceEquals(co.owner, owner) && !co.done && match(co)))
            {
                co.done = true;
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour owner, string name, float time)
        {
            if (!owner.destroyed)
            {
                timers.Add(new Timer { owner = owner, name = name, due = Time.timeD + Math.Max(0f, time) });
            }
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (Timer t in timers.Where(t => ReferenceEquals(t.owner, owner) && (name == null || t.name == name)))
            {
                t.cancelled = true;
            }
        }
    }

    /// <summary>
    /// deltaTime is the fixed 0.02 in every phase here, and there is no timeScale. In Unity,
    /// deltaTime follows the real frame rate and is scaled by timeScale. It gives fixedDeltaTime
    /// only inside FixedUpdate.
    /// </summary>
    public static class Time
    {
        static readonly double FrameSeconds = (double)(decimal)Engine.FrameTime;
        internal static double timeD;

        /// <summary>Seconds of the current frame (the same during FixedUpdate).</summary>
        public static float deltaTime => Engine.FrameTime;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            timeD += FrameSeconds;
        }

        internal static void ResetState()
        {
            timeD = 0;
            frameCount = 0;
        }
    }

    /// <summary>Mouse state fed by Engine.Tap: button 0 goes down in the tap's frame.</summary>
    public static class Input
    {
        internal static readonly Queue<Vector3> taps = new Queue<Vector3>();
        static bool down;

        /// <summary>
        /// The position changes only when a queued tap is taken at the start of a frame. Between
        /// taps it keeps the last tap's point. Unity reports the pointer's current position in
        /// every frame.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 can ever be down here, and only in the frame that took a tap. Unity also
        /// reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        internal static void BeginFrame()
        {
            down = taps.Count > 0;
            if (down)
            {
                mousePosition = taps.Dequeue();
            }
        }

        internal static void ResetState()
        {
            taps.Clear();
            down = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Random
    {
        internal const int DefaultSeed = 12345;
        // seeded from the clock, as Unity seeds it at every start; Engine.Reset seeds it fixed
        static System.Random generator = new System.Random(Environment.TickCount);

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>min to max - 1; min when max is not above min.</summary>
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);

        /// <summary>min to max, both included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (float)(generator.Next(0, 16777217) / 16777216.0);
    }

    /// <summary>Unity's console: one line a message on standard output.</summary>
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        /// <summary>
        /// Warnings and errors are marked by a text prefix on standard output. Unity tags the log
        /// entry's type instead of changing the message text.
        /// </summary>
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));

        /// <summary>The exception's type and message, then its stack trace.</summary>
        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine(exception.GetType().Name + ": " + exception.Message);
            if (exception.StackTrace != null)
            {
                Console.Out.WriteLine(exception.StackTrace);
            }
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed text here. Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>The folder named by PERSISTENT_DATA_PATH, else ./save; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity gives a platform-specific folder that depends on the company and product
                // names and does not read this environment variable. This stub uses the variable
                // or a folder relative to the working directory.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = string.IsNullOrEmpty(path) ? "./save" : path;
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// Only live GameObjects and their components are searched here. Unity's FindObjectsOfTypeAll
    /// also returns loaded assets and hidden or internal objects that are not part of any scene.
    /// </summary>
    public static class Resources
    {
        /// <summary>Every live object of that type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).ConvertAll(o => (T)o).ToArray();
    }
}
