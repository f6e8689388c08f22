/*
 * Runs one play session: it finds the scene's world, player, camera and UI objects, then starts
 * the tutorial world, a loaded save or a new game world. Each turn follows one loop. StartTurn
 * queues actions and runs them, and when the queue is empty the game saves and waits. A node click
 * moves every character, the actions at the player's node are queued and run, and once they are
 * done the year goes up and the next turn starts. Actions wait in queues, one per priority, and a
 * higher priority runs first. The music, vignette, HUD panels and input all follow State,
 * ExecutingActions and the open menus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Colorful;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class GameManager : MonoBehaviour
{
    #region FixedCam
    [SerializeField]
    bool _fixedCamera = false;
    /// <summary>
    /// When set to true, the camera aims at the centre of the player's world area; when set to
    /// false, it follows the player again. It only changes the camera when the value actually
    /// changes.
    /// </summary>
    public bool FixedCamera
    {
        get
        {
            return _fixedCamera;
        }
        set
        {
            if (_fixedCamera != value)
            {
                _fixedCamera = value;
                if (_fixedCamera)
                {
                    CameraController.TargetPosition = PlayerHostWorldArea.Center;
                }
                else
                {
                    CameraController.TargetPosition = Player.transform.position;
                }
            }
        }
    }
    #endregion

    static GameManager _instance;
    public static GameManager Instance
    {
        get
        {
            return _instance;
        }
    }

    GameState _state;
    /// <summary>
    /// The setter calls RefreshGUI only when the value changes, so setting the same state twice
    /// does not redraw the UI.
    /// </summary>
    public GameState State
    {
        get
        {
            return _state;
        }
        private set
        {
            if (_state != value)
            {
                _state = value;
                RefreshGUI();
            }
        }
    }
        
    bool _executingActions = false;
    /// <summary>
    /// Unlike State, this setter calls RefreshGUI on every assignment, including when the value is
    /// the same.
    /// </summary>
    public bool ExecutingActions
    {
        get
        {
            return _executingActions;
        }
        set
        {
            _executingActions = value;
            RefreshGUI();
        }
    }

    public WorldBase World { get; private set; }
    public WorldArea PlayerHostWorldArea { get { return Player.HostWorldArea; } }        
    public Player Player { get; private set; }

    World _gameWorld;
    TutorialWorld _tutorialWorld;
    WorldInput _worldInput;
    CharacterControllerHuman _playerController;
    ActionGrid _actionGrid;
    /// <summary>
    /// Holds one queue per priority, where a priority is the list index. ExecuteTopAction scans
    /// from the last index down, so priority 1 runs before priority 0, and inside one priority the
    /// actions run in the order they were added.
    /// </summary>
    List<Queue<IActionable>> _actionList;
    IActionable _currentAction;

    public event Action<int> YearChanged;
    int _currentYear;

    /// <summary>
    /// YearChanged fires only when the value really changes. StartWorld raises the event itself so
    /// that listeners refresh even when the year is unchanged.
    /// </summary>
    public int CurrentYear
    {
        get
        {
            return _currentYear;
        }
        private set
        {
            if (_currentYear != value)
            {
                _currentYear = value;
                if (YearChanged != null)
                {
                    YearChanged(_currentYear);
                }
            }
        }
    }

    public int CurrentGeneration { get; set; }

    public Sidebar Sidebar { get; private set; }
    public FamePanel FamePanel { get; private set; }
    public SlidingPanel ActionBar { get; private set; }
    public BuildBar BuildBar { get; private set; }
    public Toaster Toaster { get; private set; }
    public QuestManager QuestManager { get; private set; }
    public EventView EventView { get; private set; }
    public CameraController CameraController { get; private set; }
    public CalloutHost WorldCalloutHost { get; private set; }
    public CalloutHost HudCalloutHost { get; private set; }
    public ScreenFader ScreenFader { get; private set; }
    public Node ForcedPlayerTarget { get; set; }

    GameObject _worldCanvas;
    GameObject _hudCanvas;
    CharacterView _characterView;

    SlidingPanel _openSideBarButtonPanel;
    DataBinding _fameView;

    TechTreeWindow _techTreeWindow;
    PauseMenu _pauseMenu;
    FastVignette _cameraVignette;
    AudioSource _musicSource;
    Coroutine _musicSwap;
    public AudioClip[] MusicClips;

    bool _tutorialBusy = false;

    public bool TutorialBusy
    {
        get
        {
            return _tutorialBusy;
        }
        set
        {
            if (_tutorialBusy != value)
            {
                _tutorialBusy = value;
                RefreshGUI();
            }
        }
    }

    public SpecialEventManager SpecialEventManager;

    public DoomTower DoomTower { get; set; }
    public int TotalFame { get; set; }
    public int TotalMoney { get; set; }
    public int TotalKills { get; set; }
    public int TotalBuilt { get; set; }
    public int TotalQuests { get; set; }

    /// <summary>
    /// The first GameManager becomes the static Instance. Everything else here is found by scene
    /// object name or type, so renaming those scene objects breaks startup.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(this);
            Debug.LogWarning("A redundant GameManager has been found and destroyed.");
        }

		Debug.Log ("Saved slot index == " + GameControl.Instance.SaveSlotIndex);


        _gameWorld = GameObject.Find("World").GetComponent<World>();
        _tutorialWorld = GameObject.Find("Tutorial World").GetComponent<TutorialWorld>();

        Player = GameObject.FindObjectOfType<Player>();
        _playerController = Player.GetComponent<CharacterControllerHuman>();
        _playerController.TargetNodeChanged += OnPlayerTargetChanged;

        _actionGrid = Player.GetComponentInChildren<ActionGrid>();
        _actionList = new List<Queue<IActionable>>();

        _hudCanvas = GameObject.Find("HUDCanvas");
        Sidebar = _hudCanvas.GetComponentInChildren<Sidebar>();

        _characterView = GameObject.Find("Character View").GetComponent<CharacterView>();
        _openSideBarButtonPanel = _hudCanvas.transform.Find("OpenSidebarButton").GetComponent<SlidingPanel>();

        FamePanel = GameObject.Find("FamePanel").GetComponent<FamePanel>();
        FamePanel.SetTopFamePanelVisibility();
        _fameView = FamePanel.GetComponentInChildren<DataBinding>();

        Toaster = _hudCanvas.GetComponentInChildren<Toaster>();

        ActionBar = GameObject.Find("ActionBar").GetComponent<SlidingPanel>();
        BuildBar = GameObject.FindObjectOfType<BuildBar>();
        EventView = GameObject.FindObjectOfType<EventView>();
        EventView.ActiveChanged += OnMenuOpenChanged;

        CameraController = Camera.main.GetComponent<CameraController>();
        _cameraVignette = Camera.main.GetComponent<FastVignette>();

        _worldCanvas = GameObject.Find("WorldCanvas");
        WorldCalloutHost = _worldCanvas.GetComponentInChildren<CalloutHost>();
        HudCalloutHost = _hudCanvas.GetComponentInChildren<CalloutHost>();
        ScreenFader = _hudCanvas.GetComponentInChildren<ScreenFader>();

        QuestManager = GetComponent<QuestManager>();

        _techTreeWindow = GameObject.Find("BlueprintsWindow").GetComponent<TechTreeWindow>();

        _pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
        _pauseMenu.OpenChanged += OnMenuOpenChanged;

        Camera.main.orthographicSize = SettingsMenu.CameraZoom;
        _worldInput = GetComponent<WorldInput>();

        SpecialEventManager = GetComponent<SpecialEventManager>();

    }

    /// <summary>
    /// Hooks this manager onto player, quest, build and combat events that feed the running totals
    /// and the GUI refresh, then starts a world.
    /// </summary>
    void Start()
    {
        Player.StatBonusReceived += OnPlayerStatBonusReceived;
        Player.Died += OnPlayerDied;
        _fameView.Source = Player;

        QuestManager.QuestsWindow.SlidingPanel.OpenChanged += OnMenuOpenChanged;
        QuestManager.QuestComplete += OnQuestComplete;

        _techTreeWindow.SlidingPanel.OpenChanged += OnMenuOpenChanged;

        Sidebar.Initialize();
        Sidebar.SlidingPanel.OpenChanged += OnSlidingPanelOpenChanged;

        BuildBar.NodeBuilt += OnNodeBuilt;

        (EventView.GetEvent(EventType.Combat) as CombatEvent).EnemyKilled += OnEnemyKilled;

        // Awake must have run first, because this uses references that Awake found, such as
        // EventView, Sidebar and the player.
        _musicSource = GetComponent<AudioSource> ();

        // The tutorial runs with generation -1 and never loads. Otherwise the game loads the save
        // slot if a file exists, or starts a new randomized character. If loading fails, the game
        // goes back to the menu.
        if (GameControl.Instance.Tutorial)
        {
            CharacterFactory.RandomizeCharacter(Player, CharacterType.All);
            _gameWorld.gameObject.SetActive(false);
            CurrentGeneration = -1;
            StartWorld(_tutorialWorld);
        }
        else
        {
            _tutorialWorld.gameObject.SetActive(false);
            World = _gameWorld;

            int slotNumber = GameControl.Instance.SaveSlotIndex;
            bool load = true;
            if (load && SaveLoadManager.SaveFileExists(slotNumber))
            {
                // A successful load restores the year, generation, world and quests through Load,
                // so the game goes straight to DoGameStart and skips StartWorld, which would
                // generate a new world.
                bool success = SaveLoadManager.Load(this, slotNumber);

                if (success)
                {
                    StartCoroutine(DoGameStart());
                }
                else
                {
                    // Loads the scene just before this one in the build order.
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
                }
            }
            else
            {
                CharacterFactory.RandomizeCharacter(Player, CharacterType.All);
                StartGameWorld();
            }

        }

        _gameWorld.transform.Find("CloudParticles").gameObject.SetActive(SettingsMenu.UseCloudParticles);
        _tutorialWorld.transform.Find("CloudParticles").gameObject.SetActive(SettingsMenu.UseCloudParticles);

        bool useCameraEffects = SettingsMenu.UseCameraEffects;
        Camera.main.GetComponent<BloomOptimized>().enabled = useCameraEffects;
        Camera.main.GetComponent<TiltShift>().enabled = useCameraEffects;
        Camera.main.GetComponent<FastVignette>().enabled = useCameraEffects;
        Camera.main.GetComponent<VintageFast>().enabled = useCameraEffects;

        // Calls the handler once by hand so that the vignette and heartbeat music match the loaded
        // or starting life before any change happens.
        Player.Life.RemainingLifeChanged += OnPlayerRemainingLifeChanged;
        OnPlayerRemainingLifeChanged(Player.Life.RemainingLife);
    }

    /// <summary>
    /// Switches to the given world and builds a fresh start. It takes the player out of the old
    /// world, generates the new one and closes every area. It then picks a random town in area 0 as
    /// home and gives the player 1000 money. Finally it registers each area's quests, clears
    /// pending actions and begins play through DoGameStart.
    /// </summary>
    void StartWorld(WorldBase world)
    {
        if (World != null)
        {
            // The player must be taken out of its old area and node before the new world places it
            // again, or it would be listed in two places.
            World.gameObject.SetActive(false);

            if (Player.HostWorldArea != null)
            {
                Player.HostWorldArea.RemoveCharacter(Player);
            }

            if (Player.HostNode != null)
            {
                Player.HostNode.RemoveCharacter(Player);
            }
        }

        World = world;
        World.gameObject.SetActive(true);
        QuestManager.Clear();
        World.Generate();

        foreach (WorldArea area in World.WorldAreas)
        {
            area.CloseAll();
        }

        // The town is picked from world area 0 only, using Random.Range with an exclusive upper
        // bound. With 3 towns the index is 0, 1 or 2.
        WorldArea startingArea = World.WorldAreas[0];
        List<Town> startingTowns = startingArea.Towns;
        Town startingTown = startingTowns[UnityEngine.Random.Range(0, startingTowns.Count)];

        // Any character already owning the chosen town is taken out of the town and the area and
        // then destroyed, so the player can take the town over.
        if (startingTown.Owner != null)
        {
            startingTown.RemoveCharacter(startingTown.Owner);
            startingArea.RemoveCharacter(startingTown.Owner);
            Destroy(startingTown.Owner.gameObject);
        }

        startingTown.AddCharacter(Player, true, true);
        Player.gameObject.SetActive(true);

        startingTown.Owner = Player;
        Player.HomeTown = startingTown;

        Player.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 1000));

        for (int i = 0, length = World.WorldAreas.Length; i < length; i++)
        {
            QuestManager.AddQuests(World.WorldAreas[i].Quests, World.WorldAreas[i]);
        }

        if (!FixedCamera)
        {
            Camera.main.transform.position = Player.transform.position;
        }

        CheckWorldMusic();
        
        World.OnNewGenerationStarted();

        if (FamePanel)
        {            
            FamePanel.SetTopFamePanelVisibility();
        }

        if (YearChanged != null)
        {
            YearChanged(_currentYear);
        }

        // Actions queued for the old world are dropped. If one was running, completing it by hand
        // detaches its handler and lets ExecuteTopAction move on.
        _actionList.Clear();

        if (ExecutingActions)
        {
            OnActionComplete(_currentAction);
        }

        StartCoroutine(DoGameStart());
    }

    /// <summary>
    /// Starts the main world from generation 1. Calling the quest reset after StartWorld means it
    /// acts on the newly generated world.
    /// </summary>
    public void StartGameWorld()
    {
        CurrentGeneration = 1;

        if (World != null)
        {
            World.gameObject.SetActive(false);
        }
                
        StartWorld(_gameWorld);

        _gameWorld.VisitAllWorldsQuest.Reset();
    }

    /// <summary>
    /// Mathf.Lerp clamps t to 0..1, so once duration has passed the volume lands exactly on
    /// endVolume and the loop ends. For example, with a duration of 0.5 the volume goes from the
    /// start value to the end value in half a second. Fading in aims at the "Music Volume" player
    /// pref, which is 1 if unset.
    /// </summary>
    public IEnumerator FadeMusic(float duration, Fade fadeDirection)
    {
        float startVolume = _musicSource.volume;
        float endVolume = fadeDirection == Fade.In ? PlayerPrefs.GetFloat("Music Volume", 1.0f) : 0.0f;

        float startTime = Time.time;
        while (_musicSource.volume != endVolume)
        {
            float t = (Time.time - startTime) / duration;
            _musicSource.volume = Mathf.Lerp(startVolume, endVolume, t);
            yield return null;
        }
    }

    /// <summary>
    /// Fades out quickly over 0.2 seconds only if something is playing, changes the clip, and then
    /// fades in over fadeTime.
    /// </summary>
    IEnumerator SwapAudioAndFade(MusicChangeType musicChangeType = MusicChangeType.Migration ,float fadeTime = 0.5f)
    {
        if (_musicSource.isPlaying)
        {
            yield return FadeMusic(0.2f, Fade.Out);
        }
        SwapMusic(musicChangeType);

        yield return FadeMusic(fadeTime, Fade.In);
    }

    /// <summary>
    /// Chooses a clip from MusicClips by the enum's number: CombatBossBattle uses index 2,
    /// NewGeneration index 3 and HeartBeat index 4. Combat uses index 0. Migration plays the area
    /// theme, unless remaining life is 10 or less, in which case it plays the heartbeat clip.
    /// </summary>
    public void SwapMusic(MusicChangeType musicChangeType = MusicChangeType.Migration)
    {
		if (musicChangeType == MusicChangeType.Migration)
        {
            if (Player.Life.RemainingLife <= 10)
                _musicSource.clip = MusicClips[(int)MusicChangeType.HeartBeat];
            else
                _musicSource.clip = PlayerHostWorldArea.ThemeMusic;
            _musicSource.Play();
        }
        else if (musicChangeType == MusicChangeType.Combat)
        {
            _musicSource.clip = MusicClips[0];
            _musicSource.Play();
        }
        else if (musicChangeType == MusicChangeType.CombatBossBattle)
        {
            _musicSource.clip = MusicClips[(int)MusicChangeType.CombatBossBattle];
            _musicSource.Play();
        }
        else if (musicChangeType == MusicChangeType.NewGeneration)
        {
            _musicSource.clip = MusicClips[(int)MusicChangeType.NewGeneration];
            _musicSource.Play();
        }
        else if (musicChangeType == MusicChangeType.HeartBeat)
        {
            _musicSource.clip = MusicClips[(int)MusicChangeType.HeartBeat];
            _musicSource.Play();
        }
    }

    /// <summary>
    /// Any earlier swap is stopped so that two fades never fight over the volume.
    /// </summary>
    public void ChangeMusicToTheme(MusicChangeType musicChangeType)
    {
        Debug.Log("ChangeMusicToTheme CHANGE");
        // The fades run inside the swap, so stopping the swap stops them too.
        if (_musicSwap != null)
        {
            StopCoroutine(_musicSwap);
        }
        _musicSwap = StartCoroutine(SwapAudioAndFade(musicChangeType, 0.25f));
    }

    /// <summary>
    /// Changes to the area theme when nothing is playing. It also changes when the clip differs
    /// from the theme, but only if life is above 10 and no event view is open, so the heartbeat and
    /// event music are not replaced.
    /// </summary>
    public void CheckWorldMusic()
    {
        if (!Player.Dead)
        {
            if (PlayerHostWorldArea)
            {
                if (!_musicSource.isPlaying || (_musicSource.clip != PlayerHostWorldArea.ThemeMusic && Player.Life.RemainingLife > 10 && !EventView.Active))
                {
                    if (_musicSwap != null)
                    {
                        StopCoroutine(_musicSwap);
                    }
                    _musicSwap = StartCoroutine(SwapAudioAndFade(MusicChangeType.Migration, 0.5f));
                }
            }
        }
    }
          
    /// <summary>
    /// True only while the game is in WaitingForPlayer state with no action running and no quest
    /// window, tech tree, event view, blocking message box or pause menu open. Input, the action
    /// bar and starting actions right away all depend on this.
    /// </summary>
    public bool WaitingForPlayerMove()
    {
        return (State == GameState.WaitingForPlayer && !(ExecutingActions || QuestManager.QuestsWindow.SlidingPanel.Open || _techTreeWindow.SlidingPanel.Open || EventView.Active || MessageBox.IsOpenAndBlocking || _pauseMenu.Open));
    }

    /// <summary>
    /// Snaps the camera to the player and fades the screen from white to clear over one second. It
    /// then opens the sidebar button, marks the player's area as discovered and starts the first
    /// turn.
    /// </summary>
    IEnumerator DoGameStart()
    {
        RefreshGUI();
        CameraController.transform.position = Player.transform.position;
        CameraController.TargetPosition = Player.transform.position;
        ScreenFader.Color = Color.white;
        yield return ScreenFader.FadeTo(new Color(1f, 1f, 1f, 0f), 1);
        _openSideBarButtonPanel.Open = true;
        PlayerHostWorldArea.OnDiscovered();
        StartTurn();

    }

    /// <summary>
    /// In debug builds, Ctrl+Alt plus a key changes player stats; adding Shift makes the magnitude
    /// -1. For example, Ctrl+Alt+Shift+M takes away 1000 money. Ctrl+Alt+T moves the player to the
    /// sidebar's target node.
    /// </summary>
    void Update()
    {
        if (Debug.isDebugBuild)
        {
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)))
            {
                int magnitude = 1;
                if ((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                {
                    magnitude = -1;
                }

                if (Input.GetKeyDown(KeyCode.L))
                {
                    Player.Life.Lifespan += 10 * magnitude;
                }
                if (Input.GetKeyDown(KeyCode.V))
                {
                    Player.Fame += 100 * magnitude;
                }
                if (Input.GetKeyDown(KeyCode.S))
                {
                    Player.Strength += 10 * magnitude;
                }
                if (Input.GetKeyDown(KeyCode.D))
                {
                    Player.Damage += 1 * magnitude;
                }
                if (Input.GetKeyDown(KeyCode.M))
                {
                    Player.Money += 1000 * magnitude;
                }
                if (Input.GetKeyDown(KeyCode.G))
                {
                    CurrentGeneration += magnitude;

                    if (BuildBar.SlidingPanel != null)
                    {
                        BuildBar.SlidingPanel.SetOpen(false, false);
                        BuildBar.SlidingPanel.SetOpen(true, false);
                    }
                }
                if (Input.GetKeyDown(KeyCode.C))
                {
                    if (magnitude > 0)
                    {
                        for (int i = 0; i < World.WorldAreas.Length; i++)
                        {
                            World.WorldAreas[i].OpenAll();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < World.WorldAreas.Length; i++)
                        {
                            World.WorldAreas[i].CloseAll();
                        }

                        PlayerHostWorldArea.OpenNeighbors(Player.WorldAreaCoords);
                    }
                }
                if (Input.GetKeyDown(KeyCode.T))
                {
                    Player.HostNode.RemoveCharacter(Player);
                    Sidebar.TargetNode.AddCharacter(Player, true, true);
                }
            }
        }

        // Normal gameplay keys are read only when no event view is open and the tutorial is not
        // busy. While an event view is open, Enter runs the selected action of its current
        // sequence instead.
        if (!EventView.Active && !TutorialBusy)
        {
            if (Input.GetKeyDown(KeyCode.X))
            {
                FixedCamera = !FixedCamera;
            }


            if (!Player.Dead && WaitingForPlayerMove() && Player.HostNode.Enterable && ActionBar.Open && !EventView.Active)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    OnEnterButtonClicked();
                }
            }

            if (State == GameState.WaitingForPlayer || QuestManager.QuestsWindow.SlidingPanel.Open)
            {
                if (Input.GetKeyDown(KeyCode.Q))
                {
                    QuestManager.QuestsWindow.SlidingPanel.ToggleOpen();
                }
            }

            if (State == GameState.WaitingForPlayer || _techTreeWindow.SlidingPanel.Open)
            {
                if (Input.GetKeyDown(KeyCode.B))
                {
                    _techTreeWindow.OpenWindow(0);
                }
            }

            // The number keys do two jobs. While the build bar is open, keys 1 to 6 run build
            // buttons 0 to 5; otherwise keys 1 and 2 click character view items 0 and 1.
            if (!Player.Dead && State == GameState.WaitingForPlayer)
            {
                if (BuildBar.SlidingPanel.Open)
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        BuildBar.RunBuildButtonBehavior(0);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        BuildBar.RunBuildButtonBehavior(1);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        BuildBar.RunBuildButtonBehavior(2);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha4))
                    {
                        BuildBar.RunBuildButtonBehavior(3);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha5))
                    {
                        BuildBar.RunBuildButtonBehavior(4);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha6))
                    {
                        BuildBar.RunBuildButtonBehavior(5);
                    }
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        _characterView.OnItemClicked(0);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        _characterView.OnItemClicked(1);
                    }
                }
            }

            if (!Player.Dead && Input.GetKeyDown(KeyCode.Escape))
            {
                _pauseMenu.ToggleMenu();
            }
        }
        else if (EventView.Active && !TutorialBusy)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (EventView.GetCurrentSequence() != null)
                {
                    EventView.GetCurrentSequence().DoSelectedAction();
                }
            }
        }

        // The world canvas is set to the HUD canvas's new state, so the two show and hide
        // together.
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            _hudCanvas.SetActive(!_hudCanvas.activeSelf);
            _worldCanvas.SetActive(_hudCanvas.activeSelf);
        }
    }

    /// <summary>
    /// Reached when a turn's actions are all done outside the Advancing state. Outside the tutorial
    /// it saves to the current slot, and then waits for the player unless the game is already over.
    /// </summary>
    void WaitForPlayer()
    {
        if (!GameControl.Instance.Tutorial)
        {
            SaveLoadManager.Save(this, GameControl.Instance.SaveSlotIndex);
        }

        if (State != GameState.GameOver)
        {
            State = GameState.WaitingForPlayer;
        }
    }
    
    /// <summary>
    /// Life at or below 10 tints the vignette red and switches to heartbeat music, unless an event
    /// view is open or the heartbeat is already playing. The same threshold of 10 is used in
    /// SwapMusic and CheckWorldMusic.
    /// </summary>
    void OnPlayerRemainingLifeChanged(int remainingLife)
    {
        Color lowHealthColor = new Color(1.0f, 0.5f, 0.5f, 1.0f);
        if (remainingLife > 10)
        {
            _cameraVignette.Color = Color.black;
        }
        else
        {
            _cameraVignette.Color = lowHealthColor;

            if (!EventView.Active && _musicSource.clip != MusicClips[(int)MusicChangeType.HeartBeat])
            {
                ChangeMusicToTheme(MusicChangeType.HeartBeat);
            }
        }
    }

    /// <summary>
    /// Only Fame and Money bonuses add to the run totals; every other bonus type is ignored.
    /// </summary>
    void OnPlayerStatBonusReceived(StatBonus statBonus)
    {
        switch (statBonus.Type)
        {
            case StatBonusType.Fame:
                TotalFame += statBonus.Value;
                break;
            case StatBonusType.Money:
                TotalMoney += statBonus.Value;
                break;
            default:
                break;
        }
    }

    void OnEnemyKilled()
    {
        TotalKills++;
    }

    void OnQuestComplete(Quest quest)
    {
        TotalQuests++;
    }

    void OnNodeBuilt()
    {
        TotalBuilt++;
    }

    /// <summary>
    /// Drops the pending actions and moves to GameOver, which makes RefreshGUI hide the gameplay
    /// panels. It sends the player's fame to the leaderboard, saves outside the tutorial, and then
    /// goes back to the menu scene.
    /// </summary>
    void OnPlayerDied(Character player)
    {
        _actionList.Clear();
        Debug.Log("Player lifespan depleted: Game Over");
        State = GameState.GameOver;
        _openSideBarButtonPanel.Open = false;
        if (Platform.Instance)
        {
            Platform.Instance.CheckAndUpdateLeaderboardScore(player.Fame); //submit fame to the leaderboard.
            Platform.Instance.CheckAchievementConditions();
        }
        if (!GameControl.Instance.Tutorial)
        {
            SaveLoadManager.Save(this, GameControl.Instance.SaveSlotIndex);
        }
        StartCoroutine(DoGameOver());
    }

    /// <summary>
    /// Fades to white over 4 seconds, marks the menu to show game over, clears tutorial mode and
    /// loads the scene before this one in the build order.
    /// </summary>
    IEnumerator DoGameOver()
    {
        yield return ScreenFader.FadeTo(Color.white, 4);
        GameControl.Instance.MenuGameOver = true;
        GameControl.Instance.Tutorial = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    public void OnNodeClicked(Node node)
    {
        if (node != null)
        {
            Coords coords = node.WorldAreaCoords;
            //needs to be before setting set player target
            Sidebar.TargetNode = node;

            // The move is only asked for within the player's current world area and when the
            // controller allows those coordinates. Otherwise the click only retargets the sidebar.
            if (!Player.Dead && node.HostWorldArea == Player.HostWorldArea && _playerController.CanMoveToCoords(coords))
            {
                _playerController.SetTargetCoords(coords);
            }
        }
    }

    /// <summary>
    /// While ForcedPlayerTarget is set, only that node triggers a move; any other target is ignored
    /// until the player picks it. Every character already on the target node is pointed at that
    /// node, and then the world advances one step.
    /// </summary>
    void OnPlayerTargetChanged(Node playerTarget)
    {
        if (playerTarget != null)
        {
            if (playerTarget == ForcedPlayerTarget || ForcedPlayerTarget == null)
            {
                ForcedPlayerTarget = null;
                for (int i = 0; i < playerTarget.Characters.Count; i++)
                {
                    playerTarget.Characters[i].Controller.TargetNode = playerTarget;
                }

                if (!FixedCamera && Player.Controller.TargetNode != null)
                {
                    CameraController.TargetPosition = Player.Controller.TargetNode.transform.position;
                }
                
                Advance();
            }
        }
    }

    /// <summary>
    /// The handler removes itself when it runs, so each Advance gets exactly one completion
    /// callback.
    /// </summary>
    void Advance() 
    {
        State = GameState.Advancing;
        World.MoveCharactersComplete += OnMoveCharactersComplete;
        World.MoveCharacters();
    }

    /// <summary>
    /// The list grows until it has an index for the priority. With an empty list and priority 1,
    /// two queues are added and the action goes into the second. The queue runs right away only
    /// when the game is idle and waiting; otherwise the current chain picks it up.
    /// </summary>
    public void AddAction(IActionable actionable, int priority = 0)
    {
        while (_actionList.Count - 1 < priority)
        {
            _actionList.Add(new Queue<IActionable>());
        }

        _actionList[priority].Enqueue(actionable);
        
        if (WaitingForPlayerMove())
        {
            ExecuteTopAction();
        }
    }

    /// <summary>
    /// Queues the actions of the player's new node. The other characters there come first, then the
    /// player, then the node itself, all at priority 0, so they run in that order. The move
    /// listener stays attached until AllActionsComplete.
    /// </summary>
    void OnMoveCharactersComplete()
    {
        World.MoveCharactersComplete -= OnMoveCharactersComplete;

        //set the sidebar target node to the player's newly constructed target node before adding a new turn action chain.
        Sidebar.TargetNode = Player.HostNode;

        Node hostNode = Player.HostNode;
                
        Player.MoveStarted += OnPlayerMovedDuringAction;
        foreach (Character character in hostNode.Characters)
        {
            if (character.HasAction() && !(character is Player))
            {
                AddAction(character);
            }
        }

        if (Player.HasAction())
        {
            Debug.Log("Player has Action, adding");
            AddAction(Player);
        }

        if (hostNode.HasAction())
        {
            AddAction(hostNode);
        }

        ExecuteTopAction();
    }

    /// <summary>
    /// If the player starts moving while actions are running, all queued actions are dropped and
    /// the destination's cell is opened. Only the quest manager is queued again.
    /// </summary>
    void OnPlayerMovedDuringAction(Character player)
    {
        Debug.Log("in OnPlayerMovedDuringAction " + Player.Controller.TargetNode);
        Player.Controller.TargetNode.HostWorldArea.Open(Player.Controller.TargetNode.WorldAreaCoords);
        _actionList.Clear();

        // Quest rewards are not tied to the node left behind.
        if (QuestManager.HasAction())
        {
            AddAction(QuestManager);
        }
    }
    
    /// <summary>
    /// Takes the first action from the highest non-empty priority. The != null check compares
    /// references, while Equals(null) uses Unity's override, which is true for a destroyed object;
    /// such entries are destroyed and skipped. When nothing runs, the turn chain goes on through
    /// AllActionsComplete.
    /// </summary>
    void ExecuteTopAction()
    {
        IActionable actionable = null;
        for (int i = _actionList.Count - 1; i >= 0; i--)
        {
            if (_actionList[i] != null)
            {
                if (_actionList[i].Count > 0)
                {                    
                    IActionable nextActionable = _actionList[i].Dequeue();

                    if (nextActionable != null)
                    {
                        if (!nextActionable.Equals(null))
                        {
                            actionable = nextActionable;
                            break;
                        }
                        else
                        {
                            Debug.LogWarning("Actionable in list has been destroyed. Actionable == " + nextActionable);
                            Destroy(nextActionable as UnityEngine.Object);
                        }
                    }
                }
            }
        }

        if (actionable != null && !actionable.Equals(null))
        {
            ExecutingActions = true;
            
            // The player's neighbouring cells are opened for the player's own actions and for
            // node, loot or quest actions, but not for other characters' actions.
            if (actionable is Player || !(actionable is Character))
            {
                PlayerHostWorldArea.OpenNeighbors(Player.WorldAreaCoords);
            }

            _currentAction = actionable;
            // The handler is attached before DoAction, so an action that completes at once still
            // reaches OnActionComplete.
            _currentAction.ActionComplete += OnActionComplete;

            Debug.Log("Action Started: " + actionable);
            _currentAction.DoAction();
        }
        else
        {
            AllActionsComplete();
        }

    }

    /// <summary>
    /// Detaches from the finished action and starts the next one, so actions run one after another,
    /// not side by side.
    /// </summary>
    void OnActionComplete(IActionable actionable)
    {
        Debug.Log("Action Complete: " + actionable);
        ExecutingActions = false;
        actionable.ActionComplete -= OnActionComplete;

        if (actionable == _currentAction)
        {
            _currentAction = null;
        }
        else
        {
            Debug.LogWarning("Action completed that is not _currentAction.");
        }


        ExecuteTopAction();
    }

    /// <summary>
    /// After a move (Advancing), the year goes up by one and a new turn starts unless the player is
    /// dead. After a turn start, the game saves and waits for input. A message box is shown when
    /// the player's age is exactly 150.
    /// </summary>
    void AllActionsComplete()
    {
        Player.MoveStarted -= OnPlayerMovedDuringAction;

        Debug.Log("All Actions Complete. State == " + State.ToString());
        if (State == GameState.Advancing)
        {            
            CurrentYear++;
            if (!Player.Dead)
            {
                if (Player.Life.Age == 150)
                {
                    MessageBox.Show(ScriptLocalization.Get("Cheat Death Title"), ScriptLocalization.Get("Cheat Death Message"));
                }

                StartTurn();
            }
        }
        else
        {
            WaitForPlayer();
        }
    }

    /// <summary>
    /// Moves to TurnStarting, updates the world and opens the neighbours. It then queues the loot
    /// hosts' actions and then the player's at priority 0 and runs them. Once they finish,
    /// AllActionsComplete sees a state other than Advancing and waits for the player.
    /// </summary>
    void StartTurn()
    {
        State = GameState.TurnStarting;

        //set the sidebar target node to the player's newly constructed target node before adding a new turn action chain.
        Sidebar.TargetNode = Player.HostNode;
        World.TurnStarted();
        PlayerHostWorldArea.OpenNeighbors(Player.WorldAreaCoords);
        CheckWorldMusic();

        Node hostNode = Player.HostNode;

        for (int i = 0; i < hostNode.LootHosts.Count; i++)
        {
            if (hostNode.LootHosts[i].HasAction())
            {
                AddAction(hostNode.LootHosts[i]);
            }
        }

        if (Player.HasAction())
        {
            
            AddAction(Player);
            
        }
        
        ExecuteTopAction();
    }


    void OnMenuOpenChanged(bool open)
    {
        RefreshGUI();
    }

    public void ClosePanels()
    {
        Sidebar.SlidingPanel.Open = false;
        FamePanel.SlidingPanel.Open = false;
    }

    /// <summary>
    /// Gameplay panels show unless an event view, quest window or tech tree is open, or the game is
    /// initializing or over. Input, the action bar, the build bar and the action grid work only
    /// while WaitingForPlayerMove is true. The camera is locked at all other times.
    /// </summary>
    public void RefreshGUI()
    {
        bool waitingForPlayerMove = WaitingForPlayerMove();

        bool gameplayState = (!EventView.Active && !QuestManager.QuestsWindow.SlidingPanel.Open && !_techTreeWindow.SlidingPanel.Open && State != GameState.Initializing && State != GameState.GameOver);
        Sidebar.SlidingPanel.Open = gameplayState;
        FamePanel.SlidingPanel.Open = gameplayState && !TutorialBusy;
        ActionBar.Open = waitingForPlayerMove && Player.HostNode.Enterable && !TutorialBusy;

        _worldInput.enabled = waitingForPlayerMove;
        _playerController.enabled = waitingForPlayerMove;
        _actionGrid.Fade(waitingForPlayerMove);
        BuildBar.SlidingPanel.Open = waitingForPlayerMove && Player.HostNode.TownImprovement && !TutorialBusy;

        CameraController.TargetLocked = !waitingForPlayerMove;

        if (!FixedCamera && waitingForPlayerMove)
        {
            CameraController.TargetPosition = Player.transform.position;
        }
    }

    void OnSlidingPanelOpenChanged(bool open)
    {
        CameraController.UseWorldOffset = open;
    }

    public void OnEnterButtonClicked()
    {
        SoundEffectsController.Play(SoundType.DoorOpen, 1f, 1f);
        Player.HostNode.PlayerEnters();
        ActionBar.Open = false;
    }

    /// <summary>
    /// Jumps 16 years ahead by running 16 world turns and moves without any actions, then adds one
    /// to the generation and resets the quests. If an event view is open, FirstTurnOfGeneration
    /// starts play once it closes.
    /// </summary>
    public void AdvanceGeneration()
    {
        State = GameState.Advancing;

        World.CloseAll();

        CurrentYear += 16;
        CurrentGeneration++;

        if (Platform.Instance)
        {
            Platform.Instance.m_nGenerations = CurrentGeneration;
            Platform.Instance.CheckAchievementConditions();
        }

        for (int i = 0; i < 16; i++)
        {
            World.TurnStarted();
            World.MoveCharacters();
        }

         World.OnNewGenerationStarted();
         QuestManager.Reset();

        if (EventView.Active)
        {
            EventView.ActiveChanged += FirstTurnOfGeneration;
        }        
    }

    /// <summary>
    /// Runs once per generation change, because it removes itself. The special event manager is
    /// queued at priority 1, so it runs before the priority 0 actions that StartTurn queues.
    /// </summary>
    void FirstTurnOfGeneration(bool active)
    {         
        if (!active)
        {
            if (FamePanel)
            {
               FamePanel.SetTopFamePanelVisibility();               
            }

            EventView.ActiveChanged -= FirstTurnOfGeneration;

            if (!GameControl.Instance.Tutorial)
            {
                AddAction(SpecialEventManager, 1);
            }

            StartTurn();
        }
    }
    
    public void UIButtonClicked()
    {
        float randomPitch = 1f;

        // Random.Range(0, 2) returns 0 or 1, so about half of the clicks get a pitch between 0.95
        // and 1.05.
        if (UnityEngine.Random.Range(0, 2) == 1) //randomize pitch up or down by 5%
        {
            randomPitch = UnityEngine.Random.Range(0.95f, 1.05f);
        }
        SoundEffectsController.Play(SoundType.ButtonClick, 1f, randomPitch);
    }

    public TechTreeWindow GetTechTreeWindow()
    {
        return _techTreeWindow;
    }

    /// <summary>
    /// The year is stored as Int16 and the generation as a byte, so they hold up to 32767 and 255.
    /// Every object is written before any connection, and Load reads them in exactly the same
    /// order.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write((System.Int16)CurrentYear);
        writer.Write((byte)CurrentGeneration);

        World.SaveObjects(writer);
        QuestManager.SaveObjects(writer);
        SpecialEventManager.Save(writer);

        World.SaveConnections(writer);
        QuestManager.SaveConnections(writer);
    }

    /// <summary>
    /// Reading must follow the order Save writes; SpecialEventManager also gets the file version.
    /// The year goes through the CurrentYear setter, so YearChanged fires if the year differs.
    /// </summary>
    public void Load(BinaryReader reader, int version)
    {
        CurrentYear = reader.ReadInt16();
        CurrentGeneration = reader.ReadByte();

        World.LoadObjects(reader);
        QuestManager.LoadObjects(reader);
        SpecialEventManager.Load(reader, version);

        World.LoadConnections(reader);
        QuestManager.LoadConnections(reader);
    }

    /// <summary>
    /// Initializing and GameOver hide the gameplay panels in RefreshGUI. Only WaitingForPlayer
    /// accepts moves, and Advancing decides whether a finished action chain adds a year.
    /// </summary>
    public enum GameState
    {
        Initializing,
        TurnStarting,
        WaitingForPlayer,
        Advancing,
        GameOver
    }

    public enum Fade
    {
        In, Out
    }

    /// <summary>
    /// Except for Migration and Combat, these values are used directly as indices into MusicClips.
    /// </summary>
    public enum MusicChangeType
    {
        Migration,
        Combat,
        CombatBossBattle,
        NewGeneration,
        HeartBeat,
        Death
    }

}
