// Part of the plain stand-in for the Unity engine: the frame loop, messages, coroutines, scene loading and the host API; Time, Screen, Application, Debug, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // What the start (stubs/UnityPlayer) and the tests call; not part of Unity.
    public static class EngineHost
    {
        public static void RegisterScene(int buildIndex, Action build)
        {
            Engine.Scenes[buildIndex] = build;
        }

        public static void RunFrame()
        {
            Engine.RunFrame();
        }

        // Frames for that much game time at 30 frames a second, counted unscaled so waits end even at timeScale 0.
        public static void RunFor(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                Engine.RunFrame();
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void PressMouseButton(int button)
        {
            Input.PressButton(button);
        }

        public static void SetMousePosition(Vector3 screenPosition)
        {
            Input.MoveMouse(screenPosition);
        }

        public static bool QuitRequested
        {
            get { return Engine.QuitRequested; }
        }

        public static List<GameObject> SceneRoots
        {
            get { return Engine.SceneRoots(); }
        }

        public static void SetSeed(int seed)
        {
            Random.Seed(seed);
        }

        // Objects created inside build are assets, like a prefab file: outside the scene, sent no messages.
        public static GameObject CreatePrefab(Func<GameObject> build)
        {
            Engine.AssetDepth++;
            try
            {
                return build();
            }
            finally
            {
                Engine.AssetDepth--;
            }
        }

        public static void Reset()
        {
            Engine.Reset();
        }
    }

    internal static class Engine
    {
        internal const float FrameStep = 1f / 30f;
        private const double TimeEpsilon = 1e-5;

        internal static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Camera> Cameras = new List<Camera>();
        internal static int AssetDepth;
        internal static int Loading;
        internal static int ActiveScene = -1;
        internal static int FrameCount;
        internal static double Time;
        internal static float DeltaTime;
        internal static float TimeScale = 1f;
        internal static bool QuitRequested;

        private static readonly List<MonoBehaviour> _deferred = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _updatables = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> _timedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, Messages> _messages = new Dictionary<Type, Messages>();
        private static int _pendingScene = -1;
        private static AsyncOperation _pendingOperation;
        private static bool _destroyedSome;

        private sealed class Messages
        {
            /// <summary>
            /// Only these seven messages are looked up and sent; Unity also sends FixedUpdate,
            /// OnApplicationQuit, collision, trigger and other messages, and none of those ever
            /// arrive here.
            /// </summary>
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        // The most-derived declaration of each message, private or not, found once per type.
        private static Messages MessagesOf(Type type)
        {
            Messages m;
            if (!_messages.TryGetValue(type, out m))
            {
                m = new Messages
                {
                    Awake = FindMessage(type, "Awake"),
                    OnEnable = FindMessage(type, "OnEnable"),
                    Start = FindMessage(type, "Start"),
                    Update = FindMessage(type, "Update"),
                    LateUpdate = FindMessage(type, "LateUpdate"),
                    OnDisable = FindMessage(type, "OnDisable"),
                    OnDestroy = FindMessage(type, "OnDestroy")
                };
                _messages[type] = m;
            }
            return m;
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                    return method;
            }
            return null;
        }

        // As in Unity, an exception in a message is logged and the frame goes on.
        private static void Send(MonoBehaviour mb, MethodInfo method)
        {
            if (method == null)
                return;
            try
            {
                method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
            }
        }

        private static void Call(MonoBehaviour mb, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
            }
        }

        internal static void Register(GameObject go)
        {
            if (!go._isAsset)
                SceneObjects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            Camera camera = c as Camera;
            if (camera is not null && !c._gameObject._isAsset)
                Cameras.Add(camera);
        }

        // Awake once, when first active (deferred while a scene builds), then OnEnable if enabled.
        internal static void ActivateComponent(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._live)
                return;
            if (!mb._awoken)
            {
                if (Loading > 0)
                {
                    _deferred.Add(mb);
                    return;
                }
                Messages m = MessagesOf(mb.GetType());
                mb._awoken = true;
                if (m.Update != null)
                    mb._update = (Action)m.Update.CreateDelegate(typeof(Action), mb);
                if (m.LateUpdate != null)
                    mb._lateUpdate = (Action)m.LateUpdate.CreateDelegate(typeof(Action), mb);
                if (mb._update != null || mb._lateUpdate != null)
                    _updatables.Add(mb);
                mb._live = mb.enabled;
                Send(mb, m.Awake);
                if (mb._live && !mb._destroyed)
                    Enabled(mb);
                return;
            }
            if (!mb.enabled)
                return;
            mb._live = true;
            Enabled(mb);
        }

        private static void Enabled(MonoBehaviour mb)
        {
            if (!mb._started && !mb._queuedStart)
            {
                mb._queuedStart = true;
                _pendingStart.Add(mb);
            }
            Send(mb, MessagesOf(mb.GetType()).OnEnable);
        }

        private static void DeactivateComponent(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            Disable(mb);
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb._live)
                return;
            mb._live = false;
            Send(mb, MessagesOf(mb.GetType()).OnDisable);
        }

        // Disabling a behaviour sends OnDisable but, as in Unity, leaves its coroutines running.
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb._awoken || mb._gameObject._isAsset || !mb._gameObject.activeInHierarchy)
                return;
            if (mb.enabled)
                ActivateComponent(mb);
            else
                Disable(mb);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go._activeSelf == value)
                return;
            bool wasActive = go.activeInHierarchy;
            go._activeSelf = value;
            HierarchyChanged(go, wasActive);
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (go._isAsset || go._destroyed)
                return;
            bool active = go.activeInHierarchy;
            if (active && !wasActive)
                SendActivate(go);
            else if (!active && wasActive)
                SendDeactivate(go);
        }

        private static void SendActivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb is null)
                    continue;
                if (!go.activeInHierarchy)
                    return;
                ActivateComponent(mb);
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject._activeSelf && child._gameObject.activeInHierarchy)
                    SendActivate(child._gameObject);
            }
        }

        private static void SendDeactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb is not null)
                    DeactivateComponent(mb);
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                    SendDeactivate(child._gameObject);
            }
        }

        internal static void Instantiated(GameObject copy)
        {
            if (!copy._isAsset && copy._activeSelf)
                SendActivate(copy);
        }

        /// <summary>
        /// The name is compared whole, so a path such as parent/child, which Unity's
        /// GameObject.Find follows through the hierarchy, matches only an object with that literal
        /// name.
        /// </summary>
        internal static GameObject Find(string name)
        {
            foreach (GameObject go in SceneObjects)
            {
                if (!go._destroyed && go._name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in SceneObjects)
            {
                if (go._destroyed || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go._components)
                {
                    if (c is T found)
                        return found;
                }
            }
            return null;
        }

        internal static List<GameObject> SceneRoots()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in SceneObjects)
            {
                if (!go._destroyed && go._activeSelf && go._transform._parent is null)
                    roots.Add(go);
            }
            return roots;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj._destroyed)
                return;
            if (t > 0f)
                _timedDestroy.Add(new KeyValuePair<Object, double>(obj, Time + t));
            else
                _pendingDestroy.Add(obj);
        }

        // OnDisable for what was enabled, OnDestroy for what had its Awake, then the object compares equal to null.
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed)
                return;
            _destroyedSome = true;
            GameObject go = obj as GameObject;
            if (go is not null)
            {
                if (!go._isAsset && go.activeInHierarchy)
                    SendDeactivate(go);
                SendDestroy(go);
                if (go._transform._parent is not null)
                    go._transform._parent._children.Remove(go._transform);
                go._transform._parent = null;
                MarkDestroyed(go);
                return;
            }
            Component c = obj as Component;
            if (c is null)
            {
                obj._destroyed = true;
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb is not null)
            {
                DeactivateComponent(mb);
                if (mb._awoken)
                    Send(mb, MessagesOf(mb.GetType()).OnDestroy);
            }
            c._gameObject._components.RemoveAll(x => ReferenceEquals(x, c));
            c._destroyed = true;
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb is not null && mb._awoken && !mb._destroyed)
                    Send(mb, MessagesOf(mb.GetType()).OnDestroy);
            }
            foreach (Transform child in go._transform._children.ToArray())
                SendDestroy(child._gameObject);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components)
            {
                c._destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb is not null)
                    StopCoroutines(mb);
            }
            foreach (Transform child in go._transform._children)
                MarkDestroyed(child._gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (mb._destroyed || mb._gameObject._isAsset || !mb._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine);
            if (mb._coroutines == null)
                mb._coroutines = new List<Coroutine>();
            mb._coroutines.Add(co);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (!co._done)
                Finish(co, false);
        }

        private static void StopCoroutines(MonoBehaviour mb)
        {
            if (mb._coroutines == null || mb._coroutines.Count == 0)
                return;
            foreach (Coroutine co in mb._coroutines.ToArray())
                StopCoroutine(co);
        }

        // Runs a coroutine to its next yield; a yielded IEnumerator runs at once as a sub-coroutine.
        private static void Step(Coroutine co)
        {
            while (!co._done)
            {
                IEnumerator top = co._stack[co._stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co._owner);
                    Finish(co, false);
                    return;
                }
                if (co._done)
                    return;
                if (!moved)
                {
                    co._stack.RemoveAt(co._stack.Count - 1);
                    if (co._stack.Count == 0)
                    {
                        Finish(co, true);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co._stack.Add(nested);
                    continue;
                }
                co._yieldFrame = FrameCount;
                WaitForSeconds seconds = yielded as WaitForSeconds;
                Coroutine other = yielded as Coroutine;
                if (seconds != null)
                {
                    co._wait = CoroutineWait.Seconds;
                    co._resumeTime = Time + seconds._seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    co._wait = CoroutineWait.EndOfFrame;
                }
                else if (other != null && !other._done)
                {
                    co._wait = CoroutineWait.Coroutine;
                    if (other._waiters == null)
                        other._waiters = new List<Coroutine>();
                    other._waiters.Add(co);
                }
                else
                {
                    co._wait = CoroutineWait.Frame;
                }
                return;
            }
        }

        // A coroutine waiting on this one resumes at once when it ends, or at the next resume point when it is stopped.
        private static void Finish(Coroutine co, bool completed)
        {
            co._done = true;
            co._owner._coroutines?.Remove(co);
            List<Coroutine> waiters = co._waiters;
            co._waiters = null;
            if (waiters == null)
                return;
            foreach (Coroutine waiter in waiters)
            {
                if (waiter._done)
                    continue;
                if (completed)
                    Step(waiter);
                else
                    waiter._wait = CoroutineWait.Ready;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            int count = _coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = _coroutines[i];
                if (co._done)
                    continue;
                bool ready;
                switch (co._wait)
                {
                    case CoroutineWait.EndOfFrame:
                        ready = endOfFrame;
                        break;
                    case CoroutineWait.Frame:
                        ready = !endOfFrame && FrameCount > co._yieldFrame;
                        break;
                    case CoroutineWait.Seconds:
                        ready = !endOfFrame && FrameCount > co._yieldFrame && Time >= co._resumeTime - TimeEpsilon;
                        break;
                    case CoroutineWait.Ready:
                        ready = !endOfFrame;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                    Step(co);
            }
        }

        internal static void RequestScene(int buildIndex)
        {
            _pendingScene = buildIndex;
        }

        internal static AsyncOperation RequestSceneAsync(int buildIndex)
        {
            _pendingOperation = new AsyncOperation { _sceneBuildIndex = buildIndex };
            return _pendingOperation;
        }

        // The async load reports progress over three frames (0.3, 0.6, 0.9) and loads on the fourth.
        private static void ProcessSceneLoads()
        {
            if (_pendingOperation != null)
            {
                AsyncOperation operation = _pendingOperation;
                operation._frames++;
                if (operation.isDone)
                {
                    _pendingOperation = null;
                    LoadScene(operation._sceneBuildIndex);
                }
            }
            if (_pendingScene >= 0)
            {
                int index = _pendingScene;
                _pendingScene = -1;
                LoadScene(index);
            }
        }

        // Destroys what is not kept, then runs the registered builder; Awake/OnEnable follow once the build is done.
        private static void LoadScene(int buildIndex)
        {
            Action build;
            if (!Scenes.TryGetValue(buildIndex, out build))
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in SceneObjects.ToArray())
            {
                if (!go._destroyed && !go._keep && go._transform._parent is null)
                    DestroyNow(go);
            }
            Compact();
            ActiveScene = buildIndex;
            Loading++;
            try
            {
                build();
            }
            finally
            {
                Loading--;
            }
            for (int i = 0; i < _deferred.Count; i++)
            {
                MonoBehaviour mb = _deferred[i];
                if (!mb._destroyed && !mb._awoken && mb._gameObject.activeInHierarchy)
                    ActivateComponent(mb);
            }
            _deferred.Clear();
        }

        internal static void RunFrame()
        {
            ProcessSceneLoads();
            FrameCount++;
            // Every frame advances by the same 1/30 second times timeScale (at timeScale 0.5,
            // deltaTime is 1/60), whereas Unity measures how long the last frame really took.
            DeltaTime = FrameStep * TimeScale;
            Time += DeltaTime;
            RunStarts();
            RunUpdates(false);
            ResumeCoroutines(false);
            RunUpdates(true);
            ResumeCoroutines(true);
            ProcessDestroys();
            Input.Clear();
            Compact();
        }

        private static void RunStarts()
        {
            for (int i = 0; i < _pendingStart.Count; i++)
            {
                MonoBehaviour mb = _pendingStart[i];
                mb._queuedStart = false;
                if (mb._destroyed || mb._started || !mb._live)
                    continue;
                mb._started = true;
                // A Start declared as returning IEnumerator does nothing here, because Invoke only
                // creates the iterator and Send drops it; Unity runs such a Start as a coroutine.
                Send(mb, MessagesOf(mb.GetType()).Start);
            }
            _pendingStart.Clear();
        }

        private static void RunUpdates(bool late)
        {
            int count = _updatables.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = _updatables[i];
                Action action = late ? mb._lateUpdate : mb._update;
                if (action != null && mb._live && mb._started && !mb._destroyed)
                    Call(mb, action);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = 0; i < _timedDestroy.Count; i++)
            {
                if (_timedDestroy[i].Value <= Time + TimeEpsilon)
                {
                    _pendingDestroy.Add(_timedDestroy[i].Key);
                    _timedDestroy.RemoveAt(i--);
                }
            }
            while (_pendingDestroy.Count > 0)
            {
                Object[] batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (Object obj in batch)
                    DestroyNow(obj);
            }
        }

        private static void Compact()
        {
            _coroutines.RemoveAll(co => co._done);
            if (!_destroyedSome)
                return;
            _destroyedSome = false;
            SceneObjects.RemoveAll(go => go._destroyed);
            _updatables.RemoveAll(mb => mb._destroyed);
            Cameras.RemoveAll(c => c._destroyed);
        }

        // Between games: every object goes (without messages), time, input and pending work are cleared.
        internal static void Reset()
        {
            _coroutines.Clear();
            foreach (GameObject go in SceneObjects)
            {
                if (!go._destroyed)
                    MarkDestroyed(go);
            }
            SceneObjects.Clear();
            Cameras.Clear();
            _deferred.Clear();
            _pendingStart.Clear();
            _updatables.Clear();
            _pendingDestroy.Clear();
            _timedDestroy.Clear();
            _pendingScene = -1;
            _pendingOperation = null;
            ActiveScene = -1;
            AssetDepth = 0;
            Loading = 0;
            FrameCount = 0;
            Time = 0;
            DeltaTime = 0f;
            TimeScale = 1f;
            QuitRequested = false;
            Input.Clear();
            Random.Reset();
            PlayerPrefs.Unload();
            EventSystem._current = null;
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.Time; }
        }

        public static float deltaTime
        {
            get { return Engine.DeltaTime; }
        }

        public static float timeScale
        {
            get { return Engine.TimeScale; }
            set { Engine.TimeScale = value; }
        }

        public static float realtimeSinceStartup
        {
            // Counts frames at 1/30 second each, so like Unity's it ignores timeScale, but it has
            // no tie to the wall clock: 90 frames give 3 seconds however long they really took.
            get { return Engine.FrameCount * Engine.FrameStep; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 by 720, whereas Unity reports the real window or screen size; Camera's
        /// aspect and its screen conversions use these numbers.
        /// </summary>
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class Application
    {
        // The folder named by GAME_DATA_PATH, else data/ under the working directory; created if missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// isEditor and isMobilePlatform are fixed at false, whereas Unity reports the platform the
        /// player actually runs on.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static void OpenURL(string url)
        {
            // Only prints the address to standard output; Unity opens it in the system's browser.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only raises a flag: frames keep running until the host reads QuitRequested (RunFor
            // stops at once), whereas Unity shuts the player down.
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always true, whereas Unity gives true only in development builds and in the editor.
            get { return true; }
        }

        public static void Log(object message)
        {
            // Every log line goes to standard output, prefixed with Warning:, Error: or Exception:
            // by the other methods, rather than to Unity's console and player log.
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        /// <summary>
        /// The context object is dropped here and in LogException; Unity uses it to link the
        /// console entry to that object.
        /// </summary>
        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    // Kept in PlayerPrefs.txt in the data folder (as it is at the first use after a reset), one "kind<TAB>key<TAB>value" line each, written on every Set.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, object> _values;
        private static string _file;

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        internal static void Unload()
        {
            _values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _file = Path.Combine(Application.persistentDataPath, FileName);
                    _values = new Dictionary<string, object>();
                    if (File.Exists(_file))
                    {
                        foreach (string line in File.ReadAllLines(_file))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                                continue;
                            string key = Unescape(parts[1]);
                            string text = Unescape(parts[2]);
                            if (parts[0] == "f")
                                _values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                            else if (parts[0] == "i")
                                _values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                            else
                                _values[key] = text;
                        }
                    }
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            var text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in _values)
            {
                string kind = pair.Value is float ? "f" : pair.Value is int ? "i" : "s";
                string valueText = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(valueText)).Append('\n');
            }
            File.WriteAllText(_file, text.ToString());
        }

        private static string Escape(string s)
        {
            return (s ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    result.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                result.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return result.ToString();
        }
    }
}
