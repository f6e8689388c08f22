/*
 * Drives a UI badge that shows an icon and optional text, such as a stat bonus from loot, next to
 * a target transform. Sizes are fractions of the root CanvasScaler's reference resolution. GrowUp,
 * ShrinkDown, StartTracking and MoveTo each stop the coroutine held in _coroutine before starting
 * their own, so only one motion runs at a time. None of them starts anything while the object is
 * inactive. When the target sits on a different layer from the callout, positions are passed
 * through screen space from the main camera to Camera. The tracked target is remembered, so
 * re-enabling the callout resumes following it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class Callout : MonoBehaviour
{
    public Scaler Scaler { get; private set; }

    public Sprite Icon
    {
        get { return _icon.sprite; }
        set { _icon.sprite = value; }
    }

    public Color IconColor
    {
        get { return _icon.color; }
        set { _icon.color = value; }
    }

    public string Text
    {
        get { return _text.text; }
        set { _text.text = value; }
    }

    public Color TextColor
    {
        get { return _text.color; }
        set { _text.color = value; }
    }

    public bool TextShadow
    {
        get { return _textShadow.enabled; }
        set { _textShadow.enabled = value; }
    }

    public Vector2 Size
    {
        get { return _size; }
        set
        {
            _size = value;
            SetSize(_size);
        }
    }
    /// <summary>
    /// Fractions of the reference resolution: on a 1920x1080 reference, 0.08 gives 153.6 by 86.4
    /// units.
    /// </summary>
    [SerializeField]
    private Vector2 _size = new Vector2(0.08f, 0.08f);

    /// <summary>
    /// When true, Start collapses the callout to zero size so it stays invisible until GrowUp.
    /// </summary>
    public bool StartSizeZero = true;

    /// <summary>
    /// Added to the target's position to place the callout beside it rather than on top of it.
    /// </summary>
    public Vector2 Offset = new Vector2(0, 0.25f);

    public Camera Camera { get; set; }

    private RectTransform _rectTransform;
    private Vector2 _referenceResolution;

    private Image _icon;
    private Text _text;
    private Shadow _textShadow;

    private Coroutine _coroutine;

    private Transform _trackingTransform;

    void Awake()
    {
        _rectTransform = transform as RectTransform;
        // Destination camera for MainToUICamera; it can be replaced after Awake.
        Camera = Camera.main;

        Scaler = GetComponent<Scaler>();

        _icon = GetComponent<Image>();

        _text = GetComponentInChildren<Text>();
        _textShadow = _text.GetComponent<Shadow>();
    }

    void OnEnable()
    {
        // Unity stops coroutines when an object is disabled, so tracking is restarted here.
        if (_trackingTransform != null)
        {
            StartTracking(_trackingTransform);
        }
    }

    void Start()
    {
        // Until this runs the reference resolution is zero, so any SetSize call made earlier
        // yields a zero size.
        _referenceResolution = transform.root.GetComponent<CanvasScaler>().referenceResolution;

        if (StartSizeZero)
        {
            SetSize(Vector2.zero);
        }
        else
        {
            SetSize(Size);
        }
    }

    public void SetContent(Loot loot)
    {
        Icon = loot.CalloutIcon;

        var statBonus = loot as StatBonus;
        if (statBonus != null)
        {
            // The format shows 5 as "+5", -3 as "-3" and 0 as "0".
            Text = statBonus.Value.ToString("+#;-#;0");

            if (statBonus.Type == StatBonusType.Lifespan)
            {
                TextColor = new Color(0.4509804f, 0.18039216f, 0.050980393f);
                TextShadow = false;
            }
            else
            {
                TextColor = Color.white;
                TextShadow = true;
            }
        }
        else
        {
            // Loot that is not a StatBonus shows only its icon.
            Text = null;
        }
    }

    void SetSize(Vector2 size)
    {
        _rectTransform.sizeDelta = new Vector2(_referenceResolution.x * size.x, _referenceResolution.y * size.y);
    }

    public Coroutine GrowUp(Transform targetTransform)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
        // Cleared so that a call on an inactive object returns null rather than the stopped
        // coroutine.
        _coroutine = null;
        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoGrowUp(targetTransform));
        }
        return _coroutine;
    }

    private IEnumerator DoGrowUp(Transform targetTransform)
    {
        var startTime = Time.time;
        var currentSize = Vector2.zero;
        while (currentSize != Size)
        {
            // The factor of 4 finishes the animation in 0.25 s. Lerp clamps t at 1, so currentSize
            // ends exactly equal to Size and the loop exits. At 0.125 s, t is 0.5 and the callout
            // is at half size.
            var time = (Time.time - startTime) * 4;
            Vector3 currentOffset = Vector2.Lerp(Vector2.zero, Offset, time);
            transform.position = targetTransform.position + currentOffset;
            if (targetTransform.gameObject.layer != gameObject.layer)
            {
                transform.position = MainToUICamera(transform.position);
            }

            currentSize = Vector2.Lerp(Vector2.zero, Size, time);
            SetSize(currentSize);
            yield return null;
        }
    }

    public Coroutine ShrinkDown(Transform targetTransform)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
        _coroutine = null;
        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoShrinkDown(targetTransform));
        }
        return _coroutine;
    }

    private IEnumerator DoShrinkDown(Transform targetTransform)
    {
        var startTime = Time.time;
        // The starting size is captured so the shrink interpolates from a fixed value.
        var startSize = Size;
        var currentSize = Size;
        while (currentSize != Vector2.zero)
        {
            var time = (Time.time - startTime) * 4;
            Vector3 currentOffset = Vector2.Lerp(Offset, Vector2.zero, time);
            transform.position = targetTransform.position + currentOffset;
            if (targetTransform.gameObject.layer != gameObject.layer)
            {
                transform.position = MainToUICamera(transform.position);
            }

            currentSize = Vector2.Lerp(startSize, Vector2.zero, time);
            SetSize(currentSize);
            yield return null;
        }
    }

    public void StartTracking(Transform targetTransform)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = null;
        _trackingTransform = targetTransform;
        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoStartTracking(targetTransform));
        }
    }

    private IEnumerator DoStartTracking(Transform targetTransform)
    {
        // A null target ends the coroutine at once and leaves the callout where it is.
        if (targetTransform != null)
        {
            // Runs until another motion call stops it or the object is disabled.
            while (true)
            {
                Vector2 targetPosition = (Vector2)targetTransform.position + Offset;
                if (targetTransform.gameObject.layer != gameObject.layer)
                {
                    targetPosition = MainToUICamera(targetPosition);
                }
                transform.position = targetPosition;
                yield return null;
            }
        }
    }

    public Coroutine MoveTo(Transform targetTransform, Vector2 targetOffset)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
        _coroutine = null;
        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(DoMoveTo(targetTransform, targetOffset));
        }
        return _coroutine;
    }

    private IEnumerator DoMoveTo(Transform targetTransform, Vector2 targetOffset)
    {
        var startTime = Time.time;
        Vector2 startPosition = transform.position;
        Vector2 targetPosition = (Vector2)targetTransform.position + targetOffset;
        // Stops once the callout is within about 0.032 units of the target, the square root of
        // 0.001.
        while ((((Vector2)transform.position - targetPosition).sqrMagnitude > 0.001f))
        {
            // Yields before moving, so the callout first moves on the following frame.
            yield return null;
            // Reaches the target after 0.25 s; SmoothStep clamps t, giving an ease-in and ease-out
            // curve.
            var time = (Time.time - startTime) / 0.25f;

            // Recomputed each frame so the callout follows a target that moves during the
            // animation.
            targetPosition = (Vector2)targetTransform.position + targetOffset;
            if (targetTransform.gameObject.layer != gameObject.layer)
            {
                targetPosition = MainToUICamera(targetPosition);
            }

            Vector2 currentPosition;
            currentPosition.x = Mathf.SmoothStep(startPosition.x, targetPosition.x, time);
            currentPosition.y = Mathf.SmoothStep(startPosition.y, targetPosition.y, time);

            transform.position = currentPosition;
        }
        // Later tracking and growing use the new offset.
        Offset = targetOffset;
    }

    private Vector3 MainToUICamera(Vector3 position)
    {
        // World position is converted to screen pixels by the main camera, then back to world
        // space by Camera.
        return Camera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(position));
    }
}
