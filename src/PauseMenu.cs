/*
 * Toggles a pause state on the "Pause" button: pausing freezes scaled time, stops player movement,
 * frees the cursor, flags the story manager and shows the pause panel, and unpausing reverses each
 * step. Pausing is refused during a cinematic or while a note is open, and disablePause blocks
 * pausing but not unpausing. The remaining public methods back the menu buttons, each playing a
 * click sound first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public static PauseMenu Instance { get; private set; }

    [Header("Pause")]
    public bool disablePause = false;
    public bool isPaused = false;

    [Header("UI")]
    public GameObject pauseMenu;

    private void Awake()
    {
        // Unlike NoteManager, a duplicate destroys its whole GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // Applies the Inspector's starting state so time scale, cursor and panel match isPaused
        // from the first frame.
        if (isPaused)
        {
            Pause();
        }
        else
        {
            Unpause();
        }
    }

    private void Update()
    {
        if (Input.GetButtonDown("Pause"))
        {
            if (isPaused)
            {
                Unpause();
                // Returning here keeps the same press from pausing again right after unpausing.
                return;
            }

            if (!disablePause)
            {
                Pause();
            }
        }
    }

    public void Pause()
    {
        // Needs NoteManager.Instance to exist; on refusal isPaused stays false, so the next press
        // tries to pause again.
        if (Cinematic.IsCinematicActive() || NoteManager.Instance.usingNote)
        {
            return;
        }

        isPaused = true;

        // Stops time-scaled updates and physics until Unpause or MainMenu sets it back to 1.
        Time.timeScale = 0;

        Player.StopMovement(true, this);
        Player.UnlockCursor(true, this);

        StoryManager.Instance.pause = true;

        pauseMenu.SetActive(true);
    }

    public void Unpause()
    {
        isPaused = false;
        Time.timeScale = 1;

        Player.StopMovement(false, this);
        Player.UnlockCursor(false, this);

        StoryManager.Instance.pause = false;

        pauseMenu.SetActive(false);
    }

    #region Pause Menu Buttons
    public void Continue()
    {
        ButtonSound();
        Unpause();
    }

    public void OptionsMenu()
    {
        ButtonSound();
        // Only hides the pause panel; the game stays paused and Return shows the panel again.
        pauseMenu.SetActive(false);
    }
    public void Return()
    {
        ButtonSound();
        pauseMenu.SetActive(true);
    }

    public void MainMenu()
    {
        ButtonSound();
        // Time.timeScale is global and outlives the scene load, so it is reset before leaving.
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenu");
    }

    public void QuitGame()
    {
        ButtonSound();
        Application.Quit();
    }

    private void ButtonSound()
    {
        AudioManager.Instance.PlaySound("Button", 0);
    }

    public void UnlockMouse()
    {
        Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// disable or enable pausing
    /// </summary>
    /// <param name="disable"> default true </param>
    public void DisablePause(bool disable = true)
    {
        this.disablePause = disable;
    }
    #endregion
}
