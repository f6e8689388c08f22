// Part of the plain stand-in for the Unity engine: Object identity and fake null, Instantiate as a serialized-field copy, Destroy, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal string _name = string.Empty;
        internal bool _destroyed;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c is null || c._gameObject is null ? _name : c._gameObject._name;
            }
            set
            {
                Component c = this as Component;
                if (c is null || c._gameObject is null)
                    _name = value;
                else
                    c._gameObject._name = value;
            }
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null && other != null)
                return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override string ToString()
        {
            return _destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        private static bool CompareBaseObjects(Object x, Object y)
        {
            if (x is null)
                return y is null || y._destroyed;
            if (y is null)
                return x._destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return exists is not null && !exists._destroyed;
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            // A child object's call marks the root of its hierarchy here. Unity accepts only root
            // GameObjects, or components on them, and warns otherwise.
            if (go is not null)
                go._transform.root._gameObject._keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.FindObjectOfType<T>();
        }
    }

    public class ScriptableObject : Object
    {
    }

    // Instantiate: new instances (constructors run), then the serialized fields are copied, with references
    // to objects inside the copied tree pointed at their copies.
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original)
        {
            if (original is null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject go = original as GameObject ?? (original as Component)?._gameObject;
            if (go is not null)
            {
                var sources = new List<Component>();
                GameObject copy = CloneTree(go, null, map, sources);
                copy._name = go._name + "(Clone)";
                foreach (Component source in sources)
                    CopyFields(source, map[source], map);
                Engine.Instantiated(copy);
                return (Object)map[original];
            }
            Object clone = (Object)Create(original.GetType());
            map[original] = clone;
            CopyFields(original, clone, map);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source._name, source._transform.GetType());
            copy._activeSelf = source._activeSelf;
            copy.layer = source.layer;
            if (parent is not null)
            {
                copy._transform._parent = parent;
                parent._children.Add(copy._transform);
            }
            map[source] = copy;
            foreach (Component c in source._components)
            {
                Component cc = c is Transform ? copy._transform : copy.Attach((Component)Create(c.GetType()));
                map[c] = cc;
                sources.Add(c);
            }
            foreach (Transform child in source._transform._children)
                CloneTree(child._gameObject, copy._transform, map, sources);
            return copy;
        }

        internal static object Create(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            FillEmpty(target);
        }

        // As Unity's serializer does, an array or List field left null comes back empty.
        internal static void FillEmpty(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                // Only arrays and Lists are filled. A null field of a plain serializable class
                // stays null here, whereas Unity's serializer gives such a field a new instance.
                if (f.GetValue(target) == null && typeof(IList).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (value is Object)
                return value;
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                return arrayCopy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = listCopy;
                foreach (object item in list)
                    listCopy.Add(CopyValue(item, map));
                return listCopy;
            }
            UnityEventBase unityEvent = value as UnityEventBase;
            if (unityEvent != null)
                return unityEvent.CloneFor(map);
            object copy = Create(value.GetType());
            // Recording the copy in the map makes two fields that shared one plain object share
            // one copy. Unity's serializer stores such objects inline, so each field would get its
            // own copy.
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }

        // Unity's rule: public or [SerializeField] instance fields, not readonly or [NonSerialized], of a type Unity keeps.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (_fields.TryGetValue(type, out fields))
                return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        continue;
                    if (IsSerializable(f.FieldType))
                        list.Add(f);
                }
            }
            fields = list.ToArray();
            _fields[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type t)
        {
            // Any value type passes this check, including decimal or Nullable. Unity only
            // serializes primitives, enums, its own structs and [Serializable] structs.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
                return true;
            // Nested collections pass here. For example, int[][] and List<List<int>> are accepted
            // because their element types pass, while Unity serializes neither.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            // The [Serializable] attribute is not checked. Unity skips custom classes that lack
            // it.
            return t.IsClass && !t.IsAbstract && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(IEnumerable).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
