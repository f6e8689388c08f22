using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// The numeric order of these values matters: SwitchToMenuState(int) casts a raw integer
    /// straight to this enum, and GoBack computes "previous state" by subtracting one for Title,
    /// Menu and SaveSlots. For example, Menu (1) minus one gives Title (0), and SaveSlots (2) minus
    /// one gives Menu (1). Inserting or reordering members shifts these integers.
    /// </summary>
    public enum MenuState
    {
        Title,
        Menu,
        SaveSlots,
        Settings,
        Timeline,
        Credits,
        GameOver,
        /// <summary>
        /// Not a screen of its own. It serves as a busy flag while a fade-out or scene load is
        /// running, and state changes, back navigation and URL opening are ignored while it is set.
        /// </summary>
        Transitioning,
        Languages
    };

    /// <summary>
    /// Stays null until LoadGameScene starts a load. A non-null value then blocks any further load
    /// request.
    /// </summary>
    private AsyncOperation _loadingOperation;
    public GameObject menuBackButton;
    public GameObject menuStartButtonGroup;
    public GameObject menuTitleGroup;
    public GameObject menuMainButtonGroup;
    public GameObject menuGameSlotsGroup;
    public GameObject menuSettingsGroup;
    public GameObject menuTimelineGroup;
    public GameObject menuCreditsGroup;
    public GameObject menuScreenFader;
    public Text loadingText;
    public GameObject menuLoadingTipPanel;
    public GameObject menuHeaderPanel;
    public GameObject menuSettingsButton;
    public GameObject menuBackSplashPanel;
    public GameObject menuGameOverPanel;
    public GameObject menuLanguagesPanel;

    /// <summary>
    /// The current screen, or Transitioning while a fade is in progress. ShowState writes the real
    /// target back here once the fade-out wait has finished.
    /// </summary>
    private MenuState _menuState;
    public SettingsMenu SettingsMenu;

    void Awake()
    {
        // The fader object's Animator is started on its "FadeIn" state as soon as the scene wakes,
        // before Start selects the first screen.
        if (menuScreenFader)
            menuScreenFader.GetComponent<Animator>().Play("FadeIn");
        if (loadingText)
            loadingText.text = string.Empty;
        // The game may have left the time scale at zero. WaitForSeconds in TransitionState runs on
        // scaled time, so without this reset the menu would never leave the fade-out wait.
        Time.timeScale = 1;
    }

    void Start()
    {
        // Settings are initialised before any screen is shown.
        SettingsMenu.Initialize();
        // A game-over flag on the shared GameControl instance makes the menu open on the game-over
        // screen instead of the title. ShowState clears that flag, so a later load of this scene
        // opens on Title again.
        if (GameControl.Instance.MenuGameOver)
            _menuState = MenuState.GameOver;
        else
            _menuState = MenuState.Title;
        // _menuState is Title or GameOver at this point, never Transitioning, so the guard in
        // SwitchToMenuState lets this first transition through.
        SwitchToMenuState(_menuState);
    }

    public void LoadGameScene()
    {
        // Refused during a fade, and refused once a load has begun, so repeated clicks cannot
        // start a second scene load.
        if(_menuState != MenuState.Transitioning && _loadingOperation == null)
        {
            _menuState = MenuState.Transitioning;
            // Panels are hidden at once with SetActive rather than faded, and only the loading tip
            // stays visible. _menuState is left at Transitioning from here on, so menu navigation
            // stays locked until the scene changes.
            loadingText.enabled = true;
            menuTitleGroup.SetActive(false);
            menuGameSlotsGroup.SetActive(false);
            menuSettingsGroup.SetActive(false);
            menuTimelineGroup.SetActive(false);
            menuCreditsGroup.SetActive(false);
            menuBackButton.SetActive(false);
            menuMainButtonGroup.SetActive(false);
            menuLoadingTipPanel.SetActive(true);
            menuHeaderPanel.SetActive(false);
            menuSettingsButton.SetActive(false);
            menuBackSplashPanel.SetActive(false);
            menuGameOverPanel.SetActive(false);
            menuLanguagesPanel.SetActive(false);
            // Loads the scene whose build index follows the active one, so the game scene must sit
            // directly after this menu in the build order.
            _loadingOperation = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
            StartCoroutine(ShowLoadProgress());
        }
    }

    IEnumerator ShowLoadProgress()
    {
        // Polls the load once per frame until it is done.
        while (!_loadingOperation.isDone)
        {
            // The yield comes before the update, so the first percentage appears one frame after
            // loading starts.
            yield return null;
            // progress runs from 0 to 1 and is shown as a whole-number percentage after the
            // localized "Loading" label. For example, progress 0.456 becomes 45.6, which the F0
            // format rounds to "46%".
            loadingText.text = string.Empty + string.Format(I2.Loc.ScriptLocalization.Get("Loading") + ": {0:F0}%", _loadingOperation.progress * 100);
        }
    }

    IEnumerator TransitionState(MenuState mstate)
    {
        // fadeTime is used only for the wait below. Each fade call passes its own literal 0.5
        // seconds.
        float fadeTime = 0.5f;

        // Every panel is faded out, whether or not it is currently visible, so the caller does not
        // need to know which screen is being left.
        menuBackButton.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuStartButtonGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuTitleGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuMainButtonGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuGameSlotsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuSettingsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuTimelineGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuCreditsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuLoadingTipPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuHeaderPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuSettingsButton.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuBackSplashPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuGameOverPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        menuLanguagesPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.Out, 0.5f);
        // Waits 0.5 + 0.8 = 1.3 seconds of scaled time, which covers the 0.5-second fades plus a
        // pause, before the next screen is built.
        yield return new WaitForSeconds(fadeTime + 0.8f);
        ShowState(mstate);
    }

    /// <summary>
    /// An integer overload that UI events can call with a plain number. The number maps through the
    /// enum order, for example 3 selects Settings.
    /// </summary>
    public void SwitchToMenuState(int mstate)
    {
        SwitchToMenuState((MenuState)mstate);
    }

    public void SwitchToMenuState(MenuState mstate)
    {
        // While a transition is running, further requests are dropped, not queued. The first
        // request wins.
        if(_menuState != MenuState.Transitioning)
        {
            // The Transitioning flag is set here and cleared only when ShowState runs at the end
            // of TransitionState.
            _menuState = MenuState.Transitioning;
            StopCoroutine("TransitionState");
            StartCoroutine(TransitionState(mstate));
        }
    }

    /// <summary>
    /// Sets the state directly and builds that screen. Each case first sets which panels are
    /// active, then sets localized header text, then fades the panels of the new screen back in
    /// over 0.5 seconds.
    /// </summary>
    public void ShowState(MenuState mstate)
    {
        _menuState = mstate;
        switch(_menuState)
        {
            case MenuState.Title:
                menuBackButton.SetActive(false);
                menuStartButtonGroup.SetActive(true);
                menuTitleGroup.SetActive(true);
                menuMainButtonGroup.SetActive(false);
                menuGameSlotsGroup.SetActive(false);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuHeaderPanel.SetActive(false);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(false);
                menuGameOverPanel.SetActive(false);
                menuLanguagesPanel.SetActive(false);
                // The title screen hides the "More Button" child and relabels the "Start Button"
                // child's Text. Both children are looked up by name, so renaming them in the
                // hierarchy breaks this case.
                menuStartButtonGroup.transform.Find("More Button").gameObject.SetActive(false);
                menuStartButtonGroup.transform.Find("Start Button").Find("Text").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("Click to Start");
                menuStartButtonGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuTitleGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
            case MenuState.Menu:
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(false);
                // The slot group is activated before RefreshAllSaveSlotUIs, because
                // GetComponentsInChildren without includeInactive skips components on inactive
                // objects.
                menuGameSlotsGroup.SetActive(true);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuHeaderPanel.SetActive(true);
                menuSettingsButton.SetActive(true);
                menuBackSplashPanel.SetActive(true);
                menuGameOverPanel.SetActive(false);
                menuLanguagesPanel.SetActive(false);
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Choose A Slot");
                RefreshAllSaveSlotUIs();
                menuBackButton.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuHeaderPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuSettingsButton.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuBackSplashPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuGameSlotsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
            // Unlike Menu, this case leaves the active state of the header panel and the back
            // button unchanged, and fades in only the slot group.
            case MenuState.SaveSlots:
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(false);
                menuGameSlotsGroup.SetActive(true);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(false);
                menuGameOverPanel.SetActive(false);
                menuLanguagesPanel.SetActive(false);
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Choose A Slot");
                RefreshAllSaveSlotUIs();
                menuGameSlotsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
            case MenuState.Settings:
                menuBackButton.SetActive(true);
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(true);
                menuGameSlotsGroup.SetActive(false);
                menuSettingsGroup.SetActive(true);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(true);
                menuGameOverPanel.SetActive(false);
                menuLanguagesPanel.SetActive(false);
                // The child named "LeaderBoard" is hidden inside the main button group every time
                // the options screen is shown.
                menuMainButtonGroup.transform.Find("LeaderBoard").gameObject.SetActive(false);
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Options");
                menuBackButton.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuHeaderPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuBackSplashPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuSettingsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuMainButtonGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
            // This case only sets which panels are active and the header text. It makes no Fader
            // calls.
            case MenuState.Timeline:
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(false);
                menuGameSlotsGroup.SetActive(false);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(true);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(false);
                menuGameOverPanel.SetActive(false);
                menuLanguagesPanel.SetActive(false);
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Timeline");
            break;
            case MenuState.Credits:
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(false);
                menuGameSlotsGroup.SetActive(false);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(true);
                menuLoadingTipPanel.SetActive(false);
                menuHeaderPanel.SetActive(true);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(true);
                menuGameOverPanel.SetActive(false);
                menuBackButton.SetActive(true);
                menuLanguagesPanel.SetActive(false);
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Credits");
                menuBackButton.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuHeaderPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuCreditsGroup.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuBackSplashPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
            case MenuState.GameOver:
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(false);
                menuGameSlotsGroup.SetActive(false);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuHeaderPanel.SetActive(false);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(false);
                menuGameOverPanel.SetActive(true);
                menuBackButton.SetActive(true);
                menuLanguagesPanel.SetActive(false);
                // The "GameOverButtons" child is hidden, and the game-over flag is cleared so this
                // screen is shown only once per game over.
                menuGameOverPanel.transform.Find("GameOverButtons").gameObject.SetActive(false);
                GameControl.Instance.MenuGameOver = false;
                menuBackButton.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuGameOverPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
            case MenuState.Languages:
                menuStartButtonGroup.SetActive(false);
                menuTitleGroup.SetActive(false);
                menuMainButtonGroup.SetActive(false);
                menuGameSlotsGroup.SetActive(false);
                menuSettingsGroup.SetActive(false);
                menuTimelineGroup.SetActive(false);
                menuCreditsGroup.SetActive(false);
                menuLoadingTipPanel.SetActive(false);
                menuHeaderPanel.SetActive(true);
                menuSettingsButton.SetActive(false);
                menuBackSplashPanel.SetActive(true);
                menuGameOverPanel.SetActive(false);
                menuBackButton.SetActive(true);
                menuLanguagesPanel.SetActive(true);
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Change Language");
                menuBackButton.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuHeaderPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuLanguagesPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
                menuBackSplashPanel.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.5f);
            break;
        }
    }

    /// <summary>
    /// Ignored during transitions. The back target depends on the current screen: Menu goes to
    /// Title, SaveSlots goes to Menu, and Settings, Timeline and GameOver go to Menu. Credits and
    /// Languages return to Settings.
    /// </summary>
    public void GoBack()
    {
        if (_menuState != MenuState.Transitioning)
        {
            // These three states rely on the enum being numbered in that order. For Title, the
            // subtraction produces an integer with no named member.
            if (_menuState == MenuState.Title || _menuState == MenuState.Menu || _menuState == MenuState.SaveSlots)
            {
                SwitchToMenuState(_menuState - 1);
            }
            else
            {
                switch (_menuState)
                {
                    case MenuState.Settings:
                        SwitchToMenuState(MenuState.Menu);
                        break;
                    case MenuState.Timeline:
                        SwitchToMenuState(MenuState.Menu);
                        break;
                    case MenuState.GameOver:
                        SwitchToMenuState(MenuState.Menu);
                        break;
                    case MenuState.Credits:
                        SwitchToMenuState(MenuState.Settings);
                        break;
                    case MenuState.Languages:
                        SwitchToMenuState(MenuState.Settings);
                        break;
                }
            }
        }
    }

    public void GoToDalreFenWebsite()
    {
        // An external page is opened only when no transition is running.
        if (_menuState != MenuState.Transitioning)
        {
            Application.OpenURL("http://www.dalrefen.com");
        }
    }

    /// <summary>
    /// Opens the given address unless a fade is in progress.
    /// </summary>
    public void OpenUrl(string url)
    {
        if (_menuState != MenuState.Transitioning)
        {
            Application.OpenURL(url);
        }
    }

    public void MainMenuButtonClicked()
    {
        var rPitch = 1f;
        // Random.Range(int, int) excludes its upper bound, so this picks 0 or 1 and half of all
        // clicks get a pitch between 0.95 and 1.05. The other half play at pitch 1.
        if (Random.Range(0, 2) == 1)
            rPitch = Random.Range(0.95f, 1.05f);
        SoundEffectsController.Play(SoundType.ButtonClick, 1f, rPitch);
    }

    public void OnTitleScreenClicked()
    {
        // The sound plays even when the following switch is dropped because a transition is
        // already running.
        SoundEffectsController.Play(SoundType.DefensePing, 0.3f, 1f);
        SwitchToMenuState(MenuState.Menu);
    }

    /// <summary>
    /// Re-applies the localized header text, but only while the languages screen is shown. Headers
    /// of other screens are refreshed only when ShowState runs again.
    /// </summary>
    public void RefreshHeaderText()
    {
        if (_menuState == MenuState.Languages)
        {
            // Unity's overloaded bool check on the object skips the update if the header panel
            // reference is missing or destroyed.
            if (menuHeaderPanel)
                menuHeaderPanel.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Change Language");
        }
    }

    public void RefreshAllSaveSlotUIs()
    {
        // Collects every SaveSlotUI under the slot group, so slots are found through the hierarchy
        // rather than by fields. Components on inactive children are not included.
        var saveSlotUIs = menuGameSlotsGroup.GetComponentsInChildren<SaveSlotUI>();
        // An empty result means there is nothing to refresh.
        if (saveSlotUIs != null && saveSlotUIs.Length > 0)
        {
            for (var i = 0; i < saveSlotUIs.Length; i++)
            {
                // Each slot refreshes itself, in hierarchy order.
                saveSlotUIs[i].Refresh();
            }
        }
    }
}
