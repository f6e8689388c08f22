/*
 * Slides a panel between its starting position and a point just past one screen edge, animated by
 * a coroutine. Start measures the panel's world corners against the "GUI Camera" viewport to find
 * that off-screen point. It then snaps to StartOpen without animation and, if OpenOnStart is set,
 * animates open. SetOpen ignores requests that match the current state. OpenChanged fires when an
 * open slide starts and when a close slide ends, but never for instant changes.
 */
using UnityEngine;
using System.Collections;

public class SlidingPanel : MonoBehaviour
{
  public bool StartOpen = false;
  public bool OpenOnStart = false;

  public event System.Action<bool> OpenChanged;

  public bool Open
  {
    get { return _open; }
    set
    {
      SetOpen(value, true);
    }
  }

  public SlideDirection SlideDirection = SlideDirection.Right;

  /// <summary>
  /// The field starts true, so Start's SetOpen(false) really moves the panel off screen, while
  /// StartOpen = true leaves it where it is.
  /// </summary>
  private bool _open = true;
  private Vector2 _onScreenLocation;
  private Vector2 _offScreenLocation;
  private Coroutine _slideCoroutine;
  private RectTransform _rectTransform;

  private void Start()
  {
    _rectTransform = this.transform as RectTransform;
    _onScreenLocation = this.transform.position;

    Vector3[] corners = new Vector3[4];
    _rectTransform.GetWorldCorners(corners);
    Camera guiCamera = GameObject.Find("GUI Camera").GetComponent<Camera>();
    float xmin = corners[0].x;
    float ymax = corners[2].y;
    float xmax = corners[2].x;
    float ymin = corners[0].y;
    Vector2 screenBottomLeft = guiCamera.ViewportToWorldPoint(new Vector2(0, 0));
    Vector2 screenTopRight = guiCamera.ViewportToWorldPoint(new Vector2(1, 1));
    Vector2 slideVector = Vector2.zero;
    // The vector is the gap from the panel's trailing edge to the far screen edge. For Right, xmin
    // 3 and screen right 5 give -2, so subtracting it moves the panel 2 units right and puts its
    // left edge on the screen edge.
    switch (SlideDirection)
    {
      case SlideDirection.Left:
        slideVector.x = xmax - screenBottomLeft.x;
        break;
      case SlideDirection.Up:
        slideVector.y = ymin - screenTopRight.y;
        break;
      case SlideDirection.Right:
        slideVector.x = xmin - screenTopRight.x;
        break;
      case SlideDirection.Down:
        slideVector.y = ymax - screenBottomLeft.y;
        break;
    }
    _offScreenLocation = _onScreenLocation - slideVector;

    SetOpen(StartOpen, false);

    if (OpenOnStart)
    {
      Open = true;
    }
  }

  public void ToggleOpen()
  {
    Open = !Open;
  }

  public Coroutine SetOpen(bool open, bool animate = true)
  {
    if (_open != open)
    {
      _open = open;

      // Stopping the running slide lets a reversed toggle start from wherever the panel currently
      // is mid-slide.
      if (_slideCoroutine != null)
      {
        StopCoroutine(_slideCoroutine);
        _slideCoroutine = null;
      }

      if (_open)
      {
        this.gameObject.SetActive(true);
      }

      // An inactive object cannot run coroutines, so it snaps instead. Opening activates the
      // object first, so this branch normally handles only animate = false or an inactive parent.
      if (!animate || !this.gameObject.activeInHierarchy)
      {
        if (open)
        {
          this.transform.position = _onScreenLocation;
        }
        else
        {
          this.transform.position = _offScreenLocation;
        }

        this.gameObject.SetActive(open);
      }
      else
      {
        if (_open)
        {
          _slideCoroutine = StartCoroutine(DoSlide(_onScreenLocation));

          if (OpenChanged != null) OpenChanged(_open);
        }
        else
        {
          _slideCoroutine = StartCoroutine(DoSlide(_offScreenLocation));
        }
      }
    }
    // When the state was already set, this returns whatever coroutine is stored, which may have
    // finished already. After a snap it returns null.
    return _slideCoroutine;
  }

  private IEnumerator DoSlide(Vector2 targetPosition)
  {
    const float duration = 0.3f;
    float startTime = Time.time;
    Vector3 startPosition = this.transform.position;
    // Mathf.SmoothStep clamps its third argument to 0..1, so once 0.3 s have passed the position
    // lands exactly on the target and the loop ends.
    while ((Vector2)this.transform.position != targetPosition)
    {
      yield return null;
      float time = (Time.time - startTime) / duration;
      Vector2 pos = Vector2.zero;
      pos.x = Mathf.SmoothStep(startPosition.x, targetPosition.x, time);
      pos.y = Mathf.SmoothStep(startPosition.y, targetPosition.y, time);
      this.transform.position = pos;
    }
    // This deactivates the panel after a close slide. Open is re-read here, so a panel that was
    // re-opened meanwhile stays active.
    gameObject.SetActive(Open);
    
    if (!Open && OpenChanged != null) OpenChanged(_open);
  }

}
