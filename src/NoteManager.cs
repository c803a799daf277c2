/*
 * Opens and closes a single on-screen note. ChooseText shows the canvas with the localized text,
 * frees the cursor, stops player movement and disables every Note so none can retrigger;
 * ExitButton undoes each step. usingNote marks an open note and is cleared one frame after
 * closing.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class NoteManager : MonoBehaviour
{
    public static NoteManager Instance { get; private set; }

    public bool usingNote;

    [Header("Audio")]
    [SerializeField] private string openNoteSound = "Note";
    [Header("UI")]
    [SerializeField] private Canvas canvas;
    [SerializeField] private TMP_Text description;
    [Header("Text")]
    [SerializeField, TextArea(15,20)] private string descriptionLocalizationKey;

    private void Awake()
    {
        // Keeps the first instance; a later duplicate removes only this component, not its
        // GameObject.
        if(Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        canvas.enabled = false;
        description.text = "";
    }

    private void Update()
    {
        // The Pause button closes an open note here rather than opening the pause menu.
        if (usingNote && Input.GetButtonDown("Pause"))
        {
            ExitButton();
        }
    }

    public void ChooseText(string newDescriptionLocalizationKey)
    {
        usingNote = true;

        canvas.enabled = true;
        descriptionLocalizationKey = newDescriptionLocalizationKey;
        // The displayed text is set from the callback, not from a return value.
        LocalizationCustom.GetString(
            "Extra", descriptionLocalizationKey, (localizedText) =>
            {
                description.text = localizedText;
            });

        Player.UnlockCursor(true, this);

        Player.StopMovement(true, this);

        AudioManager.Instance.PlaySound(openNoteSound, 0);

        // Disabling the Note components stops their Update, so no prompt shows and the note cannot
        // be reopened while it is open.
        Note[] notes = FindObjectsOfType<Note>();
        foreach(Note note in notes)
        {
            note.enabled = false;
        }
    }

    public void ExitButton()
    {
        canvas.enabled = false;
        descriptionLocalizationKey = "";
        description.text = "";

        // Release calls pass the same owner as the lock calls in ChooseText.
        Player.StopMovement(false, this);

        AudioManager.Instance.PlaySound(openNoteSound, 0);

        Player.UnlockCursor(false, this);

        Note[] notes = FindObjectsOfType<Note>();
        foreach (Note note in notes)
        {
            note.enabled = true;
        }

        // usingNote stays true for the rest of this frame, so a Pause press that closes the note
        // is still blocked by PauseMenu.Pause in the same frame and does not also open the pause
        // menu.
        StartCoroutine(UsingNoteDelay());
    }

    private IEnumerator UsingNoteDelay()
    {
        yield return null;
        usingNote = false;
    }
}
