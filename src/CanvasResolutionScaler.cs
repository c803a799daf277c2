/*
 * Once at Start, scales the RectTransform to the screen size in pixels, e.g. 1920 by 1080.
 */
using UnityEngine;

public class CanvasResolutionScaler : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;

    void Start()
    {
        if (rectTransform == null) rectTransform = GetComponent<RectTransform>();

        rectTransform.localScale = new Vector2(Screen.width, Screen.height);
    }
}
