// Stand-in for Unity's UnityEngine core object model: Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour (messages, coroutines, Invoke), the yield instructions
// and the inspector attributes. The frame loop and the engine-side bookkeeping are in Engine.cs.
// Inside the stand-ins, links between engine objects are compared with `is null` / `is object`,
// because `==` treats a destroyed object as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and converts to
    /// false, but its managed shell (name, gameObject, transform) can still be read.
    /// </summary>
    public class Object
    {
        [NonSerialized]
        internal string objectName = string.Empty;
        [NonSerialized]
        internal bool destroyed;
        [NonSerialized]
        internal bool pendingDestroy;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsDead(Object o) => o is null || o.destroyed;

        public static implicit operator bool(Object exists) => !IsDead(exists);

        public static bool operator ==(Object x, Object y)
        {
            if (x is null || y is null)
            {
                return IsDead(x) && IsDead(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        // Instantiate: a deep copy of the GameObject hierarchy (see Engine.Clone); the rotation is not kept.
        public static T Instantiate<T>(T original) where T : Object =>
            (T)Engine.Clone(original, null, false, Vector3.zero);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, null, true, position);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Engine.Clone(original, parent, false, Vector3.zero);

        /// <summary>Destroys at the end of the frame; from now on the Find calls no longer return it.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

        /// <summary>Objects of that type (interfaces too) on active GameObjects, not being destroyed.</summary>
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type, false).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized]
        internal Transform tr;
        [NonSerialized]
        internal List<Component> components = new List<Component>();
        [NonSerialized]
        internal bool activeSelfField = true;
        [NonSerialized]
        internal bool persistent;
        [NonSerialized]
        internal bool registered;

        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            objectName = name;
            AttachTransform(new Transform());
            Engine.Register(this);
        }

        /// <summary>Unregistered, message-free object used by Instantiate while it copies.</summary>
        internal GameObject(string name, Transform transform)
        {
            objectName = name;
            AttachTransform(transform);
        }

        void AttachTransform(Transform transform)
        {
            transform.go = this;
            tr = transform;
            components.Add(transform);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (tr.parentT is null || tr.parentT.go.activeInHierarchy);

        /// <summary>
        /// Awake (first time), OnEnable and OnDisable run on this object and its children whose
        /// activeInHierarchy changes; deactivation also stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (destroyed || activeSelfField == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelfField = value;
            if (before != activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(this, !before);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>The first live component that is a T: a class, a base class or an interface.</summary>
        public T GetComponent<T>()
        {
            T[] all = GetComponents<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>Depth first over this object and its children, active ones only unless asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.PreOrder(this))
            {
                if (includeInactive || g.activeInHierarchy)
                {
                    found.AddRange(g.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        /// <summary>Adds the [RequireComponent] types first; Awake/OnEnable run at once when active.</summary>
        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

        /// <summary>An active object by name, or by a path of names such as "Root/Child".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in Engine.LiveObjects())
            {
                if (!g.activeInHierarchy || g.objectName != parts[parts.Length - 1] || Engine.IsPendingDestroy(g))
                {
                    continue;
                }
                Transform t = g.tr;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentT;
                    match = t is object && t.go.objectName == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.parentT is null))
                {
                    return g;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Array.FindAll(Engine.LiveObjects(), g => g.activeInHierarchy && g.tag == tag && !Engine.IsPendingDestroy(g));
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go is object ? go.tr : null;

        public override string name
        {
            get { return go is object ? go.name : objectName; }
            set
            {
                if (go is object)
                {
                    go.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    }

    /// <summary>
    /// Position and scale, kept as local values. The world position is the parent's world position
    /// plus the local position (no rotation or scale maths).
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized]
        internal Transform parentT;
        [NonSerialized]
        internal List<Transform> children = new List<Transform>();

        internal Vector3 localPos;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 position
        {
            get { return parentT is null ? localPos : parentT.position + localPos; }
            set { localPos = parentT is null ? value : value - parentT.position; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        /// <summary>Setting it is SetParent(value, true).</summary>
        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays) => Engine.Reparent(this, parent, worldPositionStays);

        /// <summary>A descendant by a path of child names ("a/b"), inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(child => child.go.objectName == part);
                if (current is null)
                {
                    return null;
                }
            }
            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is object; t = t.parentT)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>UI transform; anchoredPosition is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        /// <summary>Toggling a MonoBehaviour on an active object calls OnEnable / OnDisable.</summary>
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    if (this is MonoBehaviour mb)
                    {
                        Engine.EnabledChanged(mb);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Script base. Messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
    /// OnDestroy) are found by name whatever their visibility, up the class hierarchy.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;
        [NonSerialized]
        internal bool enableCalled;

        /// <summary>Runs the routine at once up to its first yield; refused on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        /// <summary>The IEnumerator method of that name (any visibility), given value when it takes one.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Engine.FindCoroutineMethod(GetType(), methodName, value);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        /// <summary>By name: only coroutines started by name. By IEnumerator: that very instance.</summary>
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => ReferenceEquals(c.routine, routine));
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        /// <summary>Calls the parameterless method after time seconds of game time, even while inactive.</summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    /// <summary>Waits for that many seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes at the end of the current frame, before destroyed objects go.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal object waitFor;
        internal int waitFrame;
        internal double waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>AddComponent adds these component types first when the object has none of them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }
    }
}
