/*
 * Single shared tooltip window driven through static Open and Close. Open sets the text, parks the
 * window far offscreen, activates it, and starts DoOpen. DoOpen waits one frame for layout, then
 * places the window above the target, or beside it when that would leave the view. It clamps the
 * window to the camera's view and applies the caller's x offset last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TooltipWindow : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; Open and Close throw if no instance has woken yet.
    /// </summary>
    static TooltipWindow _instance;

    RectTransform _rectTransform;
    Text _text;
    Camera _camera;

    void Awake()
    {
        if (_instance != null)
        {
            // Destroy(this) removes only the extra component, not its GameObject.
            Destroy(this);
            return;
        }

        _instance = this;

		_rectTransform = GetComponent<RectTransform>();
		_text = GetComponentInChildren<Text>();
        // The camera comes from the root Canvas's worldCamera and is used in DoOpen as an
        // orthographic view.
        _camera = transform.root.GetComponent<Canvas>().worldCamera;

		gameObject.SetActive(false);

        _text.fontSize = 22;
    }

    public static void Open(Vector2 targetPosition, string text, float xOffset = 0f)
    {
        _instance.OpenInternal(targetPosition, text, xOffset);
    }

    public static void Close()
    {
        _instance.gameObject.SetActive(false);
    }

	void OpenInternal(Vector2 targetPosition, string text, float xOffset = 0f)
	{
        _text.text = text;

        // move offscreen prior to displaying so when we un-hide it, it won't be in a default position
        transform.position = new Vector2(-100000f, 0f);
        gameObject.SetActive(true);

        StartCoroutine(DoOpen(targetPosition, xOffset));
	}

    IEnumerator DoOpen(Vector2 targetPosition, float xOffset = 0f)
    {
        // need to yield return null to allow the rect viewer to recalulate the size based on our content before we can proceed
        yield return null;

        Vector3[] corners = new Vector3[4];
        // Unity fills the corners as bottom-left, top-left, top-right, bottom-right, so 3 minus 0
        // gives the width and 1 minus 0 gives the height.
        _rectTransform.GetWorldCorners(corners);

        Vector2 windowSize = new Vector2(corners[3].x - corners[0].x, corners[1].y - corners[0].y);

        Rect windowRect = new Rect();
        windowRect.size = windowSize;
        windowRect.center = targetPosition;

        Rect screenRect = new Rect();
        // An orthographic camera sees orthographicSize above and below its centre. A size of 5 and
        // an aspect of 1.6 give a 16 by 10 view.
        screenRect.size = (new Vector3(_camera.orthographicSize * _camera.aspect, _camera.orthographicSize, 0f) * 2f);
        screenRect.center = _camera.transform.position;

        // Setting y moves the bottom edge to 0.5 above the target, keeping the earlier horizontal
        // centring. With target (0,0), a 4 by 2 window and that 16 by 10 view, yMax is 2.5, so the
        // window stays centred at (0,1.5).
        windowRect.y = targetPosition.y + 0.5f;

        if(windowRect.yMax <= screenRect.yMax)
        {
            if(windowRect.xMax > screenRect.xMax)
            {
                windowRect.x = screenRect.xMax - windowRect.width;
            }
            else if(windowRect.xMin < screenRect.xMin)
            {
                windowRect.x = screenRect.xMin;
            }
        }
        else
        {
            // When it does not fit above, the window is centred vertically on the target and
            // placed 0.5 to its left. It flips to 1 right of the target if it crosses the left
            // edge.
            windowRect.y = targetPosition.y - windowRect.height / 2f;
            windowRect.x = targetPosition.x - 0.5f - windowRect.width;

            if(windowRect.xMin < screenRect.xMin)
            {
                windowRect.x = targetPosition.x + 1f;
            }

            if(windowRect.yMax > screenRect.yMax)
            {
                windowRect.y = screenRect.yMax - windowRect.height;
            }
            else if(windowRect.yMin < screenRect.yMin)
            {
                windowRect.y = screenRect.yMin;
            }
        }

        windowRect.x += xOffset;

        transform.position = windowRect.center;
    }

    //Only called on mobile, closing tooltip when clicked
    public void OnClicked()
    {
        // Hides the window through its GameObject, the same way as the static Close.
        gameObject.SetActive (false);
    }

	void Update()
	{
		if(GameControl.IsMobile && Input.GetMouseButtonDown (0))
		{
			OnClicked ();
		}
	}
}
