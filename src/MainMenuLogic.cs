/*
 * Drives the main menu. Start finds the canvases behind the optional submenu objects, hides the
 * submenus, clears persistent objects left in DontDestroyOnLoad except audio managers, and wires
 * the buttons. Continue and New Game both load sceneName, with New Game first resetting the saved
 * day. Options and About swap the main canvas for their own and show the return button, which
 * restores the main canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuLogic : MonoBehaviour
{
    [Header("Canvas")]
    public GameObject mainMenu;
    public GameObject optionsMenu;
    public GameObject aboutMenu;
    public GameObject loadingMenu;

    [Header("Buttons")]
    public Button continueButton;
    public Button newGameButton;
    public Button optionsButton;
    public Button aboutButton;
    public Button quitButton;
    public Button returnButton;

    [Header("Scene Management")]
    public string sceneName;

    /// <summary>
    /// main is required; the other three stay null when their GameObject is unassigned, and every
    /// use of loading checks for that.
    /// </summary>
    private Canvas main, options, about, loading;

    private void Start()
    {
        // MonsterAI sets this key to 0 before its death reload; the menu puts it back to 1.
        PlayerPrefs.SetInt("Respawned", 1);

        Cursor.lockState = CursorLockMode.None;

        main = mainMenu.GetComponent<Canvas>();

        if (optionsMenu != null)
        {
            options = optionsMenu.GetComponent<Canvas>();
        }
        if (aboutMenu != null)
        {
            about = aboutMenu.GetComponent<Canvas>();
        }
        if (loadingMenu != null)
        {
            loading = loadingMenu.GetComponent<Canvas>();
        }

        if (options != null)
        {
            options.enabled = false;
        }
        if (about != null)
        {
            about.enabled = false;
        }
        if (loading != null)
        {
            loading.enabled = false;
        }

        // Only objects in the DontDestroyOnLoad scene are removed, and any carrying an
        // AudioManager survives, so the AudioManager.Instance calls below still find one;
        // FindObjectsOfType skips inactive objects.
        foreach (GameObject gameObject in FindObjectsOfType<GameObject>())
        {
            if (gameObject.scene.name == "DontDestroyOnLoad")
            {
                if (gameObject.GetComponent<AudioManager>() == null)
                {
                    Destroy(gameObject);
                }
            }
        }

        // CurrentDay reads 0 both when the key is unset and after New Game, so Continue appears
        // only once it holds a nonzero value.
        if (PlayerPrefs.GetInt("CurrentDay") == 0)
        {
            continueButton?.gameObject.SetActive(false);
        }

        // The null-conditional lets any of these buttons be left unassigned.
        continueButton?.onClick.AddListener(ContinueButton);
        newGameButton?.onClick.AddListener(NewGameButton);

        // The options and about buttons are wired only when their canvas exists, since
        // OptionsButton and AboutButton enable it unguarded.
        if (options != null)
        {
            optionsButton?.onClick.AddListener(OptionsButton);
        }

        if (about != null)
        {
            aboutButton?.onClick.AddListener(AboutButton);
        }

        quitButton?.onClick.AddListener(QuitGame);

        returnButton?.onClick.AddListener(ReturnButton);
        // Hidden on the main screen; only the Options and About handlers show it.
        returnButton?.gameObject.SetActive(false);
    }

    public void ContinueButton()
    {
        AudioManager.Instance.PlaySound("Button");

        main.enabled = false;
        if (loading != null)
        {
            loading.enabled = true;
        }

        SceneManager.LoadScene(sceneName);
    }

    public void NewGameButton()
    {
        AudioManager.Instance.PlaySound("Button");

        main.enabled = false;
        if (loading != null)
        {
            loading.enabled = true;
        }

        // Resetting the day before loading makes New Game start from day 0 in the same scene
        // Continue loads.
        PlayerPrefs.SetInt("CurrentDay", 0);

        SceneManager.LoadScene(sceneName);
    }

    public void OptionsButton()
    {
        AudioManager.Instance.PlaySound("Button");

        main.enabled = false;

        options.enabled = true;

        returnButton?.gameObject.SetActive(true);
    }

    public void AboutButton()
    {
        AudioManager.Instance.PlaySound("Button");

        main.enabled = false;

        about.enabled = true;

        returnButton?.gameObject.SetActive(true);
    }

    public void QuitGame()
    {
        AudioManager.Instance.PlaySound("Button");

        Application.Quit();
    }
    public void ReturnButton()
    {
        AudioManager.Instance.PlaySound("Button");

        // Both submenus are hidden because Return doesn't track which one is open.
        if (options != null)
        {
            options.enabled = false;
        }
        if (about != null)
        {
            about.enabled = false;
        }

        main.enabled = true;

        returnButton?.gameObject.SetActive(false);
    }
}
