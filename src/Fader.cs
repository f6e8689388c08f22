/*
 * Animates the alpha or full color of every UI Graphic and SpriteRenderer found under this object
 * when Awake ran. Fade runs one alpha ramp, while BounceColor and BounceColorRainbow run endless
 * loops built from DoColorLerp legs. Every start call first stops both stored coroutines, so a
 * fade and a color loop never drive the colors at the same time. StopColorLerp ends the color loop
 * and resets the colors to opaque white.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Fader : MonoBehaviour
{

	private UnityEngine.UI.Graphic[] _childGraphics;
	private SpriteRenderer[] _childSpriteRenderers;
		
	private Coroutine _fadeCoroutine;
    private Coroutine _colorLerpCoroutine;

	public bool LoopColorLerp;

	public enum FadeDirection { In, Out };

	private void Awake()
	{
		// These arrays are filled once, so children added later are never faded or tinted, and
		// children inactive at this point are skipped by the default lookup.
		_childGraphics = GetComponentsInChildren<UnityEngine.UI.Graphic>();
		_childSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
	}

	public Coroutine Fade(FadeDirection fadeDirection, float duration = 0.5f)
	{
		if (_fadeCoroutine != null) {
			StopCoroutine(_fadeCoroutine);
			_fadeCoroutine = null;
		}
        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }
		if (fadeDirection == FadeDirection.In)
		{
			// A fade in activates the object first. A fade out on an inactive object starts
			// nothing and returns null, and a finished fade out leaves the object active.
			gameObject.SetActive(true);
		}

		if (gameObject.activeInHierarchy)
			_fadeCoroutine = StartCoroutine(DoFade(fadeDirection, duration));
		
		// Callers can yield on the returned Coroutine to wait for the fade to finish.
		return _fadeCoroutine;
	}

	IEnumerator DoFade(FadeDirection direction, float duration)
	{
		float startAlpha;
		float endAlpha;
		if (direction == FadeDirection.In) {
			startAlpha = 0f;
			endAlpha = 1f;
		}
		else {
			startAlpha = 1f;
			endAlpha = 0f;
		}
		var currentAlpha = startAlpha;
		var startTime = Time.time;
		// Mathf.Lerp clamps t to 1, so once the elapsed time reaches duration the alpha lands
		// exactly on endAlpha and the loop ends. For example, fading in over 0.5s gives t = 0.5
		// and alpha 0.5 after 0.25s.
		while (currentAlpha != endAlpha) {
			var t = (Time.time - startTime) / duration;
			currentAlpha = Mathf.Lerp(startAlpha, endAlpha, t);
			SetAlpha(currentAlpha);
			yield return null;
		}
	}

	/// <summary>
	/// Only the alpha channel changes, so each child keeps its own RGB.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		for (int i = 0; i < _childGraphics.Length; i++) {
			var color = _childGraphics[i].color;
			color.a = alpha;
			_childGraphics[i].color = color;
		}

		for (int i = 0; i < _childSpriteRenderers.Length; i++) {
			var color = _childSpriteRenderers[i].color;
			color.a = alpha;
			_childSpriteRenderers[i].color = color;
		}
	}


    public void BounceColor(float duration, Color startColor, Color endColor, float pAlpha = -1)
    {
        LoopColorLerp = true;
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }
        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        // Bounce calls always activate the object, so the activeInHierarchy check fails only when
        // a parent is inactive.
        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
            _colorLerpCoroutine = StartCoroutine(DoBounceColor(duration, startColor, endColor, pAlpha));
    }

    IEnumerator DoBounceColor(float duration, Color startColor, Color endColor, float pAlpha = -1)
    {
        LoopColorLerp = true;
        // The flag is checked only after both legs; StopColorLerp ends the loop at once.
        while(LoopColorLerp == true)
        {
            yield return DoColorLerp(duration, startColor, endColor, pAlpha);
            yield return DoColorLerp(duration, endColor, startColor, pAlpha);
        }
    }

    public void BounceColorRainbow(float duration = 0.03f, float pAlpha = 0.5f)
    {
        LoopColorLerp = true;
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }
        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
        }

        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
            _colorLerpCoroutine = StartCoroutine(DoBounceColorRainbow(duration, pAlpha));
    }

    IEnumerator DoBounceColorRainbow(float duration, float pAlpha = 0.5f)
    {
        LoopColorLerp = true;
        while (LoopColorLerp == true)
        {
            // With the default 0.03s per leg, the eight legs pulse from white to four colors and
            // back every 0.24s at half alpha.
            yield return DoColorLerp(duration, Color.white, Color.magenta, pAlpha);
            yield return DoColorLerp(duration, Color.magenta, Color.white, pAlpha);
            yield return DoColorLerp(duration, Color.white, Color.yellow, pAlpha);
            yield return DoColorLerp(duration, Color.yellow, Color.white, pAlpha);
            yield return DoColorLerp(duration, Color.white, Color.green, pAlpha);
            yield return DoColorLerp(duration, Color.green, Color.white, pAlpha);
            yield return DoColorLerp(duration, Color.white, Color.cyan, pAlpha);
            yield return DoColorLerp(duration, Color.cyan, Color.white, pAlpha);

        }
    }

    public IEnumerator DoColorLerp(float duration, Color startColor, Color endColor, float pAlpha = -1)
    {
        var currentColor = new Color(startColor.r, startColor.g, startColor.b, startColor.a);
        // A non-negative pAlpha replaces the alpha at both ends, while the default -1 keeps the
        // alphas of startColor and endColor.
        if(pAlpha >= 0)
        {
            currentColor.a = pAlpha;
            startColor.a = pAlpha;
            endColor.a = pAlpha;
        }
        var startTime = Time.time;
        // Color.Lerp clamps t, so the leg ends on the first frame at or after duration. Unlike
        // SetAlpha, this overwrites RGB and alpha together.
        while (currentColor != endColor)
        {
            var t = (Time.time - startTime) / duration;
            currentColor = Color.Lerp(startColor, endColor, t);
            for (int i = 0; i < _childGraphics.Length; i++)
            {
                _childGraphics[i].color = currentColor;
            }

            for (int i = 0; i < _childSpriteRenderers.Length; i++)
            {
                _childSpriteRenderers[i].color = currentColor;
            }
            yield return null;
        }
    }

    public bool isColorFading()
    {
        // The handle is cleared only by Fade or StopColorLerp and replaced by a new bounce call,
        // so it stays non-null after a loop ends because LoopColorLerp was set false directly.
        if(_colorLerpCoroutine != null)
        {
            return true;
        }

        return false;
    }

    public void StopColorLerp()
    {
        // Colors reset only when a color coroutine was held, and white also sets alpha back to 1.
        LoopColorLerp = false;
        if (_colorLerpCoroutine != null)
        {
            StopCoroutine(_colorLerpCoroutine);
            _colorLerpCoroutine = null;
            for (int i = 0; i < _childGraphics.Length; i++)
            {
                _childGraphics[i].color = Color.white;
            }

            for (int i = 0; i < _childSpriteRenderers.Length; i++)
            {
                _childSpriteRenderers[i].color = Color.white;
            }
        }

    }
}
