// Part of the start (stands in for the Unity editor's scene data): small helpers the scene builders use to make objects.
using System;
using I2.Loc;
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
            Button button = go.AddComponent<Button>();
            go.AddComponent<Image>();
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        // A button with a label; a term is shown in the current language, as the scene's localize components would.
        public static Button TextButton(string name, Transform parent, string term, UnityAction onClick)
        {
            Button button = Button(name, parent, onClick);
            Label("Text", button.transform, term != null ? ScriptLocalization.Get(term) : string.Empty);
            return button;
        }

        // A blank placeholder of the art of that name.
        public static Sprite Art(string name)
        {
            return new Sprite { name = name };
        }

        // Blank clips named after the enum's members, in its order: the inspector's clip arrays are indexed by it.
        public static AudioClip[] Clips(Type names)
        {
            return Array.ConvertAll(Enum.GetNames(names), name => new AudioClip { name = name });
        }

        // The message box of both scenes: its click blocker and its content with title, message, icon, name field
        // and three buttons.
        public static MessageBox MessageBox(Transform parent, params Type[] components)
        {
            GameObject go = Ui("MessageBox", parent, components);
            MessageBox box = go.AddComponent<MessageBox>();
            IconSkin icons = go.AddComponent<IconSkin>();
            go.AddComponent<Fader>();
            icons.None = Art("None");
            icons.MessageBasic = Art("MessageBasic");
            icons.Heart = Art("Heart");
            icons.FlipCard = Art("FlipCard");
            icons.CheckMark = Art("CheckMark");
            icons.Male = Art("Male");
            icons.Female = Art("Female");

            Ui("ClickBlocker", go.transform, typeof(Image));
            RectTransform content = (RectTransform)Ui("MessageBox", go.transform, typeof(Image), typeof(Scaler)).transform;
            content.anchorMin = new Vector2(0.25f, 0.3f);
            content.anchorMax = new Vector2(0.75f, 0.7f);
            Label("Title", content);
            Label("Message", content);
            Ui("Icon", content, typeof(Image));
            Ui("NameInputField", content, typeof(Image), typeof(InputField)).GetComponent<InputField>().onEndEdit.AddListener(box.OnEndEdit);
            Transform buttons = Ui("Buttons", content).transform;
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                TextButton("Button " + i, buttons, null, () => box.OnButtonClicked(index));
            }
            return box;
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
