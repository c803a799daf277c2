/*
 * Drives SceneLoader, Door and SetResolution through the Engine helper and checks their state
 * frame by frame. Each test builds its objects inside Engine.Build, then advances time with
 * Engine.Step or Engine.Run, and asserts on component values between steps. The door test also
 * moves the door relative to the Rig-built player and presses Special1 through Press, which runs
 * 60 frames afterwards so each turn has finished before the next assertion.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene loading, the door and the resolution.
public class GameClassTests : GameTest
{
    [Fact]
    public void LoaderShowsSliderFadesAndLoads()
    {
        // The builder for "Next" creates NextThing, so finding that object at the end shows the
        // load really happened.
        Engine.RegisterScene("Next", () => new GameObject("NextThing"));
        SceneLoader loader = null;
        Slider slider = null;
        CanvasGroup black = null;
        Engine.Build(() =>
        {
            black = Make<CanvasGroup>("Fade");
            black.alpha = 0;
            black.gameObject.AddComponent<FadeScreen>().fadeSpeed = 1;
            slider = Make<Slider>();
            // Engine.Set assigns the named field and returns the component, which is why loader
            // can be taken from it.
            loader = Engine.Set(Make<SceneLoader>(), "progressSlider", slider);
            Engine.Set(loader, "sliderUI", slider.gameObject);
        });
        // One frame lets the loader start, and the slider must be hidden before any load is asked
        // for.
        Engine.Step();
        Assert.False(slider.gameObject.activeSelf);
        loader.LoadScene("Next");
        Assert.True(slider.gameObject.activeSelf);
        Engine.Step(0.5f);
        // Alpha starts at 0 with fadeSpeed 1, so half a second gives 0.5 and the next half reaches
        // 1.
        Assert.Equal(0.5f, black.alpha, 2);
        Engine.Step(0.5f);
        Assert.Equal(1, black.alpha);
        Engine.Run(2);
        // A slider value of 1 marks finished progress once the load has run its frames.
        Assert.Equal(1, slider.value);
        Assert.Contains(Object.FindObjectsOfType<GameObject>(), g => g.name == "NextThing");
    }

    [Fact]
    public void DoorTurnsOverTheGivenSecondsAndTogglesOnAimUnlessLocked()
    {
        Door door = null;
        Engine.Build(() =>
        {
            Rig.Build();
            door = new GameObject("Door", typeof(BoxCollider)).AddComponent<Door>();
            // At z 5 a press leaves the door alone, while at z 2 (moved below) it opens it, so the
            // aim reach lies between those two distances.
            door.transform.position = new Vector3(0, 1.7f, 5);
        });
        Engine.Step();
        float Angle() => Quaternion.Angle(Quaternion.identity, door.transform.localRotation);
        // OpenDoor(1) sets isOpen at once and turns 90 degrees over one second, which gives 45
        // degrees after half a second.
        door.OpenDoor(1);
        Assert.True(door.isOpen);
        Engine.Step(0.5f);
        Assert.Equal(45, Angle(), 1);
        Engine.Step(0.5f);
        Assert.Equal(90, Angle(), 1);
        // Four frames of 0.25 add up to the half second that CloseDoor was given, so the angle
        // returns to 0.
        door.CloseDoor(0.5f);
        Assert.False(door.isOpen);
        Engine.Run(2, 0.25f);
        Assert.Equal(0, Angle(), 1);
        Press();
        Assert.False(door.isOpen);
        door.transform.position = new Vector3(0, 1.7f, 2);
        Press();
        Assert.Equal((true, 90f), (door.isOpen, Mathf.Round(Angle())));
        // Once the door is locked, a press no longer toggles it, so it stays open.
        door.locked = true;
        Press();
        Assert.True(door.isOpen);
    }

    private static void Press()
    {
        Input.SetButton("Special1", true);
        Engine.Step();
        Input.SetButton("Special1", false);
        Engine.Run(60);
    }

    [Fact]
    public void ResolutionIsSetAndCameraLetterboxed()
    {
        // Starting windowed shows that SetResolution is what turns fullscreen on.
        Screen.fullScreen = false;
        Camera camera = null;
        Engine.Build(() =>
        {
            camera = Make<Camera>();
            camera.tag = "MainCamera";
            Engine.Set(Make<SetResolution>(), "resolution", new Vector2(1920, 1080));
        });
        Engine.Step();
        Assert.True(Screen.fullScreen);
        // The width 0.5625 equals 1080/1920, and x centres that band: (1 - 0.5625) / 2 = 0.21875.
        Assert.Equal(0.21875f, camera.rect.x, 4);
        Assert.Equal(0.5625f, camera.rect.width, 4);
        // With no resolution set, a second SetResolution leaves an 800 by 800 screen and resets
        // the camera rect to full view.
        Engine.Build(() => Make<SetResolution>());
        Engine.Step();
        Assert.Equal((800, 800), (Screen.width, Screen.height));
        Assert.Equal((0f, 0f, 1f, 1f), (camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height));
    }
}
