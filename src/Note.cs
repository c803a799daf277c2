/*
 * Shows an interaction prompt while the player's raycast hits this object's collider, and on the
 * "Special1" button asks the NoteManager found at Start to open the note for this object's
 * localization key.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [Header("Interact Text")]
    [SerializeField] private string interactLocalizationKey = "read";
    private string interactText = "Read [Left Mouse]";
    [Space(30)]
    [SerializeField] private Collider collider;
    private bool inReach;
    [Header("Text")]
    [SerializeField] private string descriptionLocalizationKey = "description";

    private NoteManager noteManager;

    private void Start()
    {
        if(collider == null)
        {
            collider = GetComponent<Collider>();
        }
        noteManager = FindObjectOfType<NoteManager>();
    }

    private void Update()
    {
        // Checked every frame; the prompt and the button press below act only while this is true.
        inReach = PlayerRaycast.Instance.DetectWithRaycast(collider, 3);

        // Requests the localized prompt text every frame; the callback overwrites interactText, so
        // the default assigned above is shown only until it first runs.
        LocalizationCustom.GetString(
            "Extra", interactLocalizationKey, (localizedText) =>
            {
                interactText = localizedText + " [E]";
            });

        if (inReach)
        {
            TextManager.Instance.ChangeText(interactText);
        }

        if (inReach && Input.GetButtonDown("Special1"))
        {
            ActivateText();
            return;
        }
    }

    public void ActivateText()
    {
        noteManager.ChooseText(descriptionLocalizationKey);
    }
}
