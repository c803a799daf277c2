/*
 * Runs queued story dialogue. ChooseText freezes the player, queues the lines and, after an
 * optional fade wait, hands them to NextText one at a time. For each line, NextText fires the
 * previous line's event, stops its voice, turns the camera or a speaker, and fetches the localized
 * name and text. WriteText then types the text letter by letter with a looped voice. PressButton
 * and SkipText advance the queue, and EndText hides the canvas, restores the player and clears the
 * fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Color = UnityEngine.Color;

public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Only used when continueAfterTextFinished is set: NextText clears it and WriteText sets it
    /// after the last letter, so PressButton is ignored while text is still appearing.
    /// </summary>
    private bool canContinue = true;

    public bool usingStory;

    public bool fade;
    public bool pause;

    [SerializeField] private bool continueAfterTextFinished;

    [Header("UI")]
    [SerializeField] private Canvas canvas;
    [SerializeField] private TMP_Text name;
    [SerializeField] private TMP_Text description;
    [Space(15)]
    [SerializeField] private Button continueButton;
    [SerializeField] private Button skipButton;

    [Header("Text")]
    [SerializeField] private Story[] descriptionText;
    [SerializeField] private string textToWrite;
    /// <summary>
    /// Holds the stories not yet shown; ChooseText appends to it without clearing it, and NextText
    /// and SkipText drain it.
    /// </summary>
    private Queue<Story> descriptionQueue = new Queue<Story>();
    [SerializeField] private float lookAtSharpness = 5;

    [Header("Audio")]
    [SerializeField] private string continueSound;
    [SerializeField] private string dialogueSound;

    /// <summary>
    /// Seconds waited per letter; at 0.005, a 200-letter line takes at least 1 second to type.
    /// </summary>
    [SerializeField] private float textVelocity = 0.005f;

    private Story currentStory;
    private FadeScreen fadeScreen;


    public static StoryManager Instance { get; private set; }
    private void Awake()
    {
        // A second manager destroys its whole GameObject, so the first one stays as Instance.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        StopAllCoroutines();

        name.text = "";
        description.text = "";
        canvas.enabled = false;

        // Only fadeSpeed is read from this instance, since the fades themselves are static calls.
        fadeScreen = FindObjectOfType<FadeScreen>();

        continueButton.onClick.AddListener(PressButton);

        if (skipButton != null)
        {
            skipButton.onClick.AddListener(SkipText);
        }
    }

    /// <summary>
    /// Freezes movement and frees the cursor until EndText reverses both, then queues the given
    /// stories behind any already waiting.
    /// </summary>
    public void ChooseText(Story[] newDescription)
    {
        descriptionText = newDescription;

        usingStory = true;

        Player.StopMovement(true, this);
        Player.UnlockCursor(true, this);

        foreach (var text in descriptionText)
        {
            descriptionQueue.Enqueue(text);
        }

        // StoryText sets fade before calling here; the first line waits fadeSpeed seconds so it
        // appears once the screen has gone black.
        if (fade)
        {
            FadeScreen.FadeToBlack();
            StartCoroutine(FadeWait(fadeScreen.fadeSpeed));
        }
        else
        {
            NextText();
        }
    }

    /// <summary>
    /// Counts the duration down by frame time and then shows the first line; a StopAllCoroutines
    /// call before then cancels it.
    /// </summary>
    IEnumerator FadeWait(float duration)
    {
        float time = duration;

        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        NextText();
    }

    public void PressButton()
    {
        if (pause || Cinematic.IsCinematicActive())
            return;

        if (continueAfterTextFinished && !canContinue)
        {
            return;
        }
        AudioManager.Instance.PlaySound(continueSound);

        NextText();
    }

    /// <summary>
    /// With current story A and queue [B, C], the loop fires A's event and then B's, leaving C
    /// current, and EndText fires C's, so each remaining event runs once and no text is typed.
    /// </summary>
    public void SkipText()
    {
        // Stop all coroutines
        StopAllCoroutines();

        // Dequeue and execute each story until the queue is empty
        while (descriptionQueue.Count > 0)
        {
            // Execute UnityEvent if present, and stop the line's voice
            if (currentStory != null)
            {
                currentStory.unityEvent?.Invoke();
                AudioManager.Instance.StopSound(VoiceOf(currentStory), this);
            }
            currentStory = descriptionQueue.Dequeue();
        }

        // End the text
        EndText();
    }

    void NextText()
    {
            canvas.enabled = true;

        // VoiceOf names the voice WriteText plays, so this stops the voice of the line being left.
        if (currentStory != null)
        {
        currentStory.unityEvent?.Invoke();
            AudioManager.Instance.StopSound(VoiceOf(currentStory), this);
            // Left behind, so EndText or the next dialogue does not fire its event again.
            currentStory = null;
        }
        else
        {
            AudioManager.Instance.StopSound(dialogueSound, this);
        }

        // Cancels the typing, look-at turns and any pending FadeWait from the previous line.
        StopAllCoroutines();

        name.text = "";
        description.text = "";

        if (continueAfterTextFinished)
        {
            canContinue = false;
        }

        // An empty queue ends the dialogue here, so a press after the last line closes it.
        if (descriptionQueue.Count <= 0)
        {
            EndText();
            return;
        }

            // Dequeue the story and store it as the current story
            currentStory = descriptionQueue.Dequeue();

            if (currentStory.lookAt != null)
        {
                StartCoroutine(LookAtNPC(currentStory.lookAt.position, lookAtSharpness));
            }

            if (currentStory.lookAtPlayer != null)
            {
                StartCoroutine(LookAtPlayer(currentStory.lookAtPlayer, lookAtSharpness));
        }

        // Without a name key the name field stays empty.
        if (currentStory.nameLocalizationKey != string.Empty)
        {
            LocalizationCustom.GetString("Extra", currentStory.nameLocalizationKey, localizedText =>
            {
                name.text = localizedText;
            });
        }

        // Typing starts only when the localized string arrives in this callback, and textToWrite
        // keeps the latest line.
        LocalizationCustom.GetString("Dialogue", currentStory.localizationKey, localizedText =>
        {
            textToWrite = localizedText;
            StartCoroutine(WriteText(textToWrite, textVelocity));
        });
    }

    /// <summary>
    /// Also reachable directly through StoryText.EndText; resetting fade means the next dialogue
    /// fades only if asked again.
    /// </summary>
    public void EndText()
    {
        if (currentStory != null)
        {
            currentStory.unityEvent?.Invoke();
            AudioManager.Instance.StopSound(VoiceOf(currentStory), this);
        }
        else
        {
            AudioManager.Instance.StopSound(dialogueSound, this);
        }
        currentStory = null;

        StopAllCoroutines();

        name.text = "";
        description.text = "";
        canvas.enabled = false;

        usingStory = false;

        Player.UnlockCursor(false, this);
        Player.StopMovement(false, this);
        Debug.Log("Dialogue ended.");

        if (fade)
        {
            FadeScreen.FadeToClear();
        }

        fade = false;
    }

    /// <summary>
    /// The looped voice a line plays while typed: its speaker name key, or dialogueSound without one.
    /// </summary>
    private string VoiceOf(Story story) => story.nameLocalizationKey == string.Empty ? dialogueSound : story.nameLocalizationKey;

    IEnumerator WriteText(string textToWrite, float duration = 0.001f)
    {
        // The line's voice loops while it types and stops after the last letter.
        AudioManager.Instance.PlaySoundLooped(VoiceOf(currentStory), this);

        foreach (var letter in textToWrite)
        {
            description.text += letter;
            yield return new WaitForSeconds(duration);
        }

        if (continueAfterTextFinished)
        {
            canContinue = true;
        }

        AudioManager.Instance.StopSound(VoiceOf(currentStory), this);
    }

    /// <summary>
    /// Each frame slerps the camera's pitch and the player body's yaw toward the target by speed ×
    /// deltaTime of the remaining turn (5 × 0.02 = 0.1), recomputing the target from the camera's
    /// position. It ends when the camera rotation matches, or when the next line stops coroutines.
    /// </summary>
    private IEnumerator LookAtNPC(Vector3 position, float speed)
    {
        Transform point = Player.Controller.playerCamera.transform;
        Transform player = Player.Controller.transform;

        Quaternion targetRotation = Quaternion.LookRotation(position - point.position);

        Vector3 targetRotationInEuler = Vector3.zero;
        while (point.rotation != targetRotation)
        {
            targetRotation = Quaternion.LookRotation(position - point.position);
            targetRotationInEuler = targetRotation.eulerAngles;

            Vector3 newPointRotation = new Vector3(targetRotationInEuler.x, point.rotation.eulerAngles.y, point.rotation.eulerAngles.z);
            Vector3 newPlayerRotation = new Vector3(player.rotation.eulerAngles.x, targetRotationInEuler.y, player.rotation.eulerAngles.z);

            point.rotation = Quaternion.Slerp(point.rotation, Quaternion.Euler(newPointRotation), speed * Time.deltaTime);

            player.rotation = Quaternion.Slerp(player.rotation, Quaternion.Euler(newPlayerRotation), speed * Time.deltaTime);

            yield return null;
        }
    }

    /// <summary>
    /// Turns the speaker's transform about its yaw toward the player's position taken at the start,
    /// keeping pitch and roll.
    /// </summary>
    private IEnumerator LookAtPlayer(Transform point, float speed)
    {
        Transform player = Player.Controller.transform;

        Quaternion targetRotation = Quaternion.LookRotation(player.position - point.position);

        Vector3 newRotation = new Vector3(point.eulerAngles.x, targetRotation.eulerAngles.y, point.eulerAngles.z);
        while (point.rotation != targetRotation)
        {
            newRotation = new Vector3(point.eulerAngles.x, targetRotation.eulerAngles.y, point.eulerAngles.z);
            point.rotation = Quaternion.Slerp(point.rotation, Quaternion.Euler(newRotation), speed * Time.deltaTime);

            yield return null;
        }
    }
}
