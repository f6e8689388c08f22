// Part of the start (stands in for the Unity player's input and screen): runs the typed commands, one a line,
// as the engine would pass the player's input to the game, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class Session
    {
        private readonly TextWriter _output;
        private bool _quit;

        public Session(TextWriter output)
        {
            _output = output;
            Scenes.Register();
            SceneManager.LoadScene(0);
            EngineHost.RunFrame();
        }

        // False once the run has ended (quit, or the game called Application.Quit).
        public bool Execute(string line)
        {
            line = line.Trim();
            if (_quit || EngineHost.QuitRequested)
                return false;
            if (line.Length == 0 || line.StartsWith("#"))
                return true;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "key":
                    Key(rest);
                    break;
                case "click":
                    Click(rest);
                    break;
                case "set":
                    Set(rest);
                    break;
                case "tap":
                    Tap(rest);
                    break;
                case "wait":
                    float seconds;
                    if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        EngineHost.RunFor(seconds);
                    else
                        Error("wait takes seconds: " + line);
                    break;
                case "show":
                    Show(rest);
                    break;
                case "quit":
                    _quit = true;
                    break;
                default:
                    Error("unknown command: " + line);
                    break;
            }
            return !_quit && !EngineHost.QuitRequested;
        }

        // Several keys joined by + are held together, e.g. LeftControl+LeftAlt+L.
        private void Key(string names)
        {
            foreach (string name in names.Split('+'))
            {
                KeyCode key;
                if (!Enum.TryParse(name, true, out key) || int.TryParse(name, out _))
                {
                    Error("unknown key: " + name);
                    return;
                }
                EngineHost.PressKey(key);
            }
            EngineHost.RunFrame();
        }

        private void Click(string path)
        {
            GameObject go = Find(path);
            if (go == null)
                return;
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            Selectable selectable = go.GetComponent<Selectable>();
            if (button == null && toggle == null && trigger == null)
            {
                Error("nothing to click at " + path);
                return;
            }
            // Only this flag is checked here. Unity's Button and Toggle also ignore a click when
            // the component is disabled or when an enclosing CanvasGroup turns interaction off.
            if (selectable != null && !selectable.interactable)
            {
                Error("not interactable: " + path);
                return;
            }
            Run(() =>
            {
                if (button != null)
                    button.onClick.Invoke();
                if (toggle != null)
                    toggle.isOn = !toggle.isOn;
                if (trigger != null)
                {
                    // Each matching entry gets a plain BaseEventData, and a click also fires the
                    // PointerDown entries with no PointerUp. Unity's EventTrigger hands pointer
                    // entries a PointerEventData, so a listener that casts its argument to that
                    // type fails here.
                    foreach (EventTrigger.Entry entry in trigger.triggers.ToArray())
                    {
                        if (entry.eventID == EventTriggerType.PointerClick || entry.eventID == EventTriggerType.PointerDown)
                            entry.callback.Invoke(new BaseEventData(EventSystem.current));
                    }
                }
            });
            EngineHost.RunFrame();
        }

        private void Set(string rest)
        {
            int space = rest.LastIndexOf(' ');
            if (space < 0)
            {
                Error("set takes a path and a value: " + rest);
                return;
            }
            string path = rest.Substring(0, space).Trim();
            string text = rest.Substring(space + 1);
            GameObject go = Find(path);
            if (go == null)
                return;
            Slider slider = go.GetComponent<Slider>();
            Toggle toggle = go.GetComponent<Toggle>();
            float number;
            bool on;
            if (slider != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                Run(() => slider.value = number);
            else if (toggle != null && bool.TryParse(text, out on))
                Run(() => toggle.isOn = on);
            else
            {
                Error("no Slider or Toggle to set to " + text + " at " + path);
                return;
            }
            EngineHost.RunFrame();
        }

        private void Tap(string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                Error("tap takes X Y: " + rest);
                return;
            }
            Camera camera = Camera.main;
            if (camera == null)
            {
                Error("no camera to tap through");
                return;
            }
            EngineHost.SetMousePosition(camera.WorldToScreenPoint(new Vector3(x, y, 0f)));
            EngineHost.PressMouseButton(0);
            EngineHost.RunFrame();
        }

        private void Show(string path)
        {
            if (path.Length == 0)
            {
                foreach (GameObject root in EngineHost.SceneRoots)
                    Print(root.transform, 0);
                return;
            }
            GameObject go = Find(path);
            if (go != null)
                Print(go.transform, 0);
        }

        private void Print(Transform t, int depth)
        {
            GameObject go = t.gameObject;
            SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
            // A sprite renderer that draws nothing and holds nothing is left out.
            if (spriteRenderer != null && (spriteRenderer.sprite == null || !spriteRenderer.enabled) && t.childCount == 0)
                return;
            var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled)
                line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            Image image = go.GetComponent<Image>();
            Sprite sprite = spriteRenderer != null ? spriteRenderer.sprite : image != null && image.enabled ? image.sprite : null;
            if (sprite != null)
                line.Append(" sprite:").Append(sprite.name);
            if (!(t is RectTransform))
                line.Append(" at ").Append(Number(t.position.x)).Append(',').Append(Number(t.position.y));
            Slider slider = go.GetComponent<Slider>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (go.GetComponent<Button>() != null)
                line.Append(" [Button]");
            if (toggle != null)
                line.Append(toggle.isOn ? " [Toggle on]" : " [Toggle off]");
            if (slider != null)
                line.Append(" [Slider ").Append(Number(slider.value)).Append(']');
            _output.WriteLine(line);
            foreach (Transform child in t)
            {
                if (child.gameObject.activeSelf)
                    Print(child, depth + 1);
            }
        }

        // The active object at PATH: names from a scene root joined by '/'; among same-named active siblings the first,
        // or the one NAME[i] counts to from 0.
        private GameObject Find(string path)
        {
            string[] names = path.Split('/');
            List<Transform> candidates = new List<Transform>();
            foreach (GameObject root in EngineHost.SceneRoots)
                candidates.Add(root.transform);
            Transform found = null;
            foreach (string part in names)
            {
                string name = part;
                int index = 0;
                int open = part.LastIndexOf('[');
                if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index))
                    name = part.Substring(0, open);
                found = null;
                foreach (Transform candidate in candidates)
                {
                    if (candidate.gameObject.activeSelf && candidate.name == name && index-- == 0)
                    {
                        found = candidate;
                        break;
                    }
                }
                if (found == null)
                {
                    Error("no active object at " + path);
                    return null;
                }
                candidates.Clear();
                foreach (Transform child in found)
                    candidates.Add(child);
            }
            return found.gameObject;
        }

        // As in Unity, an exception in an event's listener is logged and the frame goes on.
        private static void Run(Action action)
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

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private void Error(string message)
        {
            _output.WriteLine("Error: " + message);
        }
    }
}
