// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, RectTransform,
// MonoBehaviour, ScriptableObject and the plain engine components). No rendering, no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static implicit operator bool(Object o) => !IsNull(o);

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public int GetInstanceID() => base.GetHashCode();

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool isAsset;
        private bool active = true;
        private Transform transformComponent;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.BuildingAsset;
            transformComponent = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transformComponent);
            Engine.Register(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);
        public bool inScene => !isAsset && !destroyed;

        private void Attach(Component c)
        {
            c.owner = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transformComponent is RectTransform))
            {
                var rect = new RectTransform();
                rect.TakeOver(transformComponent);
                components[components.IndexOf(transformComponent)] = rect;
                rect.owner = this;
                transformComponent = rect;
                return rect;
            }
            MonoBehaviour.adding = true;
            Component component;
            try { component = (Component)Activator.CreateInstance(type, true); }
            finally { MonoBehaviour.adding = false; }
            Serializer.FillDefaults(component);
            Attach(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        /// <summary>
        /// Inactive objects are searched too; Unity skips them unless includeInactive is set.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponent<T>() is T t && t != null ? t : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(x => x != null);
        /// <summary>
        /// Plain comparison, unlike Unity, which reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string otherTag) => tag == otherTag;

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy) Engine.Activated(this);
        }

        public static GameObject Find(string name) =>
            Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject FindWithTag(string tag) =>
            Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public bool CompareTag(string otherTag) => owner.CompareTag(otherTag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        [ThreadStatic] internal static bool adding;

        public MonoBehaviour()
        {
            if (!adding) Debug.LogWarning("You are trying to create a MonoBehaviour using the 'new' keyword. This is not allowed. MonoBehaviours can only be added using AddComponent().");
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class Sprite : Object { }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Vector3 localEuler;

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localScale = old.localScale;
            localEuler = old.localEuler;
            parentTransform = old.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentTransform = this;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            for (var t = newParent; t != null; t = t.parentTransform)
                if (t == this) return; // Unity refuses a parent inside the object itself
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only the world position is kept; Unity also keeps world rotation and scale.
            if (worldPositionStays) position = world;
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        /// <summary>
        /// Looks among direct children by exact name only; Unity's Find also follows paths such as
        /// "a/b".
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public Vector3 position
        {
            // Parent rotation and scale are ignored here, unlike Unity, which applies both.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Vector3 localEulerAngles
        {
            get => Normalize(localEuler);
            set => localEuler = value;
        }

        public Vector3 eulerAngles
        {
            // Angles are summed per axis; Unity composes rotations, so the two agree only for
            // turns about a single axis.
            get => Normalize(parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler);
            set => localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }

        private static Vector3 Normalize(Vector3 v) => new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z));
        private static float Wrap(float a) => ((a % 360f) + 360f) % 360f;

        /// <summary>
        /// Fixed world axes; Unity rotates these with the transform.
        /// </summary>
        public Vector3 up => Vector3.up;
        public Vector3 right => Vector3.right;
        public Vector3 forward => Vector3.forward;

        public void Translate(Vector3 translation) => localPosition += translation;
        public void Translate(Vector2 translation) => localPosition += (Vector3)translation;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>As Unity: the size is sizeDelta plus the anchors' share of the parent's rect.</summary>
        public Rect rect
        {
            get
            {
                var parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
                var size = sizeDelta + new Vector2((anchorMax.x - anchorMin.x) * parentSize.x, (anchorMax.y - anchorMin.y) * parentSize.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // A disabled Camera can be returned here; Unity's Camera.main takes only an
                // enabled one.
                foreach (var go in Engine.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c != null)
                        return c;
                return null;
            }
        }

        /// <summary>
        /// Returns the point unchanged; Unity projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Coroutine
    {
        internal bool done;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.PlayerLoop
{
    public struct Initialization { }
}
