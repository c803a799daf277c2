/*
 * Each frame, casts the player ray up to range, triggers included, and marks any hit
 * CameraDetectionObject as detected; detection is never cleared here.
 */
using UnityEngine;

public class CameraDetection : MonoBehaviour
{
    [SerializeField] private float range = 10;

    [SerializeField] private LayerMask layerMask;

    private void Update()
    {
        DetectTransform();
    }

    void DetectTransform()
    {
        Collider collider = PlayerRaycast.Instance.GetColliderRaycast(range, QueryTriggerInteraction.Collide);
        if (collider == null) return;

        if (collider.gameObject.TryGetComponent(out CameraDetectionObject detectionObject))
        { 
            detectionObject.detected = true;
        }
    }
}
