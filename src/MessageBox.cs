/*
 * Shows one modal or passive message box at a time from a single scene instance, and queues
 * further requests in arrival order. Every static Show overload leads to ShowInternal, which
 * enqueues a MessageBoxInfo and closes any passive box on screen. It then calls ShowTopMessageBox,
 * which lays out the next entry only while the box is hidden. A button click closes the box, fires
 * the per-message and static callbacks, then shows the next queued entry. All static members go
 * through _instance, so Awake must have run before any of them is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;

public class MessageBox : MonoBehaviour
{
	/// <summary>
	/// Set by the first MessageBox to wake; any later copy removes its own component in Awake.
	/// </summary>
	private static MessageBox _instance;

    /// <summary>
    /// Requests waiting while another box is visible, taken first in, first out.
    /// </summary>
    Queue<MessageBoxInfo> _pendingMessages;
    /// <summary>
    /// The entry now on screen; Close reads its closedCallback and ShowTopMessageBox overwrites it
    /// with the next dequeued entry.
    /// </summary>
    MessageBoxInfo _currentInfo;

    private Image _clickBlocker;
    private RectTransform _contentTransform;

    private Text _titleText;
    private Text _messageText;
    private Image _iconImage;

    private Button[] _buttons;
    private Text[] _buttonTextComponents;

    /// <summary>
    /// Captured from the scene layout in Awake; the passive pair is derived from the blocking pair.
    /// </summary>
    private Vector2 _blockingAnchorMin;
    private Vector2 _blockingAnchorMax;
    private Vector2 _passiveAnchorMin;
    private Vector2 _passiveAnchorMax;

    private Fader _fader;
    private Scaler _scaler;

    private Image _backImage;
    
    private static IconSkin _iconSkinScript;

    private struct MessageBoxInfo
    {
        public string title;
        public string message;
        public Sprite icon;

        public MessageBoxClosed closedCallback;
        public MessageBoxOptionSelected optionSelectedCallback;

        public string[] buttonText;
    }

	public static event Action Closed;
	public static event Action<int> OptionSelected;

    public static bool IsOpenAndBlocking
    {
        // A box counts as blocking when its first button is visible, since ShowTopMessageBox only
        // enables buttons whose text is non-empty.
        get { return _instance.gameObject.activeSelf && _instance._buttons[0].gameObject.activeSelf; }
    }

    public static bool IsOpenAndPassive
    {
        // Passive boxes are recognised by layout, because ShowTopMessageBox moves the content to
        // the passive anchors only when the entry has no button text.
        get { return _instance.gameObject.activeSelf && _instance._contentTransform.anchorMin == _instance._passiveAnchorMin; }
    }

    private InputField _inputField;
    /// <summary>
    /// ShowTopMessageBox hides this field on every new box, so set it to true after calling Show.
    /// </summary>
    public static bool ShowNameInputPanel
    {
        get { return _instance._inputField.gameObject.activeSelf; }
        set
        {
            _instance._inputField.gameObject.SetActive(value);
            if (value)
            {
                // Turning it on prefills a generated name and gives the field focus.
                _instance._inputField.text = NameFactory.GenerateName(NameType.HEROFIRST);
                _instance._inputField.Select();
            }
        }
    }

    #region Unity Methods

    void Awake()
	{
        if (!_instance)
        {
			_instance = this;

            _pendingMessages = new Queue<MessageBoxInfo>();

            _iconSkinScript = GetComponent<IconSkin>();
            _fader = GetComponentInChildren<Fader>();
            _scaler = GetComponentInChildren<Scaler>();

            _clickBlocker = transform.Find("ClickBlocker").GetComponent<Image>();

            _inputField = GetComponentInChildren<InputField>();
            _inputField.gameObject.SetActive(false);

            _contentTransform = transform.Find("MessageBox").GetComponent<RectTransform>();

            _titleText = _contentTransform.Find("Title").GetComponent<Text>();
            _messageText = _contentTransform.Find("Message").GetComponent<Text>();
            _iconImage = _contentTransform.Find("Icon").GetComponent<Image>();
            _backImage = transform.Find("MessageBox").GetComponent<Image>();

            _buttons = _contentTransform.GetComponentsInChildren<Button>();
            // Label i is taken to belong to button i, so the Buttons child must list its labels in
            // the same order as the buttons.
            _buttonTextComponents = _contentTransform.Find("Buttons").GetComponentsInChildren<Text>();

            _blockingAnchorMin = _contentTransform.anchorMin;
            _blockingAnchorMax = _contentTransform.anchorMax;

            // The passive layout keeps the blocking rectangle's width and height but moves it to
            // the bottom edge, with its lower edge 0.1 below the screen; blocking y anchors 0.3 to
            // 0.7 give passive anchors -0.1 to 0.3.
            _passiveAnchorMax.x = _blockingAnchorMax.x;
            _passiveAnchorMax.y = _blockingAnchorMax.y - _blockingAnchorMin.y - 0.1f;

            _passiveAnchorMin.x = _blockingAnchorMin.x;
            _passiveAnchorMin.y = -0.1f;

			// Hidden until the first message arrives; ShowTopMessageBox reads the inactive state
			// as meaning no box is showing.
			gameObject.SetActive(false);
		}
        else
        {
            // Only this component is removed, not its GameObject.
            Destroy(this);
        }
	}
    #endregion

    #region Static Methods

    public static Sprite GetIcon(IconType iconType)
    {
        return _iconSkinScript.GetIcon(iconType);
    }

    /// <summary>
    /// A passive box has no buttons and no callbacks, so it stays until Close is called or another
    /// request replaces it.
    /// </summary>
    public static void ShowPassive(string title, string message,
        Sprite icon = null)
    {
        _instance.ShowInternal(title, message, null, null, icon, null);
    }

    public static void Show(string title, string message,
        Sprite icon = null, params string[] buttonText)
    {
        Show(title, message, null, null, icon, buttonText);
    }

    public static void Show(string title, string message,
        MessageBoxClosed closedCallback,
        Sprite icon = null, params string[] buttonText)
    {
        Show(title, message, closedCallback, null, icon, buttonText);
    }

    public static void Show(string title, string message,
        MessageBoxOptionSelected optionSelectedCallback,
        Sprite icon = null, params string[] buttonText)
    {
        Show(title, message, null, optionSelectedCallback, icon, buttonText);
    }

    private static void Show(string title, string message, 
        MessageBoxClosed closedCallback, MessageBoxOptionSelected optionSelectedCallback, 
        Sprite icon, params string[] buttonText)
    {
        // A missing or empty button list is replaced by one localized Continue button, so every
        // Show call produces a blocking box; only ShowPassive reaches ShowInternal with null
        // button text.
        if (buttonText == null || buttonText.Length == 0)
			Show (title, message, closedCallback, optionSelectedCallback, icon, ScriptLocalization.Get("Continue"));
		else
			_instance.ShowInternal(title, message, closedCallback, optionSelectedCallback, icon, buttonText);
    }

    public static void Show(string title, string message,
        MessageBoxClosed closedCallback, MessageBoxOptionSelected optionSelectedCallback,
        IconType iconType, params string[] buttonText)
    {
        Show(title, message, closedCallback, optionSelectedCallback, _iconSkinScript.GetIcon(iconType), buttonText);
    }

    void ShowInternal(string title, string message, 
        MessageBoxClosed closedCallback, MessageBoxOptionSelected optionSelectedCallback, 
        Sprite icon, string[] buttonText)
    {
        MessageBoxInfo info = new MessageBoxInfo();
        info.title = title;
        info.message = message;
        info.icon = icon;
        info.closedCallback = closedCallback;
        info.optionSelectedCallback = optionSelectedCallback;
        info.buttonText = buttonText;

        _pendingMessages.Enqueue(info);

        // A passive box gives way to any new request; closing it here lets ShowTopMessageBox
        // display the new entry at once instead of leaving it queued.
        if (IsOpenAndPassive)
        {
            Close();
        }

        ShowTopMessageBox();
    }

    void ShowTopMessageBox()
    {
        // Does nothing while a box is visible; the queued entry waits until OnButtonClicked calls
        // this again.
        if (!gameObject.activeSelf && _pendingMessages.Count > 0)
        {
            _currentInfo = _pendingMessages.Dequeue();
            _inputField.gameObject.SetActive(false);
            gameObject.SetActive(true);

            SoundEffectsController.Play(SoundType.OpenWindow);

            _titleText.text = _currentInfo.title;
            _messageText.text = _currentInfo.message;
            _iconImage.sprite = _currentInfo.icon;
            // Falls back to the basic message icon when the caller gave none.
            if (_iconImage.sprite == null)
            {
                _iconImage.sprite = _iconSkinScript.GetIcon(IconType.MessageBasic);
            }

			// Every button is hidden first so none from the previous message stays visible.
			for (int i = 0; i < _buttons.Length; i++)
			{
				_buttons [i].gameObject.SetActive(false);
			}
			if (_currentInfo.buttonText != null) {
				for (int i = 0; i < _buttons.Length; i++) {
					// Null or empty strings leave their slot hidden, texts beyond the number of
					// buttons are ignored, and focus ends on the last button shown.
					if (i < _currentInfo.buttonText.Length && !string.IsNullOrEmpty (_currentInfo.buttonText [i])) {
						_buttons [i].gameObject.SetActive (true);
						_buttonTextComponents [i].text = _currentInfo.buttonText [i];
						
						EventSystem.current.SetSelectedGameObject(_buttons[i].gameObject);
					}
				}
			}

            // Blocking boxes enable the click blocker and backdrop and use the scene layout;
            // passive ones let clicks through to the game.
            if (_currentInfo.buttonText != null && _currentInfo.buttonText.Length > 0)
            {
                _clickBlocker.enabled = true;
                _backImage.enabled = true;
                _contentTransform.anchorMin = _blockingAnchorMin;
                _contentTransform.anchorMax = _blockingAnchorMax;
            }
            else
            {
                _clickBlocker.enabled = false;
                _backImage.enabled = false;
                _contentTransform.anchorMin = _passiveAnchorMin;
                _contentTransform.anchorMax = _passiveAnchorMax;
            }

            // While time is paused the box is made fully opaque at once instead of fading in and
            // pulsing.
            if (Time.timeScale != 0)
            {
                _fader.Fade(Fader.FadeDirection.In, 0.25f);
                _scaler.Pulse();
            }
            else
            {
                _fader.SetAlpha(1);
            }
		}
    }

	#endregion

	#region Callbacks

	/// <summary>
	/// Called when one of the buttons in a message box is clicked.
	/// 
	/// 0 -> Leftmost button
	/// 1 -> Middle
	/// 2 -> Rightmost
	/// </summary>
	/// <param name="index">Index.</param>
	public void OnButtonClicked(int index) {
        SoundEffectsController.Play(SoundType.ButtonClick);

        // Copied before Close because a closedCallback may call Show, which dequeues the next
        // entry into _currentInfo; the copy keeps this message's option callback.
        MessageBoxInfo info = _currentInfo;
        Close();
        // Callback order is the closed callbacks inside Close, then this message's option
        // callback, then the static OptionSelected event.
        if (info.optionSelectedCallback != null)
        {
            info.optionSelectedCallback(index);
        }
        if (OptionSelected != null)
        {
            OptionSelected(index);
        }

        if (GameManager.Instance)
        {
            GameManager.Instance.RefreshGUI();
        }

        // Shows any message queued meanwhile, including ones the callbacks just added.
        ShowTopMessageBox();
    }

    public void OnEndEdit(string text)
    {
    }

    public static void CloseAndSetPlayerName()
    {
        // Copies the field's text into the player's name; the box is not hidden here.
        GameManager.Instance.Player.Name = _instance._inputField.text;
    }

#endregion

	/// <summary>
	/// Closes the message box.
	/// </summary>
    public static void Close()
    {
        // The box is hidden before the callbacks run, so a Show from a callback can display at
        // once; queued entries wait for the next Show or button click.
        _instance.gameObject.SetActive(false);

        if (Closed != null)
        {
            Closed();
        }

        if (_instance._currentInfo.closedCallback != null)
        {
            _instance._currentInfo.closedCallback();
        }
    }
}
