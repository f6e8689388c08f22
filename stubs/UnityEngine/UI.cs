// Part of the plain stand-in for the Unity engine: the UI components and UnityEvents; values and events work, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added while a scene or prefab is built stand for the inspector's persistent ones:
    // Instantiate copies those, pointed at the copied objects, and drops the others.
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();
        private readonly List<bool> _persistent = new List<bool>();

        internal void AddCall(Delegate call, bool persistent)
        {
            _calls.Add(call);
            _persistent.Add(persistent);
        }

        internal void AddCall(Delegate call)
        {
            AddCall(call, Engine.Loading > 0 || Engine.AssetDepth > 0);
        }

        internal Delegate[] Calls
        {
            get { return _calls.ToArray(); }
        }

        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Cloner.Create(GetType());
            for (int i = 0; i < _calls.Count; i++)
            {
                if (!_persistent[i])
                    continue;
                Delegate call = _calls[i];
                object target;
                if (call.Target is Object && map.TryGetValue(call.Target, out target))
                    call = Delegate.CreateDelegate(call.GetType(), target, call.Method);
                copy.AddCall(call, true);
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Calls)
                ((UnityAction)call)();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls)
                ((UnityAction<T0>)call)(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [field: SerializeField]
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string _text = string.Empty;

        // As in Unity, null is kept as an empty text.
        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        [field: SerializeField]
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
    }

    /// <summary>
    /// Empty here; Unity's Shadow also holds settings such as effectColor and effectDistance.
    /// </summary>
    public class Shadow : MonoBehaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        [field: SerializeField]
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField]
        public bool interactable { get; set; } = true;

        public virtual void Select()
        {
            // No check is made here for a missing current EventSystem or one that is already
            // selecting, where Unity returns without selecting in both cases.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
        }
    }

    // Setting isOn to a new value fires onValueChanged.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool _isOn = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    // The value is kept between minValue and maxValue; a change fires onValueChanged.
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float _minValue;
        [SerializeField]
        private float _maxValue = 1f;
        [SerializeField]
        private float _value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                this.value = _value;
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                this.value = _value;
            }
        }

        public float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp(value, _minValue, _maxValue);
                if (_value == clamped)
                    return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField]
        private float _value;

        public float value
        {
            get { return _value; }
            // Setting the value fires nothing here, since this Scrollbar has no onValueChanged,
            // unlike Unity's, which fires it when the value changes.
            set { _value = Mathf.Clamp01(value); }
        }
    }

    // Setting text from code fires nothing; onEndEdit is for the host's typed input.
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string _text = string.Empty;

        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return _text; }
            // Null is stored as it is here, unlike Unity, which keeps a null text as an empty one.
            set { _text = value; }
        }
    }
}
