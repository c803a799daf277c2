// The start: does what Unity would, and no more. It builds the game's two scenes in code, loads the
// main menu and runs frames from standard input. Each line is an optional frame count (1 if left
// out), then the names held during those frames: input buttons or axes, or click:Name to click the
// UI Button on the object so named. After the frames, one frame runs with nothing held, and the
// on-screen texts that changed are printed, a text gone from view as cleared. It ends at the end of
// input or on Application.Quit.
using System;
using System.Collections.Generic;
using System.Linq;
using BrewedInk.CRT;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    private static readonly string[] soundNames = { "Button", "Note", "Paper", "Voice", "mom", "Hits", "Trash", "Microwave", "Tense Violin", "Jumpscare" };
    private static readonly Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();

    public static void Main()
    {
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("House", House);
        SceneManager.LoadScene("MainMenu");
        Engine.Run(2);
        PrintChangedTexts();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = words.Length > 0 && int.TryParse(words[0], out int count) ? count : 1;
            string[] names = words.Where(w => !int.TryParse(w, out _)).ToArray();
            foreach (string name in names.Where(n => n.StartsWith("click:")))
            {
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name.Substring(6));
                if (button != null) button.onClick.Invoke();
                else Console.WriteLine("No button named " + name.Substring(6));
            }
            string[] held = names.Where(n => !n.StartsWith("click:")).ToArray();
            Hold(held, true);
            Engine.Run(frames);
            Hold(held, false);
            Engine.Run(1);
            PrintChangedTexts();
        }
    }

    private static void Hold(string[] names, bool down)
    {
        foreach (string name in names)
        {
            Input.SetButton(name, down);
            Input.SetAxis(name, down ? 1 : 0);
        }
    }

    private static void PrintChangedTexts()
    {
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Union(shown.Keys).ToList())
        {
            Canvas canvas = null;
            if (text != null && text.gameObject.activeInHierarchy)
                for (Transform t = text.transform; t != null && canvas == null; t = t.parent) canvas = t.GetComponent<Canvas>();
            bool visible = canvas != null && text.enabled && canvas.enabled;
            string value = visible ? text.text : "";
            if (shown.TryGetValue(text, out string last) ? last != value : value != "")
            {
                Console.WriteLine("[" + text.gameObject.name + "] " + value);
            }
            if (text == null) shown.Remove(text);
            else shown[text] = value;
        }
    }

    // Scene builders: what the Unity scenes hold, with serialized fields set as loading does.
    private static void MainMenu()
    {
        Audio();
        var music = new GameObject("Music").AddComponent<MusicManager>();
        var track = new Track { track = "Menu", clip = Clip("Menu", 60) };
        music.tracks = new[] { track };
        Engine.Set(music, "musicSource", music.gameObject.AddComponent<AudioSource>());
        new GameObject("Locale").AddComponent<LocaleSelector>();

        var menu = new GameObject("MainMenuLogic").AddComponent<MainMenuLogic>();
        menu.sceneName = "House";
        menu.mainMenu = Panel("Main", "Night in the House");
        menu.continueButton = UIButton("Continue", menu.mainMenu);
        menu.newGameButton = UIButton("NewGame", menu.mainMenu);
        menu.optionsButton = UIButton("Options", menu.mainMenu);
        menu.aboutButton = UIButton("About", menu.mainMenu);
        menu.quitButton = UIButton("Quit", menu.mainMenu);
        menu.optionsMenu = Panel("OptionsPanel", "Options");
        menu.aboutMenu = Panel("AboutPanel", "A short horror game.");
        menu.loadingMenu = Panel("Loading", "Loading...");
        menu.returnButton = UIButton("Return", null);

        var options = menu.optionsMenu.AddComponent<OptionsMenu>();
        var audio = Child("Audio", menu.optionsMenu);
        var video = Child("Video", menu.optionsMenu);
        Engine.Set(options, "audio", audio);
        Engine.Set(options, "video", video);
        options.mainMixer = new AudioMixer();
        options.masterSlider = Control<Slider>("Master", audio, -80, 20);
        options.musicSlider = Control<Slider>("MusicVolume", audio, -80, 20);
        options.soundSlider = Control<Slider>("SoundVolume", audio, -80, 20);
        options.qualityDropdown = Child("Quality", video).AddComponent<TMP_Dropdown>();
        options.resolutionDropdown = Child("Resolution", video).AddComponent<TMP_Dropdown>();
        options.fpsSlider = Control<Slider>("FPS", video, 30, 240);
        options.sensitivitySlider = Control<Slider>("Sensitivity", video, 0.1f, 10);
        options.vSyncToggle = Child("VSync", video).AddComponent<Toggle>();
        options.fullscreenToggle = Child("Fullscreen", video).AddComponent<Toggle>();
    }

    private static void House()
    {
        Audio();
        var floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);

        var body = new GameObject("Player");
        body.tag = "Player";
        body.transform.position = new Vector3(0, 1, 0);
        body.AddComponent<Rigidbody>();
        body.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        body.AddComponent<FirstPersonAudio>();
        var joint = Child("Joint", body);
        joint.transform.localPosition = new Vector3(0, 0.5f, 0);
        var eye = Child("Camera", joint);
        eye.tag = "MainCamera";
        var camera = eye.AddComponent<Camera>();
        var raycast = eye.AddComponent<PlayerRaycast>();
        Engine.Set(raycast, "camera", camera);
        raycast.layers = -1;
        eye.AddComponent<CRTCameraBehaviour>();
        Child("SprintBar", body).AddComponent<CanvasGroup>();
        var player = body.AddComponent<Player>();
        player.playerCamera = camera;
        player.joint = joint.transform;
        player.playerCanvas = Panel("PlayerCanvas", null);
        var prompt = Label("Prompt", player.playerCanvas, "");
        Engine.Set(prompt.gameObject.AddComponent<TextManager>(), "editableText", prompt);

        var note = new GameObject("Note");
        note.transform.position = new Vector3(0, 1.5f, 2);
        note.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
        note.AddComponent<Note>();
        var notes = Panel("NoteCanvas", null);
        var noteManager = notes.AddComponent<NoteManager>();
        Engine.Set(noteManager, "canvas", notes.GetComponent<Canvas>());
        Engine.Set(noteManager, "description", Label("NoteText", notes, ""));

        var dialogue = Panel("Dialogue", null);
        var story = dialogue.AddComponent<StoryManager>();
        Engine.Set(story, "canvas", dialogue.GetComponent<Canvas>());
        Engine.Set(story, "name", Label("Speaker", dialogue, ""));
        Engine.Set(story, "description", Label("Line", dialogue, ""));
        Engine.Set(story, "continueButton", UIButton("Next", dialogue));
        Engine.Set(story, "continueSound", "Button");
        Engine.Set(story, "dialogueSound", "Voice");
        var opening = new GameObject("Opening").AddComponent<StoryText>();
        opening.activate = true;
        Engine.Set(opening, "description", new[]
        {
            new Story { nameLocalizationKey = "mom", localizationKey = "intro_1", unityEvent = new UnityEvent() },
            new Story { nameLocalizationKey = "mom", localizationKey = "intro_2", unityEvent = new UnityEvent() },
        });

        var pause = new GameObject("PauseMenu").AddComponent<PauseMenu>();
        pause.pauseMenu = Panel("PausePanel", "Paused");
        UIButton("Resume", pause.pauseMenu).onClick.AddListener(pause.Continue);
        UIButton("Menu", pause.pauseMenu).onClick.AddListener(pause.MainMenu);
        UIButton("Quit", pause.pauseMenu).onClick.AddListener(pause.QuitGame);

        var fade = new GameObject("Fade");
        fade.AddComponent<Canvas>();
        fade.AddComponent<CanvasGroup>().alpha = 0;
        fade.AddComponent<FadeScreen>();
    }

    private static void Audio()
    {
        var manager = new GameObject("AudioManager").AddComponent<AudioManager>();
        manager.sounds = soundNames.Select(name =>
        {
            var sound = ScriptableObject.CreateInstance<Sound>();
            sound.soundName = name;
            sound.clip = new[] { Clip(name, 0.5f) };
            return sound;
        }).ToArray();
    }

    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    private static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static GameObject Panel(string name, string title)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.AddComponent<Canvas>();
        if (title != null) Label(name + "Title", go, title);
        return go;
    }

    private static TMP_Text Label(string name, GameObject parent, string text)
    {
        var label = Child(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static Button UIButton(string name, GameObject parent)
    {
        var button = Child(name, parent ?? Panel(name + "Canvas", null)).AddComponent<Button>();
        Label(name + "Label", button.gameObject, name);
        return button;
    }

    private static T Control<T>(string name, GameObject parent, float min, float max) where T : Slider
    {
        var slider = Child(name, parent).AddComponent<T>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }
}
