// Part of the start: builds the main menu scene (build index 0) as the scene file would hold it: the objects, children
// and inspector fields the menu's code finds or reads, with the listeners the inspector would wire. Art is blank.
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static class MainMenuScene
    {
        const int SlotCount = 3;
        static readonly string[] Languages = { "English", "Spanish" };

        public static void Build()
        {
            Obj("GameControl", null, typeof(GameControl));

            GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(BloomOptimized), typeof(Colorful.ContrastVignette), typeof(ForceCameraAspectRatio));
            camera.transform.position = new Vector3(0f, 0f, -10f);

            GameObject sounds = Obj("SoundEffects", null, typeof(AudioSource), typeof(SoundEffectsController));
            sounds.GetComponent<SoundEffectsController>().SfxClips = Clips(typeof(SoundType));

            GameObject music = Obj("Music", null, typeof(AudioSource), typeof(MusicManager));

            Obj("MenuCloudParticles", null, typeof(ParticleSystem));

            PlatformSelector selector = Obj("PlatformSelector", null, typeof(PlatformSelector)).GetComponent<PlatformSelector>();
            selector._steamPlatform = Obj("SteamPlatform", null, typeof(SteamPlatform));
            selector._iosPlatform = Obj("iOSPlatform", null, typeof(iOSPlatform));
            selector._androidPlatform = Obj("AndroidPlatform", null, typeof(AndroidPlatform));

            GameObject canvas = Ui("Canvas", null, typeof(Canvas), typeof(MainMenu), typeof(QuitScript));
            MainMenu menu = canvas.GetComponent<MainMenu>();
            Transform root = canvas.transform;

            menu.menuScreenFader = Ui("Screen Fader", root, typeof(Animator));
            menu.menuTitleGroup = Panel("Title", root, true);

            menu.menuStartButtonGroup = Panel("Start Button Group", root, true);
            Label("Text", MenuButton(menu, "Start Button", menu.menuStartButtonGroup.transform, menu.OnTitleScreenClicked).transform);
            MenuButton(menu, "More Button", menu.menuStartButtonGroup.transform, () => menu.SwitchToMenuState((int)MainMenu.MenuState.Menu));

            menu.menuBackSplashPanel = Panel("Back Splash", root, false);
            menu.menuHeaderPanel = Panel("Header", root, false);
            Label("Text", menu.menuHeaderPanel.transform);
            menu.menuBackButton = MenuButton(menu, "Back Button", root, menu.GoBack, typeof(Fader)).gameObject;
            menu.menuBackButton.SetActive(false);
            menu.menuSettingsButton = MenuButton(menu, "Settings Button", root, () => menu.SwitchToMenuState((int)MainMenu.MenuState.Settings), typeof(Fader)).gameObject;
            menu.menuSettingsButton.SetActive(false);

            menu.menuGameSlotsGroup = Panel("Game Slots", root, false);
            for (int i = 0; i < SlotCount; i++)
                BuildSaveSlot(menu, menu.menuGameSlotsGroup.transform, i);

            menu.menuSettingsGroup = Panel("Settings", root, false);
            menu.SettingsMenu = BuildSettings(menu.menuSettingsGroup, music.GetComponent<AudioSource>());

            menu.menuMainButtonGroup = Panel("Main Buttons", root, false);
            Transform mainButtons = menu.menuMainButtonGroup.transform;
            MenuButton(menu, "Credits Button", mainButtons, () => menu.SwitchToMenuState((int)MainMenu.MenuState.Credits));
            MenuButton(menu, "Languages Button", mainButtons, () => menu.SwitchToMenuState((int)MainMenu.MenuState.Languages));
            MenuButton(menu, "Timeline Button", mainButtons, () => menu.SwitchToMenuState((int)MainMenu.MenuState.Timeline));
            MenuButton(menu, "LeaderBoard", mainButtons, selector.ShowLeaderboardUI);
            MenuButton(menu, "Achievements Button", mainButtons, selector.ShowAchievementsUI);
            MenuButton(menu, "Website Button", mainButtons, menu.GoToDalreFenWebsite);
            Button("Quit Button", mainButtons, canvas.GetComponent<QuitScript>().QuitGame);

            menu.menuTimelineGroup = Panel("Timeline", root, false);
            menu.menuCreditsGroup = Panel("Credits", root, false);
            Transform credits = menu.menuCreditsGroup.transform;
            ScrollButtonScript scroll = Ui("Scroll", credits, typeof(Scrollbar), typeof(ScrollButtonScript)).GetComponent<ScrollButtonScript>();
            scroll.ScrollBarTarget = scroll.GetComponent<Scrollbar>();
            Button("Scroll Up", credits, () => scroll.Scroll(-0.25f));
            Button("Scroll Down", credits, () => scroll.Scroll(0.25f));
            MenuButton(menu, "Link Button", credits, () => menu.OpenUrl("https://example.com/"));

            menu.menuGameOverPanel = Panel("Game Over", root, false);
            Ui("GameOverButtons", menu.menuGameOverPanel.transform);

            menu.menuLanguagesPanel = Panel("Languages", root, false);
            foreach (string language in Languages)
            {
                Button button = MenuButton(menu, language, menu.menuLanguagesPanel.transform, null, typeof(SetLanguage));
                SetLanguage setLanguage = button.GetComponent<SetLanguage>();
                setLanguage._Language = language;
                button.onClick.AddListener(setLanguage.ApplyLanguage);
                button.onClick.AddListener(menu.RefreshHeaderText);
            }

            menu.menuLoadingTipPanel = Panel("Loading Tip", root, false);
            menu.loadingText = Label("Loading Text", menu.menuLoadingTipPanel.transform);

            MessageBox(null, typeof(Canvas));
        }

        // A save slot: its name, life and fame, generation, character preview and buttons.
        static void BuildSaveSlot(MainMenu menu, Transform parent, int index)
        {
            GameObject go = Ui("Slot " + index, parent, typeof(Image), typeof(SaveSlotUI));
            Transform t = go.transform;
            SaveSlotUI slot = go.GetComponent<SaveSlotUI>();
            slot.SlotIndex = index;
            slot.Title = Ui("Title", t);
            Label("Name", slot.Title.transform);
            slot.StatIcons = Ui("Stat Icons", t);
            Label("Text", Ui("Life", slot.StatIcons.transform, typeof(Image)).transform);
            Label("Text", Ui("Fame", slot.StatIcons.transform, typeof(Image)).transform);
            slot.GenerationsText = Label("Generation", t).gameObject;
            slot.Character = Ui("Character", t);
            GameScene.BuildRig(slot.Character.transform);
            Button play = MenuButton(menu, "Play Button", t, slot.OnPlayClicked);
            Label("Text", play.transform);
            slot.PlayButton = play.gameObject;
            slot.DeleteButton = MenuButton(menu, "Delete Button", t, slot.OnDeleteSlotClicked).gameObject;
            slot.TimelineButton = MenuButton(menu, "Timeline Button", t, () => menu.SwitchToMenuState((int)MainMenu.MenuState.Timeline)).gameObject;
            slot.RandomizeButton = Ui("Randomize Button", t);
            slot.NameInputField = Ui("Name Input", t, typeof(InputField));
        }

        static SettingsMenu BuildSettings(GameObject group, AudioSource music)
        {
            SettingsMenu settings = group.AddComponent<SettingsMenu>();
            settings.MusicAudioSource = music;
            Transform list = Ui("SettingsList", group.transform).transform;
            Ui("Cloud Particles Toggle", list, typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(settings.OnCloudToggleChanged);
            Ui("Camera Effects Toggle", list, typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(settings.OnCameraEffectsToggleChanged);
            Transform sliders = Ui("SettingsSlidersList", group.transform).transform;
            HandleSlider("Slider", Ui("Camera Zoom Panel", sliders).transform, 3f, 8f, settings.OnCameraZoomChanged);
            HandleSlider("Music Volume Slider", sliders, 0f, 1f, settings.OnMusicVolumeChanged);
            HandleSlider("Sfx Volume Slider", sliders, 0f, 1f, settings.OnSfxVolumeChanged);
            return settings;
        }

        static void HandleSlider(string name, Transform parent, float min, float max, UnityAction<float> onChanged)
        {
            Slider slider = Ui(name, parent, typeof(Slider)).GetComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.onValueChanged.AddListener(onChanged);
            Label("Handle", Ui("Handle Slide Area", slider.transform).transform);
        }

        // A panel the menu switches and fades.
        static GameObject Panel(string name, Transform parent, bool active)
        {
            GameObject panel = Ui(name, parent, typeof(Fader));
            panel.SetActive(active);
            return panel;
        }

        // A menu button: its action, then the menu's click sound.
        static Button MenuButton(MainMenu menu, string name, Transform parent, UnityAction onClick, params Type[] components)
        {
            Button button = Button(name, parent, onClick, components);
            // The click sound, like every listener these builders wire, is added with AddListener
            // rather than saved in the scene; unlike an inspector-wired call, Unity's
            // RemoveAllListeners would remove it.
            button.onClick.AddListener(menu.MainMenuButtonClicked);
            return button;
        }
    }
}
