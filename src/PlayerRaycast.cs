/*
 * Answers whether the player is aiming at something by casting rays from the camera through the
 * mouse position, limited to the layers mask and, by default, to 3 units. One instance registers
 * itself as Instance, and every query returns false or null while active is off, a flag that
 * Player's StopMovement switches. The Ignored variants collect all hits, sort them by distance and
 * judge only the nearest one that is not on the ignore list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerRaycast : MonoBehaviour
{
    public static PlayerRaycast Instance { get; private set; }

    [SerializeField]
    private Camera camera; /* the camera that is use to raycast */
    public LayerMask layers;/* the layers that are using in this template, no requiered to create, use it as an example */
    public bool active = true;

    private List<Collider> ignoreColliders = new List<Collider>();

    public void Activate(bool activate)
    {
        active = activate;
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // The camera comes from the inspector field first, then from a Camera on this object, then
        // from Player.Controller's camera.
        if (camera == null)
        {
            camera = GetComponent<Camera>();
        }

        if (camera == null)
        {
            camera = Player.Controller.playerCamera;
        }
    }

    /* Detects colliders with a raycast if they are on the inspector*/
    public bool DetectWithRaycast(Collider targetCollider, float distance = 3f)
    {
        if(!active)
        {
            return false;
        }

        if (targetCollider == null)
        {
            Debug.LogWarning("The collider you want to detect with Raycast is null.");
            return false;
        }

        if (camera == null)
        {
            Debug.LogWarning("There is no main camera in the Scene.");
            return false;
        }

        Ray ray = camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        bool hitDetected = false;
        // Only the nearest hit on the layers counts, so any closer collider on those layers hides
        // the target.
        if (Physics.Raycast(ray, out hit, distance, layers))
        {
            if (hit.collider == targetCollider)
            {
                hitDetected = true;
            }
        }

        return hitDetected;
    }

    public bool DetectWithRaycastIgnored(Collider targetCollider, float distance = 3f)
    {
        if (!active)
        {
            return false;
        }

        if (targetCollider == null)
        {
            Debug.LogWarning("The collider you want to detect with Raycast is null.");
            return false;
        }

        if (camera == null)
        {
            Debug.LogWarning("There is no main camera in the Scene.");
            return false;
        }

        RaycastHit[] hits = Physics.RaycastAll(camera.ScreenPointToRay(Input.mousePosition), distance, layers);
        // RaycastAll returns hits in no set order, so they are sorted nearest first before the
        // ignore list is applied.
        Array.Sort(hits, (RaycastHit a, RaycastHit b) => { return a.distance.CompareTo(b.distance); });

        bool colliderDetected = false;
        for (int i = 0; i < hits.Length; i++)
        {
            if (!ignoreColliders.Contains(hits[i].collider))
            {
                // The first hit that is not ignored decides the answer, and the loop stops there
                // whether or not it is the target.
                colliderDetected = hits[i].collider == targetCollider;
                break;
            }
        }

        return colliderDetected;
    }

    /* Detect with the Camera Frustum if the collider is on the camera or not */
    public bool DetectWithCameraFrustum(Collider targetCollider, float distance = 3f)
    {
        if (!active)
        {
            return false;
        }

        if (targetCollider == null)
        {
            Debug.LogWarning("The collider you want to detect with Raycast is null.");
            return false;
        }

        if (camera == null)
        {
            Debug.LogWarning("There is no main camera in the Scene.");
            return false;
        }

        // Tests the collider's bounds against the camera frustum planes, which ignores anything
        // standing in between. Distance is measured to the collider's transform position, not to
        // its bounds.
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
        bool isVisible = GeometryUtility.TestPlanesAABB(frustumPlanes, targetCollider.bounds);

        float objectDistance = Vector3.Distance(camera.transform.position, targetCollider.transform.position);

        return isVisible && objectDistance <= distance;
    }

    /* Calling a collider detection with Raycast  */
    public Collider GetColliderRaycast(float distance = 3f, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.Collide)
    {
        if (!active)
        {
            return null;
        }

        if (camera == null)
        {
            Debug.LogError("There is no main camera in the Scene.");
            return null;
        }

        RaycastHit hit;
        // Triggers are hit by default because queryTriggerInteraction defaults to Collide; a miss
        // logs a warning and returns null.
        if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, distance, layers, queryTriggerInteraction))
        {
            return hit.collider;
        }
        else
        {
            Debug.LogWarning("No collider is being detected.");
            return null;
        }
    }

    public Collider GetColliderRaycastIgnored(float distance = 3f, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.Collide)
    {
        if (!active)
        {
            return null;
        }

        if (camera == null)
        {
            Debug.LogError("There is no main camera in the Scene.");
            return null;
        }

        RaycastHit[] hits = Physics.RaycastAll(camera.ScreenPointToRay(Input.mousePosition), distance, layers, queryTriggerInteraction);
        Array.Sort(hits, (RaycastHit a, RaycastHit b) => { return a.distance.CompareTo(b.distance); });
        for (int i = 0; i < hits.Length; i++)
        {
            if (!ignoreColliders.Contains(hits[i].collider))
            {
                return hits[i].collider;
            }
        }
        Debug.LogWarning("No collider is being detected.");
        return null;
    }

    public GameObject GetPlayerOfRaycast()
    {
        if (camera == null)
        {
            Debug.LogWarning("There is no main camera in the Scene.");
            return null;
        }
        // Returns the GameObject that carries the ray camera.
        return camera.gameObject;
    }

    /* ignore a collider from getting raycast / or no longer ignore the collider */
    public void IgnoreDetection(Collider colliderToIgnore, bool ignore = true)
    {
        // The list holds each collider at most once, and removing one that is absent does nothing.
        if (ignore)
        {
            if (!ignoreColliders.Contains(colliderToIgnore))
            {
                ignoreColliders.Add(colliderToIgnore);
            }
        }
        else
        {
            if (ignoreColliders.Contains(colliderToIgnore))
            {
                ignoreColliders.Remove(colliderToIgnore);
            }
        }
    }
}
