/*
 * Plays a queue of camera frames on the player camera. Once activate is set, Update starts the
 * first frame; each frame hides the player canvas, freezes movement, moves the camera to the
 * frame's transform, waits pause seconds, fires onFrameEnded and, if continueFrame is set, goes
 * on, else waits for an outside NextFrame call. An empty queue ends the cinematic and restores
 * canvas, movement and camera. Frames are dequeued, so a second activation ends at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Cinematic : MonoBehaviour
{
    [System.Serializable]
    public class Frame
    {
        public Transform cameraTransform;
        public float sharpness;
        public float pause;
        public UnityEvent onFrameEnded;
        /// <summary>
        /// When false the cinematic halts after this frame until NextFrame is called from outside.
        /// </summary>
        public bool continueFrame = true;
    }

    [SerializeField] private Frame[] frames;

    private Queue<Frame> frameQueue = new Queue<Frame>();
    private Frame currentFrame;

    public bool activate;
    private bool active;

    void Start()
    {
        foreach (Frame frame in frames) frameQueue.Enqueue(frame);
    }

    private void Update()
    {
        // active stays true while frames play, so Update starts the sequence only once per
        // activation.
        if (activate && !active) NextFrame();
    }

    public void NextFrame()
    {
        // Ending clears active and activate, so Update does not start it again.
        if (frameQueue.Count == 0)
        {
            EndCinematic();
            return;
        }

        active = true;

        Player.Controller.playerCanvas.SetActive(false);
        Player.StopMovement(true, this);

        currentFrame = frameQueue.Dequeue();

        // A NextFrame call from outside cuts the current camera move short.
        StopAllCoroutines();
        StartCoroutine(MoveCamera());
    }

    public void EndCinematic()
    {
        active = activate = false;
        currentFrame = null;

        StopAllCoroutines();

        Player.Controller.playerCanvas.SetActive(true);
        Player.StopMovement(false, this);
        Player.Controller.playerCamera.transform.localPosition = Vector3.zero;
    }

    private IEnumerator MoveCamera()
    {
        if (currentFrame.cameraTransform != null)
        {
            var camera = Player.Controller.playerCamera.transform;

            while ((Vector3.Distance(camera.position, currentFrame.cameraTransform.position) > 0.1f
                || Quaternion.Angle(camera.rotation, currentFrame.cameraTransform.rotation) > 0.1f)
                && currentFrame.sharpness > 0)
            {
                // Each frame closes a sharpness times deltaTime share of the gap, easing out:
                // sharpness 6 at 60 fps covers 10 percent a frame. Within 0.1 units and 0.1
                // degrees it snaps; sharpness 0 or less snaps at once.
                camera.position = Vector3.Lerp(camera.position, currentFrame.cameraTransform.position, currentFrame.sharpness * Time.deltaTime);
                camera.rotation = Quaternion.Lerp(camera.rotation, currentFrame.cameraTransform.rotation, currentFrame.sharpness * Time.deltaTime);
                yield return null;
            }
            camera.position = currentFrame.cameraTransform.position;
            camera.rotation = currentFrame.cameraTransform.rotation;
        }

        if (currentFrame.pause > 0) yield return new WaitForSeconds(currentFrame.pause);
        currentFrame.onFrameEnded?.Invoke();

        if (currentFrame.continueFrame) NextFrame();


    }


    public static bool IsCinematicActive()
    {
        foreach (var cinematic in FindObjectsOfType<Cinematic>())
        {
            if (cinematic.active) return true;
        }
        return false;
    }
}
