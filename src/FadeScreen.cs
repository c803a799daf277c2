/*
 * Fades the screen to black or back to clear by easing a CanvasGroup's alpha over fadeSpeed
 * seconds. The static calls act on the scene's instance and do nothing when there is none.
 */
using System.Collections;
using UnityEngine;

public class FadeScreen : MonoBehaviour
{
    private static FadeScreen Instance;

    public static FadeScreen Singleton
    {
        get
        {
            if (Instance != null) return Instance;
            return FindObjectOfType<FadeScreen>();
        }
    }

    public float fadeSpeed = 1;
    [SerializeField] private CanvasGroup canvasGroup;

    private Coroutine fade;

    private void Awake()
    {
        if (Instance == null) Instance = this;

        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public static void FadeToBlack() => Singleton?.Fade_(1);
    public static void FadeToClear() => Singleton?.Fade_(0);

    private void Fade_(float targetAlpha)
    {
        // A new fade replaces a running one and starts from the current alpha.
        if (fade != null) StopCoroutine(fade);
        fade = StartCoroutine(Fade(targetAlpha));
    }

    private IEnumerator Fade(float targetAlpha)
    {
        float startAlpha = canvasGroup.alpha;
        for (float time = 0; time < fadeSpeed; time += Time.deltaTime)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, time / fadeSpeed);
            yield return null;
        }
        canvasGroup.alpha = targetAlpha;
    }
}
