/*
 * Holds the audio, video and mouse settings, saves them in PlayerPrefs and applies them to the
 * engine. Each setting has a property whose getter reads the saved value and whose setter mirrors
 * it into a serialized field and its UI widget, saves it and applies it. Start writes defaults on
 * first launch, hooks the widgets' change events to the setters, then re-applies every saved value
 * so the engine and the UI agree. A widget change calls its setter, which sets the widget to the
 * same value again, so no further change event follows.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    /// <summary>
    /// Audio and video are panels switched by ChangeMenu.
    /// </summary>
    [Header("Audio")]
    [SerializeField] private GameObject audio;
    [SerializeField] private Button audioButton;
    [Space(15)]
    public AudioMixer mainMixer;
    public Slider masterSlider;
    public Slider musicSlider;
    public Slider soundSlider;
    [Space(30)]
    [SerializeField] private float m_masterVolume;
    [SerializeField] private float m_musicVolume;
    [SerializeField] private float m_soundVolume;

    [Header("Video")]
    [SerializeField] private GameObject video;
    [SerializeField] private Button videoButton;
    [Space(15)]
    [SerializeField] private int m_currentQualityIndex;
    public TMP_Dropdown qualityDropdown;
    [Space(15)]
    [SerializeField] private int m_currentResolutionIndex;
    public TMP_Dropdown resolutionDropdown;
    [Space(15)]
    [SerializeField] private int m_fpsLimit;
    public Slider fpsSlider;
    [Space(15)]
    [SerializeField] private bool m_vSync;
    public Toggle vSyncToggle;
    [Space(15)]
    [SerializeField] private bool m_fullscreen;
    public Toggle fullscreenToggle;
    [Space(15)]
    [SerializeField] private float m_sensitivity;
    public Slider sensitivitySlider;

    /// <summary>
    /// Fixed list offered in the resolution dropdown; a resolution index is a position in this
    /// array.
    /// </summary>
    private Resolution[] resolutions = new Resolution[]
    {
        new Resolution{ width = 1920, height = 1080 },
        new Resolution{ width = 1600, height = 900 },
        new Resolution{ width = 1366, height = 768 },
        new Resolution{ width = 1280, height = 720 }
    };

    #region Properties

    public float masterVolume
    {
        get { return PlayerPrefs.GetFloat("Master"); }
        set
        {
            m_masterVolume = value;
            if (masterSlider != null)
            {
                masterSlider.value = value; 
            }
            PlayerPrefs.SetFloat("Master", value);
            // The value goes to the mixer's exposed parameter unchanged, so slider values are in
            // the mixer's own units.
            mainMixer.SetFloat("MasterVolume", value);
        }
    }
    public float musicVolume
    {
        get { return PlayerPrefs.GetFloat("Music"); }
        set
        {
            m_musicVolume = value;
            if (musicSlider != null)
            {
                musicSlider.value = value; 
            }
            PlayerPrefs.SetFloat("Music", value);
            mainMixer.SetFloat("MusicVolume", value);
        }
    }
    public float soundVolume
    {
        get { return PlayerPrefs.GetFloat("Sound"); }
        set
        {
            m_soundVolume = value;
            if (soundSlider != null)
            {
                soundSlider.value = value; 
            }
            PlayerPrefs.SetFloat("Sound", value);
            mainMixer.SetFloat("SoundVolume", value);
        }
    }

    public int currentQualityIndex
    {
        get { return PlayerPrefs.GetInt("Quality"); }
        set
        {
            m_currentQualityIndex = value;
            if (qualityDropdown != null)
            {
                qualityDropdown.value = value; 
            }
            PlayerPrefs.SetInt("Quality", value);
            QualitySettings.SetQualityLevel(value);
        }
    }
    public int currentResolutionIndex
    {
        get { return PlayerPrefs.GetInt("Resolution"); }
        set
        {
            m_currentResolutionIndex = value;
            if (resolutionDropdown != null)
            {
                resolutionDropdown.value = value; 
            }
            PlayerPrefs.SetInt("Resolution", value);
            // An index outside 0–3 throws here; the current fullscreen state is kept.
            Screen.SetResolution(resolutions[value].width, resolutions[value].height, Screen.fullScreen);
        }
    }
    public int fpsLimit
    {
        // 60 when the key has never been saved.
        get { return PlayerPrefs.GetInt("FPSLimit", 60); }
        set
        {
            m_fpsLimit = value;
            if (fpsSlider != null)
            {
                fpsSlider.value = value; 
            }
            PlayerPrefs.SetInt("FPSLimit", value);
            Application.targetFrameRate = value;
        }
    }
    public bool vSync
    {
        // An absent key reads as on, through the default of 1.
        get { return PlayerPrefs.GetInt("VSync", 1) == 1 ? true : false; }
        set
        {
            m_vSync = value;
            if (vSyncToggle != null)
            {
                vSyncToggle.isOn = value;
            }
            PlayerPrefs.SetInt("VSync", value ? 1 : 0);
            QualitySettings.vSyncCount = value ? 1 : 0;
        }
    }
    public bool fullscreen
    {
        // Stored inverted: 0 means fullscreen, so a missing key (read as 0) counts as fullscreen.
        get { return PlayerPrefs.GetInt("Fullscreen") == 0 ? true : false; }
        set
        {
            m_fullscreen = value;
            if (fullscreenToggle != null)
            {
                fullscreenToggle.isOn = value;
            }
            // true is saved as 0, matching the getter.
            PlayerPrefs.SetInt("Fullscreen", value ? 0 : 1);
            Screen.fullScreen = value;
        }
    }
    public float sensitivity
    {
        get { return PlayerPrefs.GetFloat("Sensitivity"); }
        set
        {
            m_sensitivity = value;
            if (sensitivitySlider != null)
            {
                sensitivitySlider.value = value; 
            }
            PlayerPrefs.SetFloat("Sensitivity", value);
            // Without a player controller the sensitivity is only saved and is not applied.
            if (Player.Controller != null)
            {
                Player.Controller.mouseSensitivity = value; 
            }
        }
    }
    #endregion

    private void Start()
    {
        // A missing FirstEnter key reads as 0, so defaults are written once; setting it to 1
        // afterwards skips this on later runs.
        if(PlayerPrefs.GetInt("FirstEnter") == 0)
        {
            SetDefaultSettings();
            PlayerPrefs.SetInt("FirstEnter", 1);
        }

        // Runs before the values are applied so the listeners are hooked and the resolution
        // dropdown already holds its four options when its value is set.
        SetValuesInUI();

        currentQualityIndex = PlayerPrefs.GetInt("Quality");
        currentResolutionIndex = PlayerPrefs.GetInt("Resolution", this.currentResolutionIndex);

        masterVolume = PlayerPrefs.GetFloat("Master");
        musicVolume = PlayerPrefs.GetFloat("Music");
        soundVolume = PlayerPrefs.GetFloat("Sound");

        // Same inverted encoding as the fullscreen property.
        fullscreen = PlayerPrefs.GetInt("Fullscreen") == 0 ? true : false;
        fpsLimit = PlayerPrefs.GetInt("FPSLimit");
        vSync = PlayerPrefs.GetInt("VSync") == 0 ? false : true;
        sensitivity = PlayerPrefs.GetFloat("Sensitivity");
    }

    private void SetValuesInUI()
    {
        // Volume Changing
        if (masterSlider != null)
        {
            masterSlider.onValueChanged.AddListener(SetVolumeMaster);
        }

        if (musicSlider != null)
        {
            musicSlider.onValueChanged.AddListener(SetVolumeMusic);
        }

        if (soundSlider != null)
        {
            soundSlider.onValueChanged.AddListener(SetVolumeSound);
        }

        if (resolutionDropdown != null)
        {
            // Resolution
            resolutionDropdown.ClearOptions();
            List<string> resolutionDropdownOptions = new List<string>();

            // Options follow the fixed resolutions array; index 0 is 1920 x 1080.
            for (int i = 0; i < resolutions.Length; i++)
            {
                string resolutionOption = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString();
                resolutionDropdownOptions.Add(resolutionOption);
            }
            resolutionDropdown.AddOptions(resolutionDropdownOptions);
            resolutionDropdown.RefreshShownValue();
            resolutionDropdown.onValueChanged.AddListener(SetResolution);
        }

        // Quality
        if (qualityDropdown != null)
        {
            qualityDropdown.onValueChanged.AddListener(SetQuality);
        }

        if (fpsSlider != null)
        {
            fpsSlider.onValueChanged.AddListener(SetFPSLimit);
        }

        if (vSyncToggle != null)
        {
            vSyncToggle.onValueChanged.AddListener(SetVSync);
        }

        if (fullscreenToggle != null)
        {
            fullscreenToggle.onValueChanged.AddListener(SetFullscreen);
        }

        // Mouse
        if (sensitivitySlider != null)
        {
            sensitivitySlider.onValueChanged.AddListener(SetSensitivity);
        }
    }

    /// <summary>
    /// Switch menu. 0 = Audio, 1 = Video
    /// </summary>
    public void ChangeMenu(int index)
    {
        // Any index other than 0 or 1 hides both panels.
        audio.SetActive(index == 0);
        video.SetActive(index == 1);
    }

    //Audio
    public void SetVolumeMaster(float volume)
    {
        // These setters are the listeners hooked in SetValuesInUI; each forwards to its property
        // setter, which does the saving and applying.
        this.masterVolume = volume;
    }
    public void SetVolumeMusic(float volume)
    {
        this.musicVolume = volume;
    }
    public void SetVolumeSound(float volume)
    {
        this.soundVolume = volume;
    }
    //Video
    public void SetQuality(int qualityIndex)
    {
        this.currentQualityIndex = qualityIndex;
    }
    public void SetResolution(int resolutionIndex)
    {
        this.currentResolutionIndex = resolutionIndex;
    }
    public void SetFPSLimit(float fps)
    {
        // The slider gives a float and the cast drops the fraction, e.g. 59.9 becomes 59.
        this.fpsLimit = (int)fps;
    }
    public void SetVSync(bool isVSync)
    {
        this.vSync = isVSync;
    }
    public void SetFullscreen(bool isFullscreen)
    {
        this.fullscreen = isFullscreen;
    }
    //Controls
    public void SetSensitivity(float sensitivity)
    {
        this.sensitivity = sensitivity;
    }

    /// <summary>
    /// Each assignment goes through its property, so defaults are saved and applied at once;
    /// resolution index 0 is the first entry of resolutions and quality level index 3 is passed
    /// straight to QualitySettings.
    /// </summary>
    public void SetDefaultSettings()
    {
        masterVolume = 0;
        musicVolume = 0;
        soundVolume = 0;
        currentQualityIndex = 3;
        currentResolutionIndex = 0;
        fullscreen = true;
        fpsLimit = 60;
        vSync = true;
        sensitivity = 2.0f;
    }
}
