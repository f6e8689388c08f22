/*
 * Animates local scale relative to the scale captured in Awake. Pulse grows the object to MaxScale
 * and back over PulseDuration, and Bounce repeats pulses with BounceDelay between them until Stop
 * clears the flag. Pulse and Bounce each stop the stored coroutine before starting their own.
 * OnEnable resets the scale and resumes bouncing that disabling interrupted.
 */
using UnityEngine;
using System.Collections;

public class Scaler : MonoBehaviour
{
    private Coroutine _animationCoroutine;
    private Vector3 _startScale;
    private bool _bouncing;

    public float MaxScale = 1.2f;
    public float PulseDuration = 1;
    public float BounceDelay;
    public bool BounceOnStart;

    void Awake ()
    {
        _startScale = transform.localScale;
    }

	void OnEnable()
	{
        transform.localScale = _startScale;

        if(_bouncing)
            Bounce();
    }

	void Start ()
    {
        if(BounceOnStart)
            Bounce();
	}

    void OnDisable ()
    {
        // Disabling halts the object's coroutines but leaves _bouncing true, so the handle is
        // cleared and Bounce's null check lets OnEnable restart it.
        _animationCoroutine = null;
    }

    public Coroutine Pulse ()
    {
        if(_animationCoroutine != null)
            StopCoroutine(_animationCoroutine);

        if(gameObject.activeInHierarchy)
            _animationCoroutine = StartCoroutine(DoPulse());

        return _animationCoroutine;
    }

    IEnumerator DoPulse ()
    {
        var startTime = Time.time;
        var scaleRatio = 1f;
        var halfDuration = PulseDuration / 2f;

        // Ends only when SmoothStep clamps at t >= 1 and returns exactly MaxScale. With
        // PulseDuration 1, each half takes 0.5 seconds.
        while(scaleRatio != MaxScale)
        {
            yield return null;
            float t = (Time.time - startTime) / halfDuration;
            scaleRatio = Mathf.SmoothStep(1f, MaxScale, t);
            transform.localScale = _startScale * scaleRatio;
        }

        startTime = Time.time;
        while(scaleRatio != 1f)
        {
            yield return null;
            float t = (Time.time - startTime) / halfDuration;
            scaleRatio = Mathf.SmoothStep(MaxScale, 1f, t);
            transform.localScale = _startScale * scaleRatio;
        }
    }

    public Coroutine Bounce ()
    {
        // An already running bounce is left alone rather than restarted.
        if(!_bouncing || _animationCoroutine == null)
        {
            _bouncing = true;

            if(_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);

            if(gameObject.activeInHierarchy)
                _animationCoroutine = StartCoroutine(DoBounce());
        }

        return _animationCoroutine;
    }

    private IEnumerator DoBounce ()
    {
        _bouncing = true;

        while(_bouncing)
        {
            // Runs DoPulse as a nested coroutine, so Stop takes effect only after the current
            // pulse and delay finish.
            yield return DoPulse();
            yield return new WaitForSeconds(BounceDelay);
        }
    }

    public void Stop()
    {
        _bouncing = false;
    }
}
