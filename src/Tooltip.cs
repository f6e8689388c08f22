/*
 * Opens the shared TooltipWindow with this object's text, at this object's world position. It
 * registers listeners on an EventTrigger, adding one if the object has none. On mobile a pointer
 * press opens the tooltip; elsewhere pointer enter opens it and pointer exit closes it.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    public string Text;
    public bool TextIsLocKey;

    EventTrigger _eventTrigger;

    public float XOffset;

    void Awake()
    {
        _eventTrigger = GetComponent<EventTrigger>();

        if(_eventTrigger == null)
        {
            _eventTrigger = gameObject.AddComponent<EventTrigger>();
        }

        // Mobile registers only PointerDown and no exit handler; closing is left to
        // TooltipWindow.Update, which reacts to any tap.
        if (GameControl.IsMobile)
        {
            EventTrigger.Entry touchEntry = new EventTrigger.Entry();
            touchEntry.eventID = EventTriggerType.PointerDown;
            touchEntry.callback = new EventTrigger.TriggerEvent();
            touchEntry.callback.AddListener (OnPointerDown);
            _eventTrigger.triggers.Add (touchEntry);
        }
        else
        {
            EventTrigger.Entry pointerEnterEntry = new EventTrigger.Entry();
            pointerEnterEntry.eventID = EventTriggerType.PointerEnter;
            pointerEnterEntry.callback = new EventTrigger.TriggerEvent();
            pointerEnterEntry.callback.AddListener(OnPointerDown);
            _eventTrigger.triggers.Add(pointerEnterEntry);

            EventTrigger.Entry pointerExitEntry = new EventTrigger.Entry();
            pointerExitEntry.eventID = EventTriggerType.PointerExit;
            pointerExitEntry.callback = new EventTrigger.TriggerEvent();
            pointerExitEntry.callback.AddListener(OnPointerExit);
            _eventTrigger.triggers.Add(pointerExitEntry);
        }

    }

    /// <summary>
    /// Unity message for clicks on this object's collider, giving a second way to open the tooltip
    /// besides the EventTrigger entries.
    /// </summary>
    void OnMouseDown ()
    {
        Open();
    }

    public void OnPointerDown(BaseEventData data)
    {
        Open();
    }

    public void OnPointerExit(BaseEventData data)
    {
        TooltipWindow.Close();
    }

    void Open()
    {
        // A null or empty Text opens nothing, so no empty window appears.
        if(!string.IsNullOrEmpty(Text))
        {
            string locText = Text;
            if(TextIsLocKey)
            {
                locText = I2.Loc.ScriptLocalization.Get(Text);
            }

            // XOffset is passed through and applied after the window has been fitted to the
            // screen.
            TooltipWindow.Open(transform.position, locText, XOffset);
        }
    }
}
