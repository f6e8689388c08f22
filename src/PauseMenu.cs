/*
 * Pause overlay driven by its Open property. Opening shows it, raises OpenChanged, stops time
 * outside the WaitingForPlayer state and focuses the last button. Closing restores time and fades
 * out in a coroutine, then hides the menu and raises OpenChanged(false). Exit loads the scene at
 * the build index just below the current one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
	public event Action<bool> OpenChanged;

    private AsyncOperation _loadingOperation;

    private Button[] _buttons;
    private Fader _fader;
    private Scaler _scaler;

    /// <summary>
    /// The time scale restored on close; it starts at 1, so OnDisable has a value even if the menu
    /// never paused time.
    /// </summary>
    private float _savedTimeScale = 1.0f;

    public bool Open
    {
        // Open stays true during the fade-out, because the object is deactivated only when DoClose
        // finishes.
        get { return gameObject.activeSelf; }
        set
        {
            if (Open != value)
            {
                if (value)
                {
                    gameObject.SetActive(true);
                    OpenChanged(true);

                    // In WaitingForPlayer time keeps running and the saved value is not updated.
                    if (GameManager.Instance.State != GameManager.GameState.WaitingForPlayer)
                    {
                        _savedTimeScale = Time.timeScale;
                        Time.timeScale = 0;
                    }

                    SoundEffectsController.Play(SoundType.OpenWindow);
                    EventSystem.current.SetSelectedGameObject(_buttons[_buttons.Length - 1].gameObject);

                    // Time.timeScale is usually zero by now, so the fade-in runs only when time
                    // was left running; otherwise alpha is set to 1 at once.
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
                else
                {
                    if (GameManager.Instance.State != GameManager.GameState.WaitingForPlayer)
                    {
                        Time.timeScale = _savedTimeScale;
                    }

                    StartCoroutine(DoClose());
                }
            }
        }
    }

    void Awake()
    {
        _fader = GetComponentInChildren<Fader>();
        _scaler = GetComponentInChildren<Scaler>();
        
        _buttons = transform.Find("PauseMenuBackground").GetComponentsInChildren<Button>();

        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Runs whenever the menu is deactivated, including the end of DoClose, and restores the
        // saved scale again.
        Time.timeScale = _savedTimeScale;
    }

    public void Show()
    {
        if (!Open)
        {
            Open = true;
        }
    }

    public void OnExitClicked()
    {
        // Once a load has started, further Exit clicks are ignored, and so is Resume.
        if (_loadingOperation == null)
        {
            GameControl.Instance.Tutorial = false;
            // From build index 2, for example, this loads index 1.
            _loadingOperation = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex - 1);
        }
    }

    public void OnResumeClicked()
    {
        if (_loadingOperation == null)
        {
            Open = false;
        }
    }

    IEnumerator DoClose()
    {
        // Waits on the value returned by the fade-out before hiding the menu.
        yield return _fader.Fade(Fader.FadeDirection.Out, 0.25f);

        gameObject.SetActive(false);
        OpenChanged(false);
    }

	public void ToggleMenu() {
		Open = !Open;
	}
}
