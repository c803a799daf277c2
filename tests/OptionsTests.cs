using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// Job 2 (options menu).
public class OptionsTests : GameTest
{
    static T Control<T>(GameObject parent) where T : Component => Make<T>(null, parent.transform);

    static Slider Range(GameObject parent, float min, float max)
    {
        var slider = Control<Slider>(parent);
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    [Fact]
    public void ControlsSaveAndApplyTheirSettings()
    {
        OptionsMenu menu = null;
        GameObject audio = null, video = null;
        Engine.Build(() =>
        {
            menu = Make<OptionsMenu>();
            Engine.Set(menu, "audio", audio = new GameObject("Audio"));
            Engine.Set(menu, "video", video = new GameObject("Video"));
            menu.mainMixer = new AudioMixer();
            menu.masterSlider = Range(audio, -80, 20);
            menu.musicSlider = Range(audio, -80, 20);
            menu.soundSlider = Range(audio, -80, 20);
            menu.resolutionDropdown = Control<TMP_Dropdown>(video);
            menu.fpsSlider = Range(video, 30, 240);
            menu.vSyncToggle = Control<Toggle>(video);
            menu.fullscreenToggle = Control<Toggle>(video);
        });
        Engine.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("FirstEnter"));
        Assert.True(Application.targetFrameRate == 60 && QualitySettings.vSyncCount == 1 && Screen.fullScreen);
        Assert.Equal(new[] { "1920 x 1080", "1600 x 900", "1366 x 768", "1280 x 720" }, menu.resolutionDropdown.options.Select(o => o.text));

        menu.masterSlider.value = -10;
        menu.musicSlider.value = -20;
        menu.soundSlider.value = -30;
        menu.fpsSlider.value = 144;
        menu.vSyncToggle.isOn = false;
        menu.fullscreenToggle.isOn = false;
        menu.resolutionDropdown.value = 2;
        foreach (var (key, param, value) in new[] { ("Master", "MasterVolume", -10f), ("Music", "MusicVolume", -20f), ("Sound", "SoundVolume", -30f) })
        {
            Assert.Equal(value, PlayerPrefs.GetFloat(key));
            Assert.True(menu.mainMixer.GetFloat(param, out float level) && level == value);
        }
        Assert.True(Application.targetFrameRate == 144 && QualitySettings.vSyncCount == 0 && !Screen.fullScreen);
        Assert.True(PlayerPrefs.GetInt("FPSLimit") == 144 && PlayerPrefs.GetInt("VSync") == 0 && PlayerPrefs.GetInt("Fullscreen") == 1 && PlayerPrefs.GetInt("Resolution") == 2);

        menu.ChangeMenu(1);
        Assert.True(!audio.activeSelf && video.activeSelf);
        menu.ChangeMenu(0);
        Assert.True(audio.activeSelf && !video.activeSelf);

        Engine.Build(() => Make<OptionsMenu>().mainMixer = new AudioMixer());
        Engine.Step();
        Assert.True(Application.targetFrameRate == 144 && PlayerPrefs.GetInt("Resolution") == 2);
    }
}
