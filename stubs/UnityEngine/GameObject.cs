// Part of the plain stand-in for the Unity engine: the GameObject, its components, activation and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _keep;

        public GameObject(string name)
            : this(name, Type.EmptyTypes)
        {
        }

        // A Transform type among the components (RectTransform) becomes the object's transform.
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _isAsset = Engine.AssetDepth > 0;
            Type transformType = typeof(Transform);
            foreach (Type t in components)
            {
                if (typeof(Transform).IsAssignableFrom(t))
                    transformType = t;
            }
            _transform = (Transform)Attach((Component)Activator.CreateInstance(transformType, true));
            Engine.Register(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t is not null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// This accepts any int, while Unity only takes layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            Engine.SetActive(this, value);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T found)
                    return found;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return FirstInChildren<T>(_transform, ParentActive, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return ComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren<T>(includeInactive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public static GameObject Find(string name)
        {
            return Engine.Find(name);
        }

        internal Component AddComponent(Type type)
        {
            // [RequireComponent] and [DisallowMultipleComponent] are never consulted here. Unity
            // adds the required components first and refuses a second disallowed one.
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb is not null && !_isAsset && activeInHierarchy)
                Engine.ActivateComponent(mb);
            return c;
        }

        internal Component Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        internal T[] ComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            AllInChildren(_transform, ParentActive, includeInactive, found);
            return found.ToArray();
        }

        internal T FirstInParent<T>()
        {
            for (Transform t = _transform; t is not null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy)
                    continue;
                T found = t._gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        private bool ParentActive
        {
            get { return _transform._parent is null || _transform._parent._gameObject.activeInHierarchy; }
        }

        private static T FirstInChildren<T>(Transform t, bool parentActive, bool includeInactive)
        {
            bool active = parentActive && t._gameObject._activeSelf;
            if (!active && !includeInactive)
                return default(T);
            T found = t._gameObject.GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in t._children)
            {
                found = FirstInChildren<T>(child, active, includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        private static void AllInChildren<T>(Transform t, bool parentActive, bool includeInactive, List<T> found)
        {
            bool active = parentActive && t._gameObject._activeSelf;
            if (!active && !includeInactive)
                return;
            foreach (Component c in t._gameObject._components)
            {
                if (c is T item)
                    found.Add(item);
            }
            foreach (Transform child in t._children)
                AllInChildren(child, active, includeInactive, found);
        }
    }
}
