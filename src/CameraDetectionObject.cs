/*
 * Fires unityEvent once, after timer seconds of detection; detection comes from CameraDetection,
 * from Detected, or from the player's collider entering radius.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraDetectionObject : MonoBehaviour
{
    [Header("Settings")]
    public bool detected;
    [SerializeField] private bool detectPlayerDistance = true;
    [SerializeField] private float radius = 2;
    [SerializeField] private float timer = 1;

    [Header("Event")] 
    [SerializeField] private UnityEvent unityEvent;

    private bool stopUpdate;

    private void Update()
    {
        if (stopUpdate) return;

        if (detectPlayerDistance)
        {
            var hitColliders = Physics.OverlapSphere(transform.position, radius);
            foreach (Collider collider in hitColliders)
            { 
                if (collider == Player.Controller.GetComponent<Collider>()) detected = true;
            }
        }

        if (detected)
        {
            // The timer is not restored when detected is cleared, so separate detections add up:
            // with timer 1, two 0.6 second spells fire the event.
            if (timer > 0) timer -= Time.deltaTime;
            else DoEvent();
        }
    }

    public void Detected(bool value)
    {
        detected = value;
    }

    public void DoEvent()
    {
        detected = true;
        // From here Update returns early, so it never fires the event again.
        stopUpdate = true;
        unityEvent?.Invoke();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, radius);
    }
}
