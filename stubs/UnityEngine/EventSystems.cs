// Part of the plain stand-in for the Unity engine: the event system, EventTrigger and event data; nothing dispatches pointer events but the host.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    // current is the scene's EventSystem, made on first use when the scene has none.
    public class EventSystem : MonoBehaviour
    {
        internal static EventSystem _current;
        private GameObject _selected;

        public static EventSystem current
        {
            get
            {
                if (_current == null)
                    _current = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> _triggers = new List<Entry>();

        public List<Entry> triggers
        {
            get { return _triggers; }
        }
    }
}
