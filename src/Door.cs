/*
 * A door that swings openAngle degrees about its pivot's Y axis from the rotation it has at Awake.
 * OpenDoor and CloseDoor turn it over the given seconds; the player turns it by aiming at it and
 * pressing Special1, unless it is locked.
 */
using System.Collections;
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool isOpen;
    public bool locked;

    [SerializeField] private Transform pivot;
    [SerializeField] private Collider collider;
    [SerializeField] private float openAngle = 90;
    [SerializeField] private float interactDuration = 1;

    private Quaternion closedRotation;
    private Coroutine turning;

    private void Awake()
    {
        if (pivot == null) pivot = transform;
        if (collider == null) collider = GetComponent<Collider>();
        closedRotation = pivot.localRotation;
    }

    void Update()
    {
        // The ray is only cast on the press, so a door in a scene without a player stays quiet.
        if (!locked && Input.GetButtonDown("Special1") && PlayerRaycast.Instance.DetectWithRaycast(collider, 3f))
        {
            if (isOpen) CloseDoor(interactDuration);
            else OpenDoor(interactDuration);
        }
    }

    public void OpenDoor(float duration) => Turn(true, duration);
    public void CloseDoor(float duration) => Turn(false, duration);

    private void Turn(bool open, float duration)
    {
        // isOpen changes at once; a new turn replaces a running one, starting where the door is.
        isOpen = open;
        if (turning != null) StopCoroutine(turning);
        Quaternion target = open ? closedRotation * Quaternion.Euler(0, openAngle, 0) : closedRotation;
        turning = StartCoroutine(Rotate(target, duration));
    }

    private IEnumerator Rotate(Quaternion target, float duration)
    {
        Quaternion start = pivot.localRotation;
        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            pivot.localRotation = Quaternion.Slerp(start, target, time / duration);
            yield return null;
        }
        pivot.localRotation = target;
    }
}
