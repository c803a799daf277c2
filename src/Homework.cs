/*
 * Runs a numeric fill-in worksheet object. While the player aims at it, Special1 opens or closes
 * its canvas, freezing movement and freeing the cursor. Every frame, ReviseQuestions compares each
 * input field against its accepted answers and locks the ones that match. Once all match, it marks
 * the object completed and fires onCompleted. Input listeners added in Start strip non-numeric
 * characters, and the interact prompt is replaced by a localized one when the lookup returns.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Homework : MonoBehaviour
{
    [SerializeField] private Question[] questions;

    [SerializeField] private string interactLocalizationText = "interact";
    /// <summary>
    /// Shown until the localization callback replaces it; on a failed lookup the callback receives
    /// an empty string, leaving only " [E]".
    /// </summary>
    private string interactText = "Interact [Left Mouse]";
    [Space(15)]
    [SerializeField] private string interactSound = "Paper";

    /// <summary>
    /// completed makes Update return at once, so onCompleted fires only once and the object stops
    /// responding afterwards; doingHomework decides whether the button opens or closes the canvas.
    /// </summary>
    [SerializeField] private bool completed, doingHomework;

    [Space(15)]
    [SerializeField] private Collider collider;
    [Space(15)]
    [SerializeField] private Canvas canvas;
    [SerializeField] private Sprite correctImage;

    [Space(15)]
    [SerializeField] private UnityEvent onCompleted;

    private void Start()
    {
        if (collider == null)
        {
            collider = GetComponent<Collider>();
        }

        canvas.enabled = false;

        foreach (Question question in questions)
        {
            // The lambda captures the loop variable, so each field's listener filters that field's
            // own text.
            question.inputField.onValueChanged.AddListener((text) => OnInputChanged(text, question.inputField));
        }

        LocalizationCustom.GetString("Extra", interactLocalizationText, localizedText =>
        {
            interactText = localizedText + " [E]";
        });
    }

    private void Update()
    {
        if (completed)
        {
            return;
        }

        // The prompt and the toggle only work while the player's raycast hits this collider, with
        // a range argument of 3.
        if (PlayerRaycast.Instance.DetectWithRaycast(collider, 3))
        {
            TextManager.Instance.ChangeText(interactText);

            if (Input.GetButtonDown("Special1"))
            {
                if (doingHomework)
                {
                    CloseHomework();
                }
                else
                {
                    OpenHomework();
                }
            }
        }

        // Answers are checked every frame, whether or not the canvas is open.
        ReviseQuestions();
    }

    private void OpenHomework()
    {
        AudioManager.Instance.PlaySound(interactSound);

        doingHomework = true;
        canvas.enabled = true;

        Player.UnlockCursor(true, this);
        Player.StopMovement(true, this);
    }
    public void CloseHomework()
    {
        doingHomework = false;
        canvas.enabled = false;

        Player.UnlockCursor(false, this);
        Player.StopMovement(false, this);
    }

    private void ReviseQuestions()
    {
        foreach (Question question in questions)
        {
            if (!question.correct)
            {
                foreach (string answer in question.answers)
                {
                    // Matching is exact string equality, so an entry of "07" does not match an
                    // answer of "7".
                    if (answer == question.inputField.text)
                    {
                        question.correct = true;

                        question.correctIndicator.enabled = true;
                        question.correctIndicator.sprite = correctImage;

                        // Locking the field keeps a solved answer from being edited back.
                        question.inputField.interactable = false;

                        break;
                    }
                }
            }
        }

        // With an empty questions array allCorrect stays true, and the homework completes on its
        // first Update.
        bool allCorrect = true;
        foreach (Question question in questions)
        {
            if (!question.correct)
            {
                allCorrect = false;
            }
        }

        if (allCorrect)
        {
            completed = true;

            onCompleted?.Invoke();
        }
    }

    private void OnInputChanged(string text, TMP_InputField inputField)
    {
        // Only the last character is removed, so typing "12a" gives "12"; empty text passes
        // through untouched.
        if (text.Length > 0 && !int.TryParse(text, out _))
        {
            inputField.text = text.Substring(0, text.Length - 1);
        }
    }

    [System.Serializable]
    public class Question
    {
        public bool correct;
        public string[] answers;

        [Space(15)]
        public Image correctIndicator;
        public TMP_InputField inputField;
    }
}
