// Stand-in for the game engine's (UnityEngine) objects: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, with the lifecycle calls the engine makes (Awake, OnEnable, Start,
// OnDestroy), coroutines and Invoke. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int counter;
        string objectName = "";
        internal bool destroyed;
        internal readonly int serial = ++counter;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => serial;

        /// <summary>
        /// Destruction happens during this call: OnDestroy runs and the component or whole tree is
        /// removed at once. Unity instead defers destroying to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree(true);
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go && go.transform.parent == null) go.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

        /// <summary>
        /// The rotation argument is ignored here, while Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, position);

        /// <summary>Copies the object with its children and components, then wakes the copy.</summary>
        static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) c.CopyFieldsTo((Component)pair.Value, map);
            if (parent != null) copy.transform.SetParentKeepLocal(parent);
            if (position.HasValue) copy.transform.position = position.Value;
            copy.Wake();
            return (T)map[original];
        }

        /// <summary>The components of type T on active objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
            => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active = true;
        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// RequireComponent attributes are not read here, so required components are not added,
        /// unlike Unity.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour mb)
            {
                mb.InitSerializedFields();
                // While the engine is building, Awake is queued instead of run. Unity calls Awake
                // inside AddComponent for an active object.
                if (Engine.building > 0) Engine.pendingAwake.Add(mb);
                else if (activeInHierarchy) mb.WakeUp();
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
            => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.Tree()) yield return g;
        }

        /// <summary>
        /// Deactivating only stops coroutines through the engine and calls no OnDisable, while
        /// Unity sends OnDisable to enabled behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Wake();
            else if (was && !activeInHierarchy) Engine.StopInactiveCoroutines();
        }

        /// <summary>Awake (once) and OnEnable for every behaviour that is now active in the hierarchy.</summary>
        internal void Wake()
        {
            if (Engine.building > 0)
            {
                Engine.pendingAwake.AddRange(Tree().SelectMany(g => g.components.OfType<MonoBehaviour>()));
                return;
            }
            foreach (GameObject g in Tree().ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (g.activeInHierarchy && !mb.destroyed) mb.WakeUp();
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken) Engine.Call(mb, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            Engine.StopInactiveCoroutines();
        }

        internal void DestroyTree(bool detach)
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree(false);
            foreach (Component c in components.ToArray()) RemoveComponent(c);
            destroyed = true;
            if (detach && transform.parent != null) transform.parent.children.Remove(transform);
            Engine.objects.Remove(this);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = tag;
            copy.active = active;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components.Where(c => c != transform))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
                child.gameObject.CloneTree(map).transform.SetParentKeepLocal(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>
        /// Copies the fields a scene file holds: every field of an engine component, the public and
        /// [SerializeField] ones of a script. References into the copied tree point at the copies.
        /// </summary>
        internal void CopyFieldsTo(Component copy, Dictionary<Object, Object> map)
        {
            bool engineType = GetType().Assembly == typeof(Component).Assembly;
            for (Type t = GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(copy, Remap(f.GetValue(this), map));
            if (this is Transform tr)
            {
                var ct = (Transform)copy;
                ct.localPosition = tr.localPosition;
                ct.localScale = tr.localScale;
                ct.rotation = tr.rotation;
            }
            if (this is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
        }

        /// <summary>
        /// Only Object references and arrays of them are remapped. Lists, arrays of other types and
        /// plain class instances end up shared by original and copy, whereas Unity's Instantiate
        /// gives the copy its own instances.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>World position: the parent's position plus the local one (scale and rotation ignored).</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                SetParentKeepLocal(value);
                position = world;
            }
        }

        internal void SetParentKeepLocal(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax = Vector2.one, sizeDelta = new Vector2(100, 100);
        /// <summary>Centred on the position, sized by sizeDelta.</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled calls neither OnEnable nor OnDisable in this stub, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void WakeUp()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
            }
            // OnEnable runs whatever the enabled flag says, while Unity skips OnEnable for a
            // disabled behaviour.
            if (!destroyed && gameObject.activeInHierarchy) Engine.Call(this, "OnEnable");
        }

        /// <summary>As a scene file does, serialized events, arrays and strings are never null.</summary>
        internal void InitSerializedFields()
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(this) == null)
                    {
                        if (typeof(Events.UnityEvent).IsAssignableFrom(f.FieldType)) f.SetValue(this, Activator.CreateInstance(f.FieldType));
                        else if (f.FieldType.IsArray) f.SetValue(this, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        else if (f.FieldType == typeof(string)) f.SetValue(this, "");
                    }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
            => Engine.StartCoroutine(this, (IEnumerator)Engine.Find(GetType(), methodName).Invoke(this, null), methodName);

        public void StopCoroutine(string methodName) => Engine.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);

        public void Invoke(string methodName, float time)
            => Engine.invokes.Add(new Engine.Timer { owner = this, name = methodName, at = Time.time + time });

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(t => t.owner == this && t.name == methodName);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int waitFrame;
        internal float waitStart;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
