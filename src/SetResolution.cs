/*
 * Switches the game to full screen at the resolution field, 800 by 800 by default, when the scene
 * starts.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour
{
    [SerializeField]
    private Vector2 resolution = new Vector2(800, 800);

    void Start()
    {
        Screen.SetResolution((int)resolution.x, (int)resolution.y, true);
        AdjustAspectRatio();
    }

    private void AdjustAspectRatio()
    {
        float targetAspect = 1f;
        float windowAspect = (float)Screen.width / Screen.height;
        float scaleHeight = windowAspect / targetAspect;

        Camera camera = Camera.main;

        // A window taller than wide gets bars above and below, and a wider one gets bars at the
        // sides. At 1920x1080, scaleHeight is about 1.78, so the view takes 0.5625 of the width
        // and starts at x 0.21875.
        if (scaleHeight < 1.0f)
        {
            Rect rect = camera.rect;

            rect.width = 1.0f;
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1.0f - scaleHeight) / 2.0f;

            camera.rect = rect;
        }
        else
        {
            float scaleWidth = 1.0f / scaleHeight;

            Rect rect = camera.rect;

            rect.width = scaleWidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scaleWidth) / 2.0f;
            rect.y = 0;

            camera.rect = rect;
        }
    }
}
