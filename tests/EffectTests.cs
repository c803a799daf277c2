/*
 * Runs the monster, camera and effect behaviours, the canvas scaler and the dropdown sample in the
 * Engine host. Each scene is built in Engine.Build and advanced with Engine.Step or Engine.Run. At
 * lays objects out with box colliders, On wraps calls as UnityEvents, and the monster tests share
 * the House scene that Haunt sets up.
 */
using System.Linq;
using BrewedInk.CRT;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static MenuTests;

// The monster, camera and effects, the canvas scaler and the dropdown sample.
public class EffectTests : GameTest
{
    /// <summary>
    /// Creates an object holding a BoxCollider that is a cube of side size at the given point, then
    /// returns its T or adds one. For T = BoxCollider or Transform the existing component comes
    /// back, which the monster box and the spot list rely on.
    /// </summary>
    private static T At<T>(string name, Vector3 at, float size = 0.2f) where T : Component
    {
        var go = new GameObject(name, typeof(BoxCollider));
        go.transform.position = at;
        go.GetComponent<BoxCollider>().size = Vector3.one * size;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Wraps one call in a fresh UnityEvent so it can be written into a behaviour's event field.
    /// </summary>
    private static UnityEvent On(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    // The House around a monster (1x1x1 box, Animator) whose spots stand at the given points, spot i playing "S<i>".
    private static (House, MonsterAI, TMP_Text[]) Haunt(params Vector3[] spots)
    {
        House h = new House();
        h.audio.sounds = Sounds("Tense Violin", "Jumpscare").sounds; // that second manager destroys itself at Awake
        h.player.playerCamera.gameObject.AddComponent<CRTCameraBehaviour>();
        new GameObject("Fade", typeof(CanvasGroup)).AddComponent<FadeScreen>().GetComponent<CanvasGroup>().alpha = 0;
        var canvas = new GameObject("Warnings", typeof(RectTransform), typeof(Canvas));
        var texts = new TMP_Text[] { Make<TextMeshProUGUI>("W1", canvas.transform), Make<TextMeshProUGUI>("W2", canvas.transform) };
        var ai = At<BoxCollider>("Monster", Vector3.zero, 1).gameObject.AddComponent<MonsterAI>();
        ai.gameObject.AddComponent<Animator>();
        ai.warningTexts = texts;
        ai.canvasRect = (RectTransform)canvas.transform;
        Engine.Set(ai, "canvas", canvas.GetComponent<Canvas>());
        Engine.Set(ai, "sceneToLoad", "Morning");
        // Engine.Set writes private fields by name. Spot i is a 0.2 box that plays the animation
        // S0, S1 and so on.
        Engine.Set(ai, "transforms", spots.Select((p, i) => new MonsterAI.MonsterPos { transform = At<Transform>("Spot", p), animation = "S" + i }).ToArray());
        return (h, ai, texts);
    }

    [Fact]
    public void MonsterHidesOutOfSightThenAttacksWhenStaredAt()
    {
        bool loaded = false;
        Engine.RegisterScene("Morning", () => loaded = true);
        PlayerPrefs.SetInt("Respawned", 1);
        House h = null;
        MonsterAI ai = null;
        TMP_Text[] texts = null;
        Engine.Build(() => (h, ai, texts) = Haunt(new Vector3(0, 1.5f, -1.5f), new Vector3(0, 1.5f, 2.5f), new Vector3(0, 1.5f, -3), new Vector3(0, 1.5f, -6)));
        Transform monster = ai.transform;
        var animator = ai.GetComponent<Animator>();
        // The first step puts the monster straight onto one of the four spots, the one at z = -3.
        // It then stays there facing +z for 50 steps without playing another animation.
        Engine.Step();
        Assert.Equal(new Vector3(0, 1.5f, -3), monster.position);
        Assert.Equal(new[] { "S2" }, animator.played);
        Engine.Run(50);
        Assert.True(Vector3.Dot(monster.forward, Vector3.forward) > 0.99f && animator.played.Count == 1);

        // Turning the player to yaw 180 puts the monster in view. Ten steps later the warnings are
        // shown and the violin loops, but pausing is still allowed.
        h.player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Run(10);
        var warnings = new[] { "Don't look at it.", "Look away.", "It knows you're watching.", "Stop staring.", "Too late?" };
        Assert.True(texts[0].transform.parent.GetComponent<Canvas>().enabled);
        Assert.All(texts, t => Assert.Contains(t.text, warnings));
        Assert.True(Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "Tense Violin").loop);
        Assert.False(PauseMenu.Instance.disablePause);
        // After 110 more steps the attack has run, and the monster stands within 1 unit of the
        // vertical line through the origin.
        Engine.Run(110);
        Assert.True(PauseMenu.Instance.disablePause && h.player.GetComponent<Rigidbody>().isKinematic && Played("Jumpscare"));
        Assert.True(new Vector2(monster.position.x, monster.position.z).magnitude <= 1);
        Assert.Equal("Jumpscare", animator.played.Last());
        Engine.Run(250);
        CRTData crt = Object.FindObjectOfType<CRTCameraBehaviour>().data;
        Assert.Equal((0f, 0.5f, 5, 5, 1f), (Mathf.Round(crt.colorScans.greenChannelMultiplier * 100) / 100, Mathf.Round(crt.colorScans.redBlueChannelMultiplier * 100) / 100, crt.maxColorChannels.red, crt.maxColorChannels.green, Mathf.Round(crt.vignette * 100) / 100));
        // The fade is full within 60 more steps, but the Morning scene loads only after a further
        // 110, and by then Respawned has gone from 1 to 0.
        Engine.Run(60);
        Assert.Equal(1, Object.FindObjectOfType<FadeScreen>().GetComponent<CanvasGroup>().alpha);
        Assert.False(loaded);
        Engine.Run(110);
        Assert.True(loaded && PlayerPrefs.GetInt("Respawned", 1) == 0);
    }

    [Fact]
    public void MonsterStaysPutWhileEverySpotIsInView()
    {
        MonsterAI ai = null;
        // With its only spot in view, the monster never leaves the origin and no exception is
        // logged.
        Engine.Build(() => ai = Haunt(new Vector3(0, 1.5f, 3)).Item2);
        Engine.Run(3);
        Assert.Equal(Vector3.zero, ai.transform.position);
        Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MonsterAttacksWhenTouchedLongEnoughOrHitByAThrownItem(bool thrown)
    {
        MonsterAI ai = null;
        Item item = null;
        Engine.Build(() =>
        {
            // For touching, the spot sits at z = -0.8 with a 0.5 minimum distance from the player.
            // For throwing, the spot is at z = -4 and the cup is held at z = -7.
            ai = Haunt(new Vector3(0, 1.5f, thrown ? -4 : -0.8f)).Item2;
            Engine.Set(ai, "minDistanceFromPlayer", 0.5f);
            // With touchToleranceTime at 0.2, the attack has not begun after five steps but has
            // begun after twenty.
            Engine.Set(ai, "touchToleranceTime", 0.2f);
            if (thrown) (item = At<Item>("Cup", new Vector3(0, 1.5f, -7))).holdingItem = true;
            (item ?? (Component)ai).gameObject.AddComponent<Rigidbody>(); // the monster's own body keeps touching the held player
        });
        Engine.Step();
        // Letting go clears holdingItem and gives the cup a velocity of 10 along +z, which the
        // physics stub applies with no gravity.
        if (thrown) (item.holdingItem, item.rb.velocity) = (false, new Vector3(0, 0, 10));
        Engine.Run(5);
        Assert.False(PauseMenu.Instance.disablePause);
        Engine.Run(15);
        Assert.True(PauseMenu.Instance.disablePause && Played("Jumpscare"));
        Engine.Run(5);
        // Five steps after the attack there is still only one Jumpscare source, so the attack does
        // not start again.
        Assert.Single(Object.FindObjectsOfType<AudioSource>(), s => s.clip.name == "Jumpscare");
    }

    [Fact]
    public void AnimateTweensToEachKeyInTurnFiringEventsAndWaiting()
    {
        Animate animate = null;
        Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
        a.position = new Vector3(2, 0, 0);
        a.rotation = Quaternion.Euler(0, 90, 0);
        b.localScale = Vector3.one * 2;
        int fired = 0;
        // Key one moves and turns to A, fires its event and waits 0.5. Key two copies only B's
        // scale of 2.
        Engine.Build(() => Engine.Set(animate = Make<Animate>(), "keys", new[]
        {
            new AnimationTransform { newTransform = a, waitTime = 0.5f, events = On(() => fired++) },
            new AnimationTransform { newTransform = b, changePosition = false, changeRotation = false, changeScale = true, waitTime = 0 },
        }));
        Engine.Step();
        animate.Activate();
        // After 25 steps x is about 1, halfway from 0 to A's 2, so the position is tweened rather
        // than set at once.
        Engine.Run(25);
        Transform t = animate.transform;
        Assert.Equal(1, t.position.x, 1);
        Engine.Run(30);
        Assert.True(t.position == a.position && t.rotation == a.rotation && t.localScale == Vector3.one);
        Assert.Equal(1, fired);
        // During key one's wait the scale stays 1. Key two then brings it to 2 within 60 steps,
        // and ten more steps fire nothing, so the keys play only once.
        Engine.Run(15);
        Assert.Equal(Vector3.one, t.localScale);
        Engine.Run(60);
        Assert.Equal(b.localScale, t.localScale);
        int total = fired;
        Engine.Run(10);
        Assert.Equal(total, fired);
    }

    [Fact]
    public void ShakeMovesTheCameraForItsDurationThenPutsItBack()
    {
        Camera camera = null;
        Engine.Build(() =>
        {
            camera = Make<Camera>();
            camera.transform.localPosition = new Vector3(0, 1.7f, 0);
            Engine.Set(camera.gameObject.AddComponent<CameraShake>(), "camera", camera);
        });
        Engine.Step();
        // StartShake is static and reaches the CameraShake built above. The camera is still
        // displaced 24 steps in and is back at its start three steps later.
        CameraShake.StartShake(0.5f);
        Engine.Run(23);
        Assert.NotEqual(new Vector3(0, 1.7f, 0), camera.transform.localPosition);
        Engine.Run(3);
        Assert.Equal(new Vector3(0, 1.7f, 0), camera.transform.localPosition);
    }

    [Fact]
    public void GazeOrNearnessForTimerSecondsFiresOnceAndDoEventAtOnce()
    {
        var fired = new int[3];
        CameraDetectionObject[] watched = null;
        Engine.Build(() =>
        {
            // The watched boxes of side 1 stand at (0, 1.7, 4), at z = -2.2 close behind the
            // origin, and far off at (6, 1, 6).
            Rig.Build().playerCamera.gameObject.AddComponent<CameraDetection>();
            watched = new[] { new Vector3(0, 1.7f, 4), new Vector3(0, 1, -2.2f), new Vector3(6, 1, 6) }.Select((p, i) =>
                Engine.Set(At<CameraDetectionObject>("Watched", p, 1), "unityEvent", On(() => fired[i]++))).ToArray();
            // With a timer of 0.5 nothing fires within 20 steps. By 40 steps the first two have
            // fired once each, and after that only DoEvent fires the far one.
            foreach (var w in watched) Engine.Set(w, "timer", 0.5f);
        });
        Engine.Run(20);
        Assert.Equal(new[] { 0, 0, 0 }, fired);
        Engine.Run(20);
        Assert.Equal(new[] { 1, 1, 0 }, fired);
        watched[2].DoEvent();
        Assert.Equal(new[] { 1, 1, 1 }, fired);
        Engine.Run(40);
        Assert.Equal(new[] { 1, 1, 1 }, fired);
    }

    [Fact]
    public void LookAtPlayerTurnsToTheCameraWithAxisLocksUntilDisabled()
    {
        Player player = null;
        LookAtPlayer free = null, locked = null, clamped = null;
        Engine.Build(() =>
        {
            player = Rig.Build();
            free = Engine.Set(At<LookAtPlayer>("Free", new Vector3(4, 1.7f, 4)), "yClamp", 180f);
            clamped = At<LookAtPlayer>("Clamped", new Vector3(4, 1.7f, 4));
            locked = Engine.Set(At<LookAtPlayer>("Locked", new Vector3(-4, 1.7f, 4)), "y", false);
        });
        Engine.Run(100);
        // Free, with yClamp 180, faces the rig at the origin, a yaw of -135 degrees. Clamped stops
        // at -120, Locked with y off keeps no rotation, and once disable is set, moving the player
        // no longer turns Free.
        Assert.True(Vector3.Dot(free.transform.forward, new Vector3(-1, 0, -1).normalized) > 0.999f);
        Assert.True(Vector3.Dot(clamped.transform.forward, Quaternion.Euler(0, -120, 0) * Vector3.forward) > 0.999f);
        Assert.Equal(Quaternion.identity, locked.transform.rotation);
        free.disable = true;
        Quaternion before = free.transform.rotation;
        player.transform.position = new Vector3(8, 1, 0);
        Engine.Run(20);
        Assert.Equal(before, free.transform.rotation);
    }

    [Fact]
    public void CharacterPlaysItsStartAnimationThenAnother()
    {
        CharactersAnimation character = null;
        // The start animation set before the first step is played on that step, and PlayAnimation
        // then appends to the stub Animator's list.
        Engine.Build(() => Engine.Set(character = Make<Animator>().gameObject.AddComponent<CharactersAnimation>(), "startAnimation", "Idle"));
        Engine.Step();
        character.PlayAnimation("Wave");
        Assert.Equal(new[] { "Idle", "Wave" }, character.GetComponent<Animator>().played);
    }

    [Fact]
    public void CanvasScaleIsTheScreenSizeAtStart()
    {
        // The resolution is set before the canvas exists, and after one step the canvas's x and y
        // scale equal the 800 by 600 screen.
        Screen.SetResolution(800, 600, true);
        Transform canvas = null;
        Engine.Build(() => canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasResolutionScaler)).transform);
        Engine.Step();
        Assert.Equal(new Vector2(800, 600), (Vector2)canvas.localScale);
    }

    [Fact]
    public void DropdownSampleWritesBothSelectionsOrTheError()
    {
        DropdownSample sample = null;
        TMP_Dropdown plain = null, withPlaceholder = null;
        TMP_Text text = null;
        Engine.Build(() =>
        {
            sample = Make<DropdownSample>();
            Engine.Set(sample, "text", text = Make<TextMeshProUGUI>());
            Engine.Set(sample, "dropdownWithoutPlaceholder", plain = Make<TMP_Dropdown>());
            Engine.Set(sample, "dropdownWithPlaceholder", withPlaceholder = Make<TMP_Dropdown>());
        });
        Engine.Step();
        (plain.value, withPlaceholder.value) = (2, 1);
        // The sample joins both values with " - ". A -1 on the placeholder dropdown, which the
        // stub keeps as it is, gives the error text instead.
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
