/*
 * Singleton camera shake: StartShake sets a duration, Update offsets the camera's local position
 * by a random point in a sphere each frame while it lasts, and the position captured at Start is
 * put back when time runs out or the component is disabled.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour 
{
    private static CameraShake Instance;

    public static CameraShake Singleton
    {
        get
        {
            if (Instance != null) return Instance;
            return FindObjectOfType<CameraShake>();
        }
    }

    [Header("Settings")]
    [SerializeField] private float maxMagnitude = 1;
    [SerializeField] private float force = 1;
    
    [SerializeField] private new Camera camera;
    private float lerpedMagnitude;

    private float shakeTime;
    private Vector3 originalPosition;

    private void Awake()
    {
        // The first instance to wake takes the slot.
        if (Instance == null) Instance = this;
    }
    void Start()
    {
        originalPosition = transform.localPosition;
    }

    public static void StartShake(float duration) => Singleton?.StartShake_(duration);
    private void StartShake_(float duration)
    {
        shakeTime = duration;
        lerpedMagnitude = 0;
    }

    void Update()
    {
        if (shakeTime > 0)
        {
            // Lerp from 0 by deltaTime gives maxMagnitude times deltaTime, so at 60 fps with
            // maxMagnitude 1 the offset radius is about 0.017.
            lerpedMagnitude = Mathf.Lerp(0, maxMagnitude, Time.deltaTime);
            Vector3 shakeAmount = Random.insideUnitSphere * lerpedMagnitude;

            camera.transform.localPosition = originalPosition + shakeAmount;

            shakeTime -= Time.deltaTime;
            if (shakeTime <= 0)
            {
                ReturnToOriginalPosition();
            }
        }
    }

    void ReturnToOriginalPosition()
    {
        camera.transform.localPosition = originalPosition;
    }

    void OnDisable()
    {
        ReturnToOriginalPosition();
    }

}
