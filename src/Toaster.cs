/*
 * Shows notification toasts one at a time on a sliding panel. Show packs the fields into a
 * ToastInfo, drops it if it matches the toast currently visible, and otherwise enqueues it.
 * ShowTopToast dequeues a toast and starts DoShowToast only while no coroutine handle is held.
 * DoShowToast fills the title, description, icon and checkmark, slides the panel open, waits
 * OpenDuration seconds and slides it closed. When the panel reports it has closed, OnOpenChanged
 * clears the handle and starts the next toast, so the queue drains in first-in, first-out order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Toaster : MonoBehaviour
{
    public struct ToastInfo
    {
        public string title;
        public string description;
        public Sprite icon;
        public string iconText;
        public bool showCheckmark;
    };

    Queue<ToastInfo> _pendingToasts;
    /// <summary>
    /// Acts as the busy flag for the queue. It is cleared only when the panel reports closing, not
    /// when DoShowToast finishes.
    /// </summary>
    Coroutine _showToastCoroutine;

    Text _titleText;
    Text _descriptionText;
    Image _iconImage;
    Text _iconText;
    Image _checkmark;
    Image _background;

    Color _baseColor;

    public SlidingPanel SlidingPanel
    {
        get; private set;
    }

    public float OpenDuration = 2.5f;

    public Color _completedColor = Color.cyan;

    /// <summary>
    /// Requires children named Title_Text, Description_Text, Icon (with a Text below it) and
    /// CheckMark, plus a SlidingPanel and an Image on this object. If any of these is missing, the
    /// chained GetComponent calls throw.
    /// </summary>
    void Awake()
    {
        _pendingToasts = new Queue<ToastInfo>();

        SlidingPanel = GetComponent<SlidingPanel>();
        SlidingPanel.OpenChanged += OnOpenChanged;

        _titleText = transform.Find("Title_Text").GetComponent<Text>();
        _descriptionText = transform.Find("Description_Text").GetComponent<Text>();

        _iconImage = transform.Find("Icon").GetComponent<Image>();
        _iconText = _iconImage.transform.GetComponentInChildren<Text>();

        _checkmark = transform.Find("CheckMark").GetComponent<Image>();
        _background = GetComponent<Image>();

        // Remembered so that a plain toast can restore the background after a checkmarked toast
        // has tinted it with _completedColor.
        _baseColor = _background.color;
    }

    public ToastInfo CreateToastInfo(string title, string description, Sprite icon = null, string iconText = "", bool showCheckmark = false)
    {
        return new ToastInfo()
        {
            title = title,
            description = description,
            icon = icon,
            iconText = iconText,
            showCheckmark = showCheckmark
        };
    }

    public void Show(string title, string description, Sprite icon = null, string iconText = "", bool showCheckmark = false)
    {
        ToastInfo toastInfo = CreateToastInfo(title, description, icon, iconText, showCheckmark);
        Show(toastInfo);
    }

    public void Show(ToastInfo toastInfo)
    {
        // check if the toast to be added is already displayed, and return if it is
        bool isDuplicate = false;

        // Only the toast on screen is compared, field by field against the UI. An identical toast
        // that is still waiting in the queue is enqueued again.
        if(SlidingPanel.Open)
        {
            isDuplicate = (toastInfo.title == _titleText.text &&
                toastInfo.description == _descriptionText.text && 
                toastInfo.icon == _iconImage.sprite &&
                toastInfo.iconText == _iconText.text &&
                toastInfo.showCheckmark == _checkmark.enabled);
        }

        if(!isDuplicate)
        {
            _pendingToasts.Enqueue(toastInfo);
            ShowTopToast();
        }
    }

    void ShowTopToast()
    {
        // While a toast is showing, the new entry just waits in the queue; OnOpenChanged calls
        // this again once the panel closes.
        if(_pendingToasts.Count > 0 && _showToastCoroutine == null)
        {
            ToastInfo topToast = _pendingToasts.Dequeue();
            
            if(_showToastCoroutine != null)
            {
                StopCoroutine(_showToastCoroutine);
                _showToastCoroutine = null;
            }

            gameObject.SetActive(true);

            // If a parent is inactive, SetActive(true) does not make this object active in the
            // hierarchy. In that case no coroutine starts and the dequeued toast is not shown.
            if(gameObject.activeInHierarchy)
            {
                _showToastCoroutine = StartCoroutine(DoShowToast(topToast.title, topToast.description, topToast.icon, topToast.iconText, topToast.showCheckmark));
            }
        }
    }

    void OnOpenChanged(bool open)
    {
        // Only the closing transition advances the queue; opening is ignored.
        if(!open)
        {
            _showToastCoroutine = null;
            ShowTopToast();
        }
    }

    IEnumerator DoShowToast(string title, string description, Sprite icon = null, string iconText = null, bool showCheckmark = false)
    {
        _titleText.text = title;
        _descriptionText.text = description;

        _iconImage.sprite = icon;
        // With no sprite the icon Image is hidden, while the icon text is still assigned.
        _iconImage.enabled = _iconImage.sprite != null;
        _iconText.text = iconText;

        _checkmark.enabled = showCheckmark;

        // A checkmarked toast pulses the checkmark through its Scaler and switches the background
        // to _completedColor.
        if(_checkmark.enabled)
        {
            _checkmark.gameObject.GetComponent<Scaler>().Pulse();
            _background.color = _completedColor;
        }
        else
        {
            _background.color = _baseColor;
        }

        if(SlidingPanel)
        {
            yield return SlidingPanel.SetOpen(true, true);
        }

        yield return new WaitForSeconds(OpenDuration);

        if(SlidingPanel)
        {
            // The close is started but not awaited. The next toast waits for OpenChanged(false)
            // rather than for this coroutine to end.
            SlidingPanel.SetOpen(false, true);
        }
    }
}
