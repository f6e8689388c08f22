/*
 * Exercises the title menu through GameRun commands: moving between panels, showing saved slots,
 * asking before play and delete, keeping settings and language across a restart, and quitting.
 * Each command string, such as click, show, set, key or wait, goes to run.Do, and the returned
 * text is searched for the expected labels. Fade waits out each panel transition before the next
 * click. Slot files are written to disk with the game's own version number and header writer
 * before the slots panel opens. Restart starts the game anew inside the same run, which is how
 * stored state is checked.
 */
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Reusable commands: the start button opens the slots panel, Settings and Back move between
    /// panels, and Fade waits 1.5 seconds for a panel change to finish.
    /// </summary>
    const string OpenSlots = "click Canvas/Start Button Group/Start Button";
    const string Options = "click Canvas/Settings Button";
    const string Back = "click Canvas/Back Button";
    const string Fade = "wait 1.5";

    // A slot file as the game writes it, up to its header; the hero wears the first torso.
    static void SaveSlot(int index, string name, short life, int fame, short generation)
    {
        // The colour array gets one entry per rig index so the two arrays keep the same length;
        // every colour is left at its default.
        var rig = new sbyte[] { -1, -1, -1, -1, -1, -1, 0 };
        var colors = new Color32[rig.Length];
        // The file name is built from the slot index, so slot 0 writes SavedGame0.hgsave in
        // persistentDataPath.
        using (var writer = new BinaryWriter(File.Create(Path.Combine(Application.persistentDataPath, "SavedGame" + index + ".hgsave"))))
        {
            // The version number comes before the header, in that order.
            writer.Write(SaveLoadManager.SAVE_FILE_VERSION);
            new GameSaveInfo { Name = name, RemainingLife = life, Fame = fame, CurrentGeneration = generation, PlayerRigIndices = rig, PlayerRigColors = colors }.Save(writer);
        }
    }

    [Fact]
    public void TheMenuLeadsFromTheTitleToEachPanelAndBack()
    {
        using (var run = new GameRun())
        {
            // The title needs one fade before its start group shows the click prompt.
            Assert.Contains("Text \"Click to Start\"", run.Do(Fade, "show Canvas/Start Button Group"));
            Assert.Contains("\"Choose A Slot\"", run.Do(OpenSlots, Fade, "show Canvas/Header"));
            Assert.Contains("\"Options\"", run.Do(Options, Fade, "show Canvas/Header"));
            // The credits link is checked by the OpenURL line it writes; Back then returns to
            // Options.
            Assert.Contains("OpenURL: https://example.com/", run.Do("click Canvas/Main Buttons/Credits Button", Fade, "click Canvas/Credits/Link Button"));
            Assert.Contains("\"Options\"", run.Do(Back, Fade, "show Canvas/Header"));
            Assert.Contains("\"Change Language\"", run.Do("click Canvas/Main Buttons/Languages Button", Fade, "show Canvas/Header"));
            // Two Backs lead from the language panel to Options and then to the slots.
            run.Do(Back, Fade, Back, Fade);
            Assert.Contains("Game Slots", run.Do("show Canvas"));
            // One more Back from the slots returns to the title.
            Assert.Contains("\"Click to Start\"", run.Do(Back, Fade, "show Canvas"));
        }
    }

    [Fact]
    public void TheSlotsShowEachSavedGameOrAnEmptySlot()
    {
        using (var run = new GameRun())
        {
            SaveSlot(0, "Ada", 30, 120, 2);
            // Slot 1 has zero remaining life, which the panel shows as Game Over with a Stats
            // button in place of Load.
            SaveSlot(1, "Bo", 0, 80, 5);
            run.OpenSlots();
            string saved = run.Do("show Canvas/Game Slots/Slot 0");
            // Remaining life 30 and fame 120 appear as plain texts, generation 2 appears under its
            // label, and rig index 0 appears as the first torso sprite.
            foreach (string shown in new[] { "Name \"Ada\"", "Text \"30\"", "Text \"120\"", "Generation \"Generation 2\"", "Torso sprite:Hero Torso 1", "Text \"Load\"", "Delete Button" })
                Assert.Contains(shown, saved);
            string over = run.Do("show Canvas/Game Slots/Slot 1");
            Assert.Contains("Generation \"Game Over\"", over);
            Assert.Contains("Text \"Stats\"", over);
            // Slot 2 has no file, so it shows as an empty slot with Play and without stat icons.
            string empty = run.Do("show Canvas/Game Slots/Slot 2");
            Assert.Contains("Name \"Empty Slot\"", empty);
            Assert.Contains("Text \"Play\"", empty);
            Assert.DoesNotContain("Stat Icons", empty);
        }
    }

    [Fact]
    public void PlayOnAnEmptySlotAsksThenLoadsANewGame()
    {
        using (var run = new GameRun())
        {
            // Slot 1 has no file in this test, so Play asks about the tutorial first.
            run.Play(1);
            string box = run.Do("show MessageBox");
            Assert.Contains("Title \"Play Tutorial?\"", box);
            Assert.Contains("\"New Game\"", box);
            // Button 0 closes the box without loading anything: the box is gone and scene 0 stays
            // active.
            Assert.Contains("Error: no active object", run.Do("click MessageBox/MessageBox/Buttons/Button 0", "show MessageBox"));
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

            // Button 1 starts without the tutorial: the loading tip shows 30%, GameControl records
            // slot 1 with no tutorial, and 0.2 seconds later scene 1 is active.
            run.Do("click Canvas/Game Slots/Slot 1/Play Button", "click MessageBox/MessageBox/Buttons/Button 1");
            Assert.Contains("\"Loading: 30%\"", run.Do("show Canvas/Loading Tip"));
            Assert.Equal(1, GameControl.Instance.SaveSlotIndex);
            Assert.False(GameControl.Instance.Tutorial);
            run.Do("wait 0.2");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Fact]
    public void DeletingASlotAsksFirstThenErasesIt()
    {
        using (var run = new GameRun())
        {
            SaveSlot(0, "Ada", 30, 120, 2);
            run.OpenSlots();
            run.Do("click Canvas/Game Slots/Slot 0/Delete Button");
            Assert.Contains("Title \"Delete Save Game\"", run.Do("show MessageBox"));
            // Button 0 cancels, so the file stays.
            run.Do("click MessageBox/MessageBox/Buttons/Button 0");
            Assert.True(SaveLoadManager.SaveFileExists(0));
            // Button 1 confirms: the file is gone and the slot loses its delete button, like any
            // empty slot.
            run.Do("click Canvas/Game Slots/Slot 0/Delete Button", "click MessageBox/MessageBox/Buttons/Button 1");
            Assert.False(SaveLoadManager.SaveFileExists(0));
            Assert.DoesNotContain("Delete Button", run.Do("show Canvas/Game Slots/Slot 0"));
        }
    }

    [Fact]
    public void SettingsAreKeptForTheNextStartAndReachTheirTargets()
    {
        using (var run = new GameRun())
        {
            run.OpenSlots();
            // Both toggles start on, since one click each must leave them off; the sliders are set
            // directly to zoom 7, music 0.5 and effects 0.25.
            run.Do(Options, Fade,
                "click Canvas/Settings/SettingsList/Cloud Particles Toggle",
                "click Canvas/Settings/SettingsList/Camera Effects Toggle",
                "set Canvas/Settings/SettingsSlidersList/Camera Zoom Panel/Slider 7",
                "set Canvas/Settings/SettingsSlidersList/Music Volume Slider 0.5",
                "set Canvas/Settings/SettingsSlidersList/Sfx Volume Slider 0.25");
            // Six seconds after the restart the menu has loaded its stored settings and applied
            // them.
            run.Restart();
            run.Do("wait 6");
            // Each setting is checked on the object it drives: the cloud particles stop, both
            // camera effects are off, the music source and the effects controller take their
            // volumes, and the zoom is kept.
            Assert.False(GameObject.Find("MenuCloudParticles").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Camera.main.GetComponent<BloomOptimized>().enabled);
            Assert.False(Camera.main.GetComponent<Colorful.ContrastVignette>().enabled);
            Assert.Equal(0.5f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
            Assert.Equal(0.25f, SoundEffectsController.Volume);
            Assert.Equal(7f, SettingsMenu.CameraZoom);
            string settings = run.Do(OpenSlots, Fade, Options, Fade, "show Canvas/Settings");
            Assert.Contains("Cloud Particles Toggle [Toggle off]", settings);
            Assert.Contains("Camera Effects Toggle [Toggle off]", settings);
            // The panel shows zoom with one decimal and the volumes as percentages, so 0.5 shows
            // as 50 and 0.25 as 25.
            Assert.Contains("Handle \"7.0\"", settings);
            Assert.Contains("Handle \"50\"", settings);
            Assert.Contains("Handle \"25\"", settings);
        }
    }

    [Fact]
    public void ALanguageChangesTheMenuTextsAndIsKeptForTheNextStart()
    {
        using (var run = new GameRun())
        {
            run.OpenSlots();
            run.Do(Options, Fade, "click Canvas/Main Buttons/Languages Button", Fade);
            // Choosing Spanish relabels the open header at once, and after Back the Options header
            // is in Spanish too.
            Assert.Contains("\"Cambiar idioma\"", run.Do("click Canvas/Languages/Spanish", "show Canvas/Header"));
            Assert.Contains("\"Opciones\"", run.Do(Back, Fade, "show Canvas/Header"));
            run.Restart();
            // After the restart the title is in Spanish from the first fade, so the choice was
            // stored.
            Assert.Contains("\"Haz clic para empezar\"", run.Do(Fade, "show Canvas/Start Button Group"));
            Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
        }
    }

    [Fact]
    public void ALanguageTheTermsFileLacksLeavesTheLanguageAsItWas()
    {
        using (var run = new GameRun())
        {
            run.OpenSlots();
            run.Do(Options, Fade, "click Canvas/Main Buttons/Languages Button", Fade, "click Canvas/Languages/Spanish");
            // Points the English button at a language the terms file lacks; clicking it must leave
            // Spanish in place and the header unchanged.
            GameObject.Find("English").GetComponent<SetLanguage>()._Language = "Klingon";
            Assert.Contains("\"Cambiar idioma\"", run.Do("click Canvas/Languages/English", "show Canvas/Header"));
            Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
        }
    }

    /// <summary>
    /// Runs once for each way to quit, the Escape key and the Quit button on the options panel;
    /// each must set EngineHost.QuitRequested.
    /// </summary>
    [Theory]
    [InlineData("key Escape")]
    [InlineData("click Canvas/Main Buttons/Quit Button")]
    public void QuitEndsTheRun(string quit)
    {
        using (var run = new GameRun())
        {
            run.OpenSlots();
            run.Do(Options, Fade, quit);
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
