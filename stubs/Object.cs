// Stand-in for the Unity engine: objects, components, the transform hierarchy, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only GameObjects can be cloned in this stub: a component passed as original becomes
            // null, and Clone then throws a NullReferenceException when it reads the name. Unity
            // instead clones the component's whole GameObject and returns the copy of that
            // component.
            GameObject clone = Clone(original as GameObject, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone as T;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original as GameObject, parent) as T;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(original, map);
            clone.name = original.name + "(Clone)";
            // References into the original hierarchy are pointed at their clones.
            foreach (Component copy in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // A field holding a List keeps the original's list object in this stub,
                        // whereas Unity gives the clone its own copy of a serialized list.
                        object value = field.GetValue(copy);
                        if (value is Object o && map.TryGetValue(o, out Object mapped))
                            field.SetValue(copy, mapped);
                        else if (value is Array array && field.FieldType.IsArray)
                        {
                            Array copied = (Array)array.Clone();
                            for (int i = 0; i < copied.Length; i++)
                                if (copied.GetValue(i) is Object item && map.TryGetValue(item, out Object mappedItem))
                                    copied.SetValue(mappedItem, i);
                            field.SetValue(copy, copied);
                        }
                    }
                }
            }
            clone.transform.SetParent(parent, false);
            return clone;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original, map);
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            // Destroying a component, or any object but a GameObject, does nothing in this stub,
            // whereas Unity removes the component.
            if (obj is GameObject go)
                EngineHost.destroys.Add((go, Time.time + t));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return EngineHost.ActiveObjects().SelectMany(go => go.components).OfType<T>()
                .FirstOrDefault(c => !(c is Behaviour b) || b.enabled);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public int layer;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            EngineHost.roots.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                Attach((Component)Activator.CreateInstance(type));
        }

        internal GameObject(GameObject original, Dictionary<Object, Object> map)
        {
            name = original.name;
            layer = original.layer;
            active = original.active;
            map[original] = this;
            foreach (Component component in original.components)
                map[component] = Attach(component.CloneFor(this));
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            // Deactivating an object ends the coroutines of everything under it.
            if (!value)
                foreach (MonoBehaviour behaviour in GetComponentsInTree<MonoBehaviour>())
                    behaviour.StopAllCoroutines();
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            return transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        internal IEnumerable<T> GetComponentsInTree<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInTree<T>()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        /// <summary>
        /// MemberwiseClone copies every field, private and unserialized ones too, whereas Unity's
        /// Instantiate carries over only serialized fields and leaves the rest at their initial
        /// values.
        /// </summary>
        internal virtual Component CloneFor(GameObject owner) => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parent != null) parent.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else EngineHost.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// A child by name, or a path of names joined by '/'; inactive children are found too.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null) return null;
            }
            return found;
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Transform)base.CloneFor(owner);
            copy.children = new List<Transform>();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
