/*
 * Shows a progress slider and loads a scene asynchronously, fading to black first and back to
 * clear once the load has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    [SerializeField]
    private Slider progressSlider;

    [SerializeField]
    private GameObject sliderUI;

    void Start()
    {
        sliderUI.SetActive(false);
    }

    public void LoadScene(string sceneName)
    {
        sliderUI.SetActive(true);
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    private IEnumerator LoadSceneAsync(string sceneName)
    {
        FadeScreen.FadeToBlack();
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = false;

        while (!operation.isDone)
        {
            // While activation is held back, progress stops at 0.9, so dividing by 0.9 maps
            // loading onto 0 to 1. A reported 0.45 shows as 0.5, and reaching 1 lets the scene
            // activate.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            progressSlider.value = progress;
            if (progress >= 1)
            {
                operation.allowSceneActivation = true;
            }
            yield return null;
        }

        FadeScreen.FadeToClear();
    }
}
