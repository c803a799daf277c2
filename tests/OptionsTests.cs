/*
 * Checks that OptionsMenu saves each control's value to PlayerPrefs and applies it, and that a new
 * menu restores those values on start. The first build gives the menu every control, grouped under
 * the audio and video objects that ChangeMenu switches between. The second build gives only a
 * master slider, a sensitivity slider and a Rig player, so only those and the saved screen
 * settings are read back.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// The options menu.
public class OptionsTests : GameTest
{
    /// <summary>
    /// The control is named after its type and placed under the given group object.
    /// </summary>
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
            menu.qualityDropdown = Control<TMP_Dropdown>(video);
            menu.fpsSlider = Range(video, 30, 240);
            menu.vSyncToggle = Control<Toggle>(video);
            menu.fullscreenToggle = Control<Toggle>(video);
        });
        Engine.Step();
        // First start records FirstEnter and applies the defaults: 60 fps, vSync 1, fullscreen and
        // quality level 3.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstEnter"));
        Assert.True(Application.targetFrameRate == 60 && QualitySettings.vSyncCount == 1 && Screen.fullScreen && QualitySettings.GetQualityLevel() == 3);
        // The resolution list holds four fixed entries, largest first.
        Assert.Equal(new[] { "1920 x 1080", "1600 x 900", "1366 x 768", "1280 x 720" }, menu.resolutionDropdown.options.Select(o => o.text));

        menu.masterSlider.value = -10;
        menu.musicSlider.value = -20;
        menu.soundSlider.value = -30;
        menu.fpsSlider.value = 144;
        menu.vSyncToggle.isOn = false;
        menu.fullscreenToggle.isOn = false;
        menu.resolutionDropdown.value = 2;
        menu.qualityDropdown.value = 1;
        menu.SetSensitivity(5);
        // Each volume is saved under its short key and set on the mixer parameter with the same
        // value.
        foreach (var (key, param, value) in new[] { ("Master", "MasterVolume", -10f), ("Music", "MusicVolume", -20f), ("Sound", "SoundVolume", -30f) })
        {
            Assert.Equal(value, PlayerPrefs.GetFloat(key));
            Assert.True(menu.mainMixer.GetFloat(param, out float level) && level == value);
        }
        Assert.True(Application.targetFrameRate == 144 && QualitySettings.vSyncCount == 0 && !Screen.fullScreen);
        Assert.True(PlayerPrefs.GetInt("FPSLimit") == 144 && PlayerPrefs.GetInt("VSync") == 0 && PlayerPrefs.GetInt("Fullscreen") == 1 && PlayerPrefs.GetInt("Resolution") == 2);
        // Dropdown index 2 picks 1366 x 768 from the list above.
        Assert.True(Screen.width == 1366 && Screen.height == 768 && QualitySettings.GetQualityLevel() == 1);

        menu.ChangeMenu(1);
        Assert.True(!audio.activeSelf && video.activeSelf);
        menu.ChangeMenu(0);
        Assert.True(audio.activeSelf && !video.activeSelf);

        // Putting the screen back to 1920 x 1080 fullscreen makes the restore from saved values
        // visible.
        Screen.SetResolution(1920, 1080, true);
        Player player = null;
        Engine.Build(() =>
        {
            player = Rig.Build();
            menu = Make<OptionsMenu>();
            menu.mainMixer = new AudioMixer();
            menu.masterSlider = Range(audio, -80, 20);
            menu.sensitivitySlider = Range(video, 0.1f, 10);
        });
        Engine.Step();
        Assert.True(Application.targetFrameRate == 144 && Screen.width == 1366 && !Screen.fullScreen);
        Assert.True(menu.mainMixer.GetFloat("MasterVolume", out float master) && master == -10 && menu.masterSlider.value == -10);
        // The saved sensitivity of 5 reaches both the player and the slider.
        Assert.True(player.mouseSensitivity == 5 && menu.sensitivitySlider.value == 5);
    }
}
