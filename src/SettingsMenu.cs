/*
 * Stores five player settings in PlayerPrefs (cloud particles, camera effects, camera zoom, music
 * volume and sound-effect volume) and keeps a settings panel's toggles and sliders in step with
 * them. Awake finds the controls by child name, and OnEnable copies the stored values into them
 * and their handle labels whenever the component is enabled. The OnXChanged handlers save each new
 * value and apply it to the clouds, the camera components, the music source or
 * SoundEffectsController. Initialize sends the saved values through those handlers, so stored
 * settings take effect without user input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class SettingsMenu : MonoBehaviour
{
    Toggle _useCloudParticlesToggle;
    Toggle _useCameraEffectsToggle;
    Slider _cameraZoomSlider;
    Slider _musicVolumeSlider;
    Slider _sfxVolumeSlider;
    Text _cameraZoomSliderHandleText;
    Text _musicVolumeSliderHandleText;
    Text _sfxVolumeSliderHandleText;
    public AudioSource MusicAudioSource;

    ParticleSystem _cloudParticleSystem;
    BloomOptimized _bloom;
    Colorful.ContrastVignette _vignette;

    public static bool UseCloudParticles
    {
        get
        {
            // Stored as 1 or 0. When the key is missing, mobile defaults to off and other
            // platforms to on.
            return PlayerPrefs.GetInt("Cloud Particles On", GameControl.IsMobile ? 0 : 1) != 0;
        }

        set
        {
            PlayerPrefs.SetInt("Cloud Particles On", value ? 1 : 0);
        }
    }

    public static bool UseCameraEffects
    {
        get
        {
            return PlayerPrefs.GetInt("Camera Effects On", GameControl.IsMobile ? 0 : 1) != 0;
        }
        set
        {
            PlayerPrefs.SetInt("Camera Effects On", value ? 1 : 0);
        }
    }

    public static float CameraZoom
    {
        get
        {
            // Falls back to 5.5 when no zoom has been saved.
            return PlayerPrefs.GetFloat("Camera Zoom", 5.5f);
        }
        set
        {
            PlayerPrefs.SetFloat("Camera Zoom", value);
        }
    }

    public static float MusicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("Music Volume", 1.0f);
        }
        set
        {
            PlayerPrefs.SetFloat("Music Volume", value);
        }
    }

    public static float SfxVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("Sfx Volume", 1.0f);
        }
        set
        {
            PlayerPrefs.SetFloat("Sfx Volume", value);
        }
    }

    public void Awake()
    {
        // Every lookup below throws if one of these named children is absent.
        var settingsList = transform.Find("SettingsList");
        var settingsSlidersList = transform.Find("SettingsSlidersList");
        _useCloudParticlesToggle = settingsList.Find("Cloud Particles Toggle").GetComponent<Toggle>();
        _useCameraEffectsToggle = settingsList.Find("Camera Effects Toggle").GetComponent<Toggle>();
        _cameraZoomSlider = settingsSlidersList.Find("Camera Zoom Panel").GetComponentInChildren<Slider>();
        _musicVolumeSlider = settingsSlidersList.Find("Music Volume Slider").GetComponentInChildren<Slider>();
        _sfxVolumeSlider = settingsSlidersList.Find("Sfx Volume Slider").GetComponentInChildren<Slider>();
        // Each slider's value label is the Text under its "Handle Slide Area" child.
        _cameraZoomSliderHandleText = _cameraZoomSlider.gameObject.transform.Find("Handle Slide Area").GetComponentInChildren<Text>();
        _musicVolumeSliderHandleText = _musicVolumeSlider.gameObject.transform.Find("Handle Slide Area").GetComponentInChildren<Text>();
        _sfxVolumeSliderHandleText = _sfxVolumeSlider.gameObject.transform.Find("Handle Slide Area").GetComponentInChildren<Text>();
    }

    void OnEnable()
    {

        _useCloudParticlesToggle.isOn = UseCloudParticles;
        _useCameraEffectsToggle.isOn = UseCameraEffects;
        _cameraZoomSlider.value = CameraZoom;
        MusicAudioSource.volume = MusicVolume;
        SoundEffectsController.Volume = SfxVolume;



        // Zoom shows one decimal, such as "5.5". Volumes show as percentages, so 0.756 becomes
        // "76".
        _cameraZoomSliderHandleText.text = CameraZoom.ToString("F1");
        _musicVolumeSlider.value = MusicVolume;
        _musicVolumeSliderHandleText.text = Mathf.Round(100 * MusicVolume).ToString();
        _sfxVolumeSlider.value = SfxVolume;
        _sfxVolumeSliderHandleText.text = Mathf.Round(100 * SfxVolume).ToString();
    }

    public void Initialize()
    {
        // Each handler saves the value it is given, so replaying the stored values leaves
        // PlayerPrefs unchanged.
        OnCloudToggleChanged(UseCloudParticles);
        OnCameraEffectsToggleChanged(UseCameraEffects);
        OnMusicVolumeChanged(MusicVolume);
        OnSfxVolumeChanged(SfxVolume);
    }

    public void OnCloudToggleChanged(bool value)
    {
        if (_cloudParticleSystem == null)
        {
            // Found once by name and cached, so later toggles skip the scene search.
            _cloudParticleSystem = GameObject.Find("MenuCloudParticles").GetComponent<ParticleSystem>();
        }
        UseCloudParticles = value;
        if (value)
        { 
            _cloudParticleSystem.Play();
        }
        else
        {
            _cloudParticleSystem.Stop();
            // Stop alone would let particles already emitted fade out. Clear removes them at once.
            _cloudParticleSystem.Clear();
        }
    }

    public void OnCameraEffectsToggleChanged(bool value)
    {
        UseCameraEffects = value;
        if (_bloom == null)
        {
            // Both effects are looked up on Camera.main the first time and cached. If the main
            // camera changes, the cached components are still used.
            _bloom = Camera.main.GetComponent<BloomOptimized>();
        }
        if (_vignette == null)
        {
            _vignette = Camera.main.GetComponent<Colorful.ContrastVignette>();
        }
        _bloom.enabled = value;
        _vignette.enabled = value;
    }

    public void OnCameraZoomChanged(float value)
    {
        // This writes to the same key that CameraZoom reads.
        PlayerPrefs.SetFloat("Camera Zoom", value);
        _cameraZoomSliderHandleText.text = value.ToString("F1");
    }

    public void OnMusicVolumeChanged(float value)
    {
        PlayerPrefs.SetFloat("Music Volume", value);
        // Unity's bool conversion is false for an unassigned or destroyed AudioSource, so the
        // volume is still saved in that case.
        if (MusicAudioSource)
        {
            MusicAudioSource.volume = value;
        }
        // This check lets Initialize run before Awake has found the label.
        if (_musicVolumeSliderHandleText != null)
        {
            _musicVolumeSliderHandleText.text = Mathf.Round(100 * value).ToString();
        }
    }

    public void OnSfxVolumeChanged(float value)
    {
        PlayerPrefs.SetFloat("Sfx Volume", value);
        SoundEffectsController.Volume = value;
        if (_sfxVolumeSliderHandleText != null)
        {
            _sfxVolumeSliderHandleText.text = Mathf.Round(100 * value).ToString();
        }
    }
}
