/*
 * Tests MainMenuLogic and the pause menu through scenes registered with the Engine helper. Sounds,
 * Played and Press are internal so that other test classes can reuse them. The main-menu test
 * reloads its Menu scene several times and changes captured variables between loads to vary what
 * the builder makes. The pause test builds a House and checks a shared paused or running state
 * through the time scale, the player's body, the cursor, the story and the panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu and the pause menu.
public class MenuTests : GameTest
{
    // An AudioManager with a one-second clip per sound name, as the scenes hold it.
    internal static AudioManager Sounds(params string[] names)
    {
        var manager = new GameObject("AudioManager").AddComponent<AudioManager>();
        manager.sounds = names.Select(n =>
        {
            var sound = ScriptableObject.CreateInstance<Sound>();
            sound.soundName = n;
            sound.clip = new[] { AudioClip.Create(n, 44100, 1, 44100, false) };
            return sound;
        }).ToArray();
        return manager;
    }

    /// <summary>
    /// Unlike the Played in InteractionTests, this one returns a bool and also requires the source
    /// to be playing.
    /// </summary>
    internal static bool Played(string name) =>
        Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip.name == name && s.transform.parent == AudioManager.Instance.transform);

    internal static void Press(string button)
    {
        Input.SetButton(button, true);
        Engine.Step();
        Input.SetButton(button, false);
        // The extra frame after release lets the menu see the button go up.
        Engine.Step();
    }

    [Fact]
    public void MainMenuStartsCleanAndRoutesItsButtons()
    {
        MainMenuLogic menu = null;
        GameObject stale = null;
        int houses = 0;
        // Set to false later to rebuild the menu with no About canvas.
        bool about = true;
        Engine.RegisterScene("House", () => houses++);
        Engine.RegisterScene("Menu", () =>
        {
            Sounds("Button");
            // The stale object survives loads, so finding it null afterwards shows the menu clears
            // persistent objects while still leaving an AudioManager instance.
            Object.DontDestroyOnLoad(stale = new GameObject("Stale"));
            menu = Make<MainMenuLogic>();
            menu.sceneName = "House";
            menu.mainMenu = Make<Canvas>("Main").gameObject;
            menu.optionsMenu = Make<Canvas>("Options").gameObject;
            menu.aboutMenu = about ? Make<Canvas>("About").gameObject : null;
            menu.loadingMenu = Make<Canvas>("Loading").gameObject;
            Button B(string name) => Make<Button>(name, menu.mainMenu.transform);
            (menu.continueButton, menu.newGameButton, menu.optionsButton) = (B("Continue"), B("NewGame"), B("Options"));
            (menu.aboutButton, menu.quitButton, menu.returnButton) = (B("About"), B("Quit"), Make<Button>("Return"));
        });
        bool On(GameObject canvas) => canvas.GetComponent<Canvas>().enabled;
        Cursor.lockState = CursorLockMode.Locked;
        SceneManager.LoadScene("Menu");
        Engine.Run(2);
        // Starting the menu sets Respawned to 1 and frees the cursor that was locked before the
        // load.
        Assert.True(PlayerPrefs.GetInt("Respawned") == 1 && Cursor.lockState == CursorLockMode.None);
        Assert.True(On(menu.mainMenu) && !On(menu.optionsMenu) && !On(menu.aboutMenu) && !On(menu.loadingMenu));
        // With no saved day the Continue button is hidden; it shows once CurrentDay is 2 at the
        // next load.
        Assert.True(!menu.continueButton.gameObject.activeSelf && stale == null && AudioManager.Instance != null);

        PlayerPrefs.SetInt("CurrentDay", 3);
        menu.newGameButton.onClick.Invoke();
        // New Game plays Button, swaps to the loading canvas and resets CurrentDay to 0, and House
        // loads on the next frame.
        Assert.True(Played("Button") && On(menu.loadingMenu) && !On(menu.mainMenu) && PlayerPrefs.GetInt("CurrentDay") == 0);
        Engine.Step();
        Assert.Equal(1, houses);

        PlayerPrefs.SetInt("CurrentDay", 2);
        SceneManager.LoadScene("Menu");
        Engine.Run(2);
        Assert.True(menu.continueButton.gameObject.activeSelf);
        menu.optionsButton.onClick.Invoke();
        // Options and About each replace the main canvas and show Return, and Return swaps back
        // and hides itself.
        Assert.True(On(menu.optionsMenu) && !On(menu.mainMenu) && menu.returnButton.gameObject.activeSelf);
        menu.returnButton.onClick.Invoke();
        Assert.True(On(menu.mainMenu) && !On(menu.optionsMenu) && !menu.returnButton.gameObject.activeSelf);
        menu.aboutButton.onClick.Invoke();
        Assert.True(On(menu.aboutMenu) && !On(menu.mainMenu) && menu.returnButton.gameObject.activeSelf);
        menu.returnButton.onClick.Invoke();
        Assert.True(On(menu.mainMenu) && !On(menu.aboutMenu));
        menu.continueButton.onClick.Invoke();
        Engine.Step();
        Assert.Equal(2, houses);
        about = false;
        SceneManager.LoadScene("Menu");
        Engine.Run(2);
        // With aboutMenu null the About button leaves the main canvas on.
        menu.aboutButton.onClick.Invoke();
        Assert.True(On(menu.mainMenu));
        menu.quitButton.onClick.Invoke();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PauseStopsEverythingAndUndoesItUnlessRefused()
    {
        House h = null;
        Engine.Build(() => h = new House());
        Engine.Step();
        var body = h.player.GetComponent<Rigidbody>();
        GameObject panel = h.pause.pauseMenu;
        // Paused means every one of these holds; Running requires the opposite of each.
        bool Paused() => Time.timeScale == 0 && body.isKinematic && Cursor.lockState == CursorLockMode.None && h.story.pause && panel.activeSelf;
        bool Running() => Time.timeScale == 1 && !body.isKinematic && Cursor.lockState == CursorLockMode.Locked && !h.story.pause && !panel.activeSelf;
        Assert.True(Running());
        Press("Pause");
        Assert.True(Paused());
        // With pause disabled, the next press still resumes, but a later press no longer pauses,
        // until DisablePause(false) allows it again.
        h.pause.DisablePause();
        Press("Pause");
        Assert.True(Running());
        Press("Pause");
        Assert.True(Running());
        h.pause.DisablePause(false);

        h.notes.ChooseText("description");
        // While a note text is open, Pause() leaves the game running.
        h.pause.Pause();
        Assert.False(h.pause.isPaused);
        h.notes.ExitButton();
        Engine.Run(2);
        var cinematic = Make<Cinematic>();
        Engine.Set(cinematic, "frames", new[] { new Cinematic.Frame { continueFrame = false } });
        // An active cinematic also blocks the pause button until it is switched off and moved past
        // its frame.
        cinematic.activate = true;
        Engine.Step();
        Press("Pause");
        Assert.False(h.pause.isPaused);
        cinematic.activate = false;
        cinematic.NextFrame();

        Press("Pause");
        h.pause.OptionsMenu();
        // Options hides the pause panel but keeps time stopped, and Return brings back the full
        // paused state.
        Assert.True(!panel.activeSelf && Time.timeScale == 0);
        h.pause.Return();
        Assert.True(Paused());
        h.pause.Continue();
        Assert.True(Running() && Played("Button"));
        Press("Pause");
        Engine.RegisterScene("MainMenu", () => new GameObject("Menu"));
        // MainMenu loads the MainMenu scene and restores the time scale to 1.
        h.pause.MainMenu();
        Engine.Step();
        Assert.Contains(Object.FindObjectsOfType<GameObject>(), g => g.name == "Menu");
        Assert.Equal(1, Time.timeScale);
        h.pause.QuitGame();
        Assert.True(Engine.QuitRequested);
    }
}
