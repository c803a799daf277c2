/*
 * Tests notes, dialogue and camera cinematics on a House scene built around the player rig. House
 * creates the UI texts, audio, note and story managers, continue button and pause menu, then links
 * them through Engine.Set. Each test builds inside Engine.Build, steps the frame loop and checks
 * canvases, texts, sounds played, body locking and cursor state. Dialogue lines are Story entries
 * whose UnityEvents count into an array so each line's event can be checked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static MenuTests;

// The House scene's managers around the rig, wired as example/Program.cs does; make it inside Engine.Build.
internal class House
{
    /// <summary>
    /// Field initializers run in order, so every object is created inside the enclosing
    /// Engine.Build, starting with the rig.
    /// </summary>
    public Player player = Rig.Build();
    /// <summary>
    /// These clip names are the ones later checked with Played and set as the story's continue and
    /// dialogue sounds.
    /// </summary>
    public AudioManager audio = Sounds("Button", "Note", "Voice", "mom");
    public TMP_Text prompt = Add<TextMeshProUGUI>("Prompt"), note = Add<TextMeshProUGUI>("NoteText");
    public TMP_Text speaker = Add<TextMeshProUGUI>("Speaker"), line = Add<TextMeshProUGUI>("Line");
    public NoteManager notes = Add<NoteManager>("NoteCanvas");
    public StoryManager story = Add<StoryManager>("Dialogue");
    public Button next = Add<Button>("Next");
    public PauseMenu pause = Add<PauseMenu>("PauseMenu");

    public House()
    {
        // The TextManager writes onto the same Prompt text that tests read back.
        Engine.Set(prompt.gameObject.AddComponent<TextManager>(), "editableText", prompt);
        Engine.Set(notes, "canvas", notes.gameObject.AddComponent<Canvas>());
        Engine.Set(notes, "description", note);
        Engine.Set(story, "canvas", story.gameObject.AddComponent<Canvas>());
        Engine.Set(story, "name", speaker);
        Engine.Set(story, "description", line);
        Engine.Set(story, "continueButton", next);
        Engine.Set(story, "continueSound", "Button");
        Engine.Set(story, "dialogueSound", "Voice");
        pause.pauseMenu = new GameObject("PausePanel");
    }

    private static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
}

// Notes, dialogue and cinematics.
public class StoryTests : GameTest
{
    [Fact]
    public void NoteOpensOnAimAndClosesOnPause()
    {
        House h = null;
        Note note = null;
        Engine.Build(() =>
        {
            // The note sits 2.5 ahead at eye height, in the crosshair line from the start.
            h = new House();
            note = new GameObject("Note", typeof(BoxCollider)).AddComponent<Note>();
            note.transform.position = new Vector3(0, 1.7f, 2.5f);
        });
        // Three steps let the aim find the note and show its read prompt.
        Engine.Run(3);
        Assert.Equal("Read [E]", h.prompt.text);
        // Reading opens the note canvas, freezes the body, unlocks the cursor, plays the note clip
        // and disables the note.
        Press("Special1");
        var canvas = h.notes.GetComponent<Canvas>();
        var body = h.player.GetComponent<Rigidbody>();
        Assert.StartsWith("Don't stay up late", h.note.text);
        Assert.True(canvas.enabled && body.isKinematic && Cursor.lockState == CursorLockMode.None && Played("Note") && !note.enabled);
        // Pause closes the note and undoes all of that without pausing the pause menu.
        Press("Pause");
        Assert.True(!canvas.enabled && h.note.text == "" && !body.isKinematic && Cursor.lockState == CursorLockMode.Locked && note.enabled);
        Assert.False(h.pause.isPaused);
    }

    [Fact]
    public void DialogueFadesTypesAdvancesAndEnds()
    {
        House h = null;
        StoryText text = null;
        CanvasGroup black = null;
        // Slots 0 and 1 count the opening lines' events; slots 2 to 4 count the later chosen
        // lines.
        var fired = new int[5];
        Story Line(string name, string key, int i)
        {
            var story = new Story { nameLocalizationKey = name, localizationKey = key, unityEvent = new UnityEvent() };
            story.unityEvent.AddListener(() => fired[i]++);
            return story;
        }
        Engine.Build(() =>
        {
            h = new House();
            black = new GameObject("Fade").AddComponent<CanvasGroup>();
            black.alpha = 0;
            // A fade speed of 0.5 makes the fade-in take several steps before the dialogue canvas
            // appears.
            black.gameObject.AddComponent<FadeScreen>().fadeSpeed = 0.5f;
            Engine.Set(h.story, "continueAfterTextFinished", true);
            text = new GameObject("Opening").AddComponent<StoryText>();
            Engine.Set(text, "fade", true);
            Engine.Set(text, "description", new[] { Line("mom", "intro_1", 0), Line("", "intro_2", 1) });
            text.activate = true;
        });
        var canvas = h.story.GetComponent<Canvas>();
        var body = h.player.GetComponent<Rigidbody>();
        const string first = "I'm heading out now, honey.";
        // After 20 steps the screen is still darkening and the body already frozen.
        Engine.Run(20);
        Assert.True(body.isKinematic && !canvas.enabled && black.alpha > 0.5f);
        // Twelve steps later the first line is half typed, with speaker key mom shown as Mom and
        // the mom clip playing.
        Engine.Run(12);
        Assert.True(canvas.enabled && h.speaker.text == "Mom" && Played("mom"));
        Assert.True(h.line.text.Length is > 0 and < 20 && first.StartsWith(h.line.text));
        // Thirty steps after the click the whole first line is shown.
        h.next.onClick.Invoke();
        Engine.Run(30);
        Assert.Equal(first, h.line.text);
        // While paused the continue click is ignored.
        h.story.pause = true;
        h.next.onClick.Invoke();
        Assert.Equal(first, h.line.text);
        h.story.pause = false;
        h.next.onClick.Invoke();
        Engine.Run(3);
        Assert.True(fired[0] == 1 && fired[1] == 0 && h.speaker.text == "" && h.line.text.Length > 0 && Played("Voice"));
        Engine.Run(60);
        h.next.onClick.Invoke();
        Assert.True(fired[1] == 1 && !canvas.enabled && !body.isKinematic && h.line.text == "");

        // SkipText fires each remaining line's event once and stops the current voice clip.
        h.story.ChooseText(new[] { Line("mom", "intro_1", 2), Line("", "intro_2", 3), Line("", "intro_3", 4) });
        Engine.Run(5);
        Assert.True(Played("mom"));
        h.story.SkipText();
        Assert.Equal(new[] { 1, 1, 1 }, fired[2..]);
        Assert.True(!canvas.enabled && !body.isKinematic && !Played("mom"));

        // EndText also stops the playing dialogue clip.
        h.story.ChooseText(new[] { Line("", "intro_1", 2) });
        Engine.Run(5);
        Assert.True(Played("Voice"));
        h.story.EndText();
        Assert.False(Played("Voice"));
    }

    [Fact]
    public void CinematicEasesTheCameraThroughItsFramesThenRestores()
    {
        Player p = null;
        Cinematic cinematic = null, next = null;
        Transform a = null, b = null;
        int ended = 0, nextEnded = 0;
        Engine.Build(() =>
        {
            p = Rig.Build();
            (a = new GameObject("A").transform).position = new Vector3(2, 2, 2);
            (b = new GameObject("B").transform).position = new Vector3(-2, 3, 0);
            b.rotation = Quaternion.Euler(0, 90, 0);
            var end = new UnityEvent();
            end.AddListener(() => ended++);
            cinematic = Make<Cinematic>();
            // Frame a has a 0.2 pause; frame b sets continueFrame false, so the cinematic waits on
            // b for NextFrame.
            Engine.Set(cinematic, "frames", new[] {
                new Cinematic.Frame { cameraTransform = a, sharpness = 5, pause = 0.2f, onFrameEnded = end },
                new Cinematic.Frame { cameraTransform = b, sharpness = 5, onFrameEnded = end, continueFrame = false } });
            var nextEnd = new UnityEvent();
            nextEnd.AddListener(() => nextEnded++);
            Engine.Set(next = Make<Cinematic>(), "frames", new[] { new Cinematic.Frame { cameraTransform = a, sharpness = 5, onFrameEnded = nextEnd } });
        });
        // One step lets the rig settle before the camera is read.
        Engine.Step();
        Transform camera = p.playerCamera.transform;
        var body = p.GetComponent<Rigidbody>();
        cinematic.activate = true;
        // Within 5 steps the cinematic hides the player canvas, freezes the body and moves the
        // camera part way, 0.5 to 2.5 from a.
        Engine.Run(5);
        Assert.True(Cinematic.IsCinematicActive() && !p.playerCanvas.activeSelf && body.isKinematic);
        Assert.InRange(Vector3.Distance(camera.position, a.position), 0.5f, 2.5f);
        // The camera reaches a, but onFrameEnded waits for the pause to pass.
        Engine.Run(33);
        Assert.True(camera.position == a.position && ended == 0);
        Engine.Run(10);
        Assert.Equal(1, ended);
        // Both frames ended, yet the cinematic stays active on b.
        Engine.Run(100);
        Assert.True(camera.position == b.position && Quaternion.Angle(camera.rotation, b.rotation) < 0.01f && ended == 2);
        Assert.True(Cinematic.IsCinematicActive());
        // NextFrame past the last frame ends it and restores canvas, body and camera local
        // position.
        cinematic.NextFrame();
        Assert.True(!Cinematic.IsCinematicActive() && p.playerCanvas.activeSelf && !body.isKinematic && camera.localPosition == Vector3.zero);

        // A single frame that continues ends the cinematic by itself.
        next.activate = true;
        Engine.Run(5);
        Assert.True(Cinematic.IsCinematicActive() && !p.playerCanvas.activeSelf && body.isKinematic);
        Engine.Run(100);
        Assert.True(nextEnded == 1 && !Cinematic.IsCinematicActive() && p.playerCanvas.activeSelf && !body.isKinematic);
    }
}
