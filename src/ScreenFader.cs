/*
 * Fades a full-screen Image toward a target color over time, one fade at a time. FadeTo stops any
 * fade already running and returns the new coroutine, so callers can yield on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    public Color Color {
        get {
            return _image.color;
        }
        set {
            _image.color = value;
        }
    }

    private Image _image;
    private Coroutine _fadeCoroutine;

    // Use this for initialization
    void Awake()
    {
        _image = GetComponent<Image>();
        // A sprite over a 1x1 rect of the built-in white texture gives the Image a plain surface
        // that takes on its color.
        _image.sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), Vector2.zero);
    }

    public Coroutine FadeTo(Color targetColor, float duration = 1) {
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
        }
        _fadeCoroutine = StartCoroutine(DoFadeTo(targetColor, duration));
        return _fadeCoroutine;
    }

    private IEnumerator DoFadeTo(Color targetColor, float duration = 1)
    {
        float startTime = Time.time;
        Color startColor = Color;

        // Color.Lerp clamps t to 0..1, so once the duration has passed the color equals the target
        // and the loop ends; for example, halfway through a 1 second fade t is 0.5.
        while (Color != targetColor)
        {
            yield return null;
            float t = (Time.time - startTime) / duration;
            Color = Color.Lerp(startColor, targetColor, t);
        }
    }
}
