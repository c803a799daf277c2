/*
 * Plays a sequence of keys on a target transform. Start copies the keys into a queue; once
 * activate is set, Update takes one key at a time and starts a move, rotate and scale coroutine
 * toward its newTransform for each flag that is set. animationsComplete counts the running
 * coroutines, and Update waits until it drops to zero. The key's events then fire once and its
 * waitTime counts down before the next key is taken; an empty queue sets stopUpdate and ends the
 * sequence for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class AnimationTransform
{
    [Header("Settings")]
    public float sharpness = 2;
    /// <summary>
    /// Seconds to hold after the key is reached; Update counts this field down itself, so a key
    /// holds only the first time it is played.
    /// </summary>
    public float waitTime = 1;

    [Space(20)]
    public bool changePosition = true;
    public bool changeRotation = true;
    public bool changeScale;
    public Transform newTransform;
    public UnityEvent events;
}

public class Animate : MonoBehaviour
{
    public bool activate;

    private bool stopUpdate;
    private bool keyReached;
    private AnimationTransform newKey;

    /// <summary>
    /// Coroutines still running for the current key: each start adds one and each finish subtracts
    /// one.
    /// </summary>
    private int animationsComplete = 0;

    [SerializeField] private float maxWaitTime = 2;

    [Space(20)]
    [SerializeField] private Transform transformToChange;
    [SerializeField] private AnimationTransform[] keys;


    private Queue<AnimationTransform> keyQueue = new Queue<AnimationTransform>();

    private void Start()
    {
        if (transformToChange == null) transformToChange = transform;

        foreach (AnimationTransform key in keys) keyQueue.Enqueue(key);
    }

    private void Update()
    {
        if (activate && !stopUpdate && animationsComplete <= 0)
        {
            // The key's events are invoked once, when it is reached, before its wait counts down.
            if (newKey != null)
            {
                if (!keyReached) newKey.events?.Invoke();
                keyReached = true;
                if (newKey.waitTime > 0)
                {
                    newKey.waitTime -= Time.deltaTime;
                    return;
                }
            }

            StopAllCoroutines();
            if (keyQueue.Count == 0)
            {
                stopUpdate = true;
                return;
            }

            // A key with no change flag set starts nothing, so the next frame goes straight to its
            // events and wait.
            newKey = keyQueue.Dequeue();
            keyReached = false;
            if (newKey.changePosition)
            {
                animationsComplete++;
                StartCoroutine(Move(newKey.newTransform, newKey.sharpness));
            }
            if (newKey.changeRotation)
            {
                animationsComplete++;
                StartCoroutine(Rotate(newKey.newTransform, newKey.sharpness));
            }
            if (newKey.changeScale)
            {
                animationsComplete++;
                StartCoroutine(Scale(newKey.newTransform, newKey.sharpness));
            }
        }
    }

    private IEnumerator Move(Transform newTransform, float sharpness = 1)
    {
        // Steps at constant speed until within 0.1 of the target, then snaps exactly onto it.
        if (sharpness > 0) while (Vector3.Distance(transformToChange.position, newTransform.position) > 0.1f)
            {
                transformToChange.position = Vector3.MoveTowards(transformToChange.position, newTransform.position, sharpness * Time.deltaTime);
                yield return null;
            }

        transformToChange.position = newTransform.position;
        animationsComplete--;
    }
    private IEnumerator Rotate(Transform newTransform, float sharpness = 1)
    {
        if (sharpness > 0) while (Quaternion.Angle(transformToChange.rotation, newTransform.rotation) > 0.1f)
            {
                transformToChange.rotation = Quaternion.RotateTowards(transformToChange.rotation, newTransform.rotation, sharpness * Time.deltaTime * 100);
                yield return null;
            }
        transformToChange.rotation = newTransform.rotation;
        animationsComplete--;
    }
    private IEnumerator Scale(Transform newTransform, float sharpness = 1)
    {
        if (sharpness > 0) while (Vector3.Distance(transformToChange.localScale, newTransform.localScale) > 0.1f)
            {
                transformToChange.localScale = Vector3.MoveTowards(transformToChange.localScale, newTransform.localScale, sharpness * Time.deltaTime);
                yield return null;
            }
        transformToChange.localScale = newTransform.localScale;
        animationsComplete--;
    }

    public void Activate()
    {
        activate = true;
    }

    public void Stop()
    {
        StopAllCoroutines();
    }
}
