// Part of the start (stands in for the Unity editor's scene data): small helpers the scene builders use to make objects.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class SceneKit
    {
        // A scene (or prefab) object under parent, with the given components added in order.
        public static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        // A UI object: its transform is a RectTransform.
        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            Array.Copy(components, 0, all, 1, components.Length);
            return Obj(name, parent, all);
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            T found = go.GetComponent<T>();
            return found != null ? found : go.AddComponent<T>();
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        // A button whose inspector-wired listener is onClick.
        public static Button Button(string name, Transform parent, UnityAction onClick, params Type[] components)
        {
            GameObject go = Ui(name, parent, components);
            Button button = Add<Button>(go);
            Add<Image>(go);
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // Objects made inside build are a prefab: an asset outside the scene, copied by Instantiate.
        public static GameObject Prefab(Func<GameObject> build)
        {
            return EngineHost.CreatePrefab(build);
        }
    }
}
