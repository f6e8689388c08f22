/*
 * Runs a clickable loot card on the UI. A click plays a sound, locks the button and sets
 * IsFlipped, which starts a two-phase squash-and-stretch animation that swaps in FlippedSprite at
 * its midpoint. It then places a callout for the card's Loot on the HUD callout host, adds a
 * rainbow flash and sound for rare loot, and raises FlipComplete a second later. The shown
 * listeners are notified only through the public events. The callout created by a flip or reveal
 * is the one that MoveCalloutTo later flies to a target and destroys.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class FlipCard : MonoBehaviour
{
    private Loot _loot;
    /// <summary>
    /// Set to true only through the IsFlipped setter, which is what starts the flip animation.
    /// </summary>
    private bool _isFlipped = false;

    private Button _button;
    /// <summary>
    /// Defaults to false, so the button starts locked until Interactable is set or Reset is called.
    /// </summary>
    private bool _interactable;

    private CalloutHost _calloutHost;
    /// <summary>
    /// Holds the one live callout from the latest flip or reveal, which OnDisable and
    /// DoMoveCalloutTo destroy.
    /// </summary>
    private Callout _callout;
    public Sprite FlippedSprite;
    private Sprite _startSprite;

    public event Action<FlipCard> FlipStarted;
    public event Action<FlipCard> FlipComplete;
    public event Action<FlipCard> CalloutMoveComplete;
    public event Action<FlipCard> RevealTypeStarted;
    public event Action<FlipCard> RevealTypeComplete;

    public Loot Loot
    {
        get { return _loot; }
        set { _loot = value; }
    }

    public bool IsFlipped
    {
        get { return _isFlipped; }
        set
        {
            // The animation starts only on a false-to-true change, so setting true twice flips
            // once, and setting false (as Reset does) just clears the flag.
            if (IsFlipped != value)
            {
                _isFlipped = value;
                if (_isFlipped)
                    StartCoroutine(DoFlip());
            }
        }
    }

    public bool Interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;

            // Guards the case where the setter runs before Awake has cached the button; Awake then
            // copies the stored value across.
            if (_button != null)
                _button.interactable = _interactable;
        }
    }

    void Awake()
    {
        // Needs a Button and an Image on this same object, and GameManager.Instance must already
        // exist when Awake runs.
        _button = GetComponent<Button>();
        _button.interactable = _interactable;

        _calloutHost = GameManager.Instance.HudCalloutHost;

        _startSprite = this.gameObject.GetComponent<Image>().sprite;
    }

    void OnDisable()
    {
        // Stops a callout left on the shared HUD host from outliving a hidden card.
        if (_callout != null)
            Destroy(_callout.gameObject);
    }

    public void OnClicked()
    {
        if (!IsFlipped)
        {
            SoundEffectsController.PlayRandomCardFlipSound();
            // Locking the button before flipping blocks a second click while the animation runs.
            Interactable = false;
            IsFlipped = true;
            if (FlipStarted != null)
                FlipStarted(this);
        }
    }

    /// <summary>
    /// Returns the card to its unflipped, clickable look, restoring the sprite captured in Awake
    /// and stopping any rainbow colour lerp.
    /// </summary>
    public void Reset()
    {
        Interactable = true;
        IsFlipped = false;
        if (_startSprite != null)
            this.gameObject.GetComponent<Image>().sprite = _startSprite;

        if (this.GetComponent<Fader>() != null)
            this.GetComponent<Fader>().StopColorLerp();
    }

    IEnumerator DoFlip()
    {
        var startScale = transform.localScale;
        var scale = startScale;
        var startTime = Time.time;
        while (scale.x > 0)
        {
            yield return null;
            var t = Time.time - startTime;
            // Mathf.Lerp clamps its factor, so with t times 10 the width reaches exactly 0 after
            // 0.1 seconds and the loop ends. For example, at 0.05 s the width is half the starting
            // width.
            scale.x = Mathf.Lerp(startScale.x, 0f, t * 10f);
            transform.localScale = scale;
        }
        // The sprite is swapped while the card is edge-on, at zero width, so the change is hidden.
        this.gameObject.GetComponent<Image>().sprite = this.FlippedSprite;
        startTime = Time.time;
        while (scale.x < startScale.x)
        {
            yield return null;
            var t = Time.time - startTime;
            scale.x = Mathf.Lerp(0f, startScale.x, t * 10f);
            transform.localScale = scale;
        }

        if (_callout != null)
            Destroy(_callout.gameObject);
        _callout = _calloutHost.Add(_loot);
        _callout.StartSizeZero = false;
        _callout.transform.position = this.transform.position;
        _callout.Scaler.Pulse();

        if (IsLootRare())
        {
            this.GetComponent<Fader>().BounceColorRainbow(0.25F, 0.8F);
            SoundEffectsController.Play(SoundType.FameBig, 1f, 1f);
        }

        yield return new WaitForSeconds(1f);
        if (FlipComplete != null)
            FlipComplete(this);
    }

    public void RevealType()
    {
        if (RevealTypeStarted != null)
            RevealTypeStarted(this);
    }

    /// <summary>
    /// Runs the same squash and stretch without changing the sprite, then shows a "?" callout
    /// parented to the card. RevealType only raises RevealTypeStarted and does not run this itself.
    /// </summary>
    public IEnumerator DoRevealType()
    {
        var startScale = transform.localScale;
        var scale = startScale;
        var startTime = Time.time;
        while (scale.x > 0)
        {
            yield return null;
            var t = Time.time - startTime;
            scale.x = Mathf.Lerp(startScale.x, 0f, t * 10f);
            transform.localScale = scale;
        }

        startTime = Time.time;
        while (scale.x < startScale.x)
        {
            yield return null;
            var t = Time.time - startTime;
            scale.x = Mathf.Lerp(0f, startScale.x, t * 10f);
            transform.localScale = scale;
        }

        _callout = _calloutHost.Add(_loot);
        _callout.StartSizeZero = false;
        _callout.transform.position = this.transform.position;
        _callout.transform.SetParent(this.transform);
        _callout.Text = "?";
        _callout.Scaler.Pulse();

        yield return new WaitForSeconds(1f);
        if (RevealTypeComplete != null)
            RevealTypeComplete(this);
    }

    /// <summary>
    /// Equipment is rare at Rarity 2 or more. StatBonus loot uses a per-type threshold, so Fame 800
    /// is rare and 799 is not. Any other loot type, or a bonus type not listed, returns false.
    /// </summary>
    public bool IsLootRare()
    {
        bool isRare = false;

        if (((_loot as Equipment) != null)) // checks to see if this is Equipment and not an Item
        {
            if (((_loot as Equipment).Rarity >= 2))
                isRare = true;
        }
        else if (((_loot as StatBonus) != null)) // check to see if this is a Stat bonus
        {
            var bonus = (_loot as StatBonus);
            switch (bonus.Type)
            {
                case StatBonusType.Armor:
                    if (bonus.Value >= 2) isRare = true;
                    break;
                case StatBonusType.Damage:
                    if (bonus.Value >= 2) isRare = true;
                    break;
                case StatBonusType.Fame:
                    if (bonus.Value >= 800) isRare = true;
                    break;
                case StatBonusType.Lifespan:
                    if (bonus.Value >= 10) isRare = true;
                    break;
                case StatBonusType.Money:
                    if (bonus.Value >= 1200) isRare = true;
                    break;
                case StatBonusType.Strength:
                    if (bonus.Value >= 7) isRare = true;
                    break;
            }
        }

        return isRare;
    }

    public bool IsLootTrait()
    {
        if ((_loot as Equipment) != null) // checks to see if this is Equipment
            return true;
        return false;
    }

    public void MoveCalloutTo(Transform calloutTarget)
    {
        StartCoroutine(DoMoveCalloutTo(calloutTarget));
    }

    /// <summary>
    /// Waits a random 0.5 to 1 second, so several cards do not move at once. Needs _callout to
    /// exist from an earlier flip or reveal.
    /// </summary>
    IEnumerator DoMoveCalloutTo(Transform calloutTarget)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
        yield return _callout.MoveTo(calloutTarget, Vector2.zero);
        Destroy(_callout.gameObject);

        if (CalloutMoveComplete != null)
            CalloutMoveComplete(this);
    }
}
