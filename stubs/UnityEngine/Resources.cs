// Part of the plain stand-in for the Unity engine: Resources, loading the assets under Resources/ next to the program (JSON prefabs and ScriptableObjects, text files as TextAssets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField]
        private string _text;

        internal TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }

    // <path>.json is a ScriptableObject {"type": T, field: value, ...} or a prefab {"name", "active",
    // "components": [{"type": T, field: value, ...}], "children": [...]}; .xml and .csv are TextAssets.
    // The first "type" names the class; a second one sets a field called type (Node.type).
    // A reference to an object is "@Path" (another asset) or, for a Sprite or Texture, a plain name (a blank
    // placeholder of that name).
    public static class Resources
    {
        /// <summary>
        /// Only these three extensions are ever looked for, and a .json file is always read as an
        /// object or a prefab; Unity also loads .txt, .bytes and other text files, and loads .json
        /// itself, as TextAssets.
        /// </summary>
        private static readonly string[] Extensions = { ".json", ".xml", ".csv" };
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            Object asset;
            if (_cache.TryGetValue(path, out asset))
                return asset;
            foreach (string extension in Extensions)
            {
                string file = Path.Combine(Root, path + extension);
                if (File.Exists(file))
                    return LoadFile(path, file);
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)As(Load(path), typeof(T));
        }

        // Every asset under the folder, its sub-folders included, that is a T.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
                return found.ToArray();
            var paths = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => Extensions.Contains(Path.GetExtension(f)))
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace(Path.DirectorySeparatorChar, '/'))
                .Distinct().OrderBy(p => p, StringComparer.Ordinal);
            foreach (string assetPath in paths)
            {
                T asset = (T)As(Load(assetPath), typeof(T));
                if (asset is not null)
                    found.Add(asset);
            }
            return found.ToArray();
        }

        // The asset itself if it is of that type, else (for a prefab) its first component of that type.
        private static Object As(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
                return asset;
            GameObject go = asset as GameObject;
            return go is not null ? go.GetComponent(type) : null;
        }

        private static Object LoadFile(string path, string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (Path.GetExtension(file) != ".json")
            {
                var textAsset = new TextAsset(File.ReadAllText(file));
                textAsset.name = name;
                _cache[path] = textAsset;
                return textAsset;
            }
            // Unity's Resources.Load gives null for what it cannot load, but here text that is not
            // valid JSON makes JsonDocument.Parse throw JsonException out of Load, and a "type"
            // that names no known class makes ResolveType throw InvalidOperationException.
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement root = document.RootElement;
                Engine.AssetDepth++;
                try
                {
                    if (!root.TryGetProperty("components", out _) && root.TryGetProperty("type", out JsonElement typeName))
                    {
                        Object asset = (Object)Cloner.Create(ResolveType(typeName.GetString()));
                        asset.name = name;
                        _cache[path] = asset;
                        SetMembers(asset, root);
                        return asset;
                    }
                    var built = new List<KeyValuePair<Component, JsonElement>>();
                    GameObject prefab = Build(root, name, null, built);
                    _cache[path] = prefab;
                    foreach (KeyValuePair<Component, JsonElement> pair in built)
                        SetMembers(pair.Key, pair.Value);
                    return prefab;
                }
                finally
                {
                    Engine.AssetDepth--;
                }
            }
        }

        private static GameObject Build(JsonElement element, string defaultName, Transform parent, List<KeyValuePair<Component, JsonElement>> built)
        {
            string name = element.TryGetProperty("name", out JsonElement nameElement) ? nameElement.GetString() : defaultName;
            var components = new List<KeyValuePair<Type, JsonElement>>();
            Type transformType = typeof(Transform);
            if (element.TryGetProperty("components", out JsonElement list))
            {
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    Type type = ResolveType(entry.EnumerateObject().First(p => p.Name == "type").Value.GetString());
                    components.Add(new KeyValuePair<Type, JsonElement>(type, entry));
                    if (typeof(Transform).IsAssignableFrom(type))
                        transformType = type;
                }
            }
            var go = new GameObject(name, transformType);
            if (element.TryGetProperty("active", out JsonElement active))
                go._activeSelf = active.GetBoolean();
            if (parent is not null)
                go._transform.SetParent(parent, false);
            foreach (KeyValuePair<Type, JsonElement> entry in components)
            {
                Component c = typeof(Transform).IsAssignableFrom(entry.Key) ? go._transform : go.AddComponent(entry.Key);
                built.Add(new KeyValuePair<Component, JsonElement>(c, entry.Value));
            }
            if (element.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                    Build(child, "GameObject", go._transform, built);
            }
            return go;
        }

        private static void SetMembers(object target, JsonElement element)
        {
            bool named = false;
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (property.Name == "type" && !named)
                {
                    named = true;
                    continue;
                }
                MemberInfo member = FindMember(target.GetType(), property.Name);
                FieldInfo field = member as FieldInfo;
                PropertyInfo setter = member as PropertyInfo;
                if (field != null)
                    field.SetValue(target, Convert(property.Value, field.FieldType));
                else if (setter != null)
                    setter.SetValue(target, Convert(property.Value, setter.PropertyType));
                else
                    Debug.LogWarning("Resources: " + target.GetType().Name + " has no field " + property.Name);
            }
            Cloner.FillEmpty(target);
        }

        // A field that Instantiate copies (public or [SerializeField], base classes included), else a public
        // settable property.
        private static MemberInfo FindMember(Type type, string name)
        {
            MemberInfo member = Cloner.SerializedFields(type).FirstOrDefault(f => f.Name == name);
            if (member == null)
                member = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == name && p.SetMethod != null && p.SetMethod.IsPublic);
            return member;
        }

        private static object Convert(JsonElement value, Type type)
        {
            if (type == typeof(string))
                return value.GetString();
            if (type == typeof(bool))
                return value.GetBoolean();
            if (type.IsEnum)
                return Enum.Parse(type, value.GetString());
            if (type.IsPrimitive)
                return System.Convert.ChangeType(value.GetDouble(), type);
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                JsonElement[] items = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Convert(items[i], elementType), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                    list.Add(Convert(item, elementType));
                return list;
            }
            return Reference(value.GetString(), type);
        }

        // Any other value is an object: a placeholder or an asset.
        private static object Reference(string text, Type type)
        {
            bool placeholder = type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type);
            if (placeholder && !text.StartsWith("@"))
                return Placeholder(text, type);
            Object asset = Load(text.StartsWith("@") ? text.Substring(1) : text);
            if (asset is null)
            {
                Debug.LogWarning("Resources: no asset " + text);
                return null;
            }
            return As(asset, type);
        }

        private static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Texture))
                type = typeof(Texture2D);
            string key = type.Name + ":" + name;
            Object placeholder;
            if (!_placeholders.TryGetValue(key, out placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                _placeholders[key] = placeholder;
            }
            return placeholder;
        }

        // The game's classes by name (global namespace), the engine's by short name.
        private static Type ResolveType(string name)
        {
            Type type;
            if (_types.TryGetValue(name, out type))
                return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name);
                if (type != null)
                    break;
            }
            type = type ?? typeof(Object).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsNested);
            if (type == null)
                throw new InvalidOperationException("Resources: unknown type " + name);
            _types[name] = type;
            return type;
        }
    }
}
