/*
 * Hold-to-consume interaction: while the player ray hits the collider within 3 units and Fire1 is
 * held, time grows, a child slider shows progress and the sound plays. Releasing or looking away
 * hides the canvas and pauses the sound but keeps progress. Once time reaches consumeTimer,
 * consumed is set and onConsumed fires; after that Update only hides the canvas and stops the
 * sound.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Consume : MonoBehaviour
{
    public bool consumed;

    [SerializeField] private float consumeTimer = 10;
    /// <summary>
    /// Progress already made, in seconds; the slider starts here.
    /// </summary>
    [SerializeField] private float time;

    [Space (15)]
    [SerializeField] private string consumeLocalizationKey = "consume";
    private string consumeText = "Consume [Left Mouse]";
    [SerializeField] private UnityEvent onConsumed;

    [Space(15)]
    [SerializeField] private new Collider collider;

    [Space(15)]
    [SerializeField] private Canvas canvas;
    [SerializeField] private Slider slider;

    [Space(15)]
    [SerializeField] private AudioSource consumeSound;

    void Start()
    {
        if (collider == null) collider = GetComponent<Collider>();

        // Canvas and slider are each searched for when unassigned.
        if (canvas == null)
        {
            canvas = GetComponentInChildren<Canvas>();
        }
        if (slider == null)
        {
            slider = GetComponentInChildren<Slider>();
        }
        
        // The default prompt is replaced by the two localized parts: the action word and a space,
        // then the mouse button name in brackets.
        consumeText = string.Empty;
        LocalizationCustom.GetString("Extra", consumeLocalizationKey, (string localizedText) => { consumeText += localizedText + " "; });
        LocalizationCustom.GetString("Extra", "mouse0", (string localizedText) => { consumeText += "[" + localizedText + "]"; });

        slider.maxValue = consumeTimer;
        slider.value = time;
    }

    void Update()
    {
        if (consumed)
        {
            Audio.StopSource(consumeSound);
            canvas.enabled = false;
            return;
        }

        var detected = PlayerRaycast.Instance.DetectWithRaycast(collider, 3f);

        if (detected) TextManager.Instance.ChangeText(consumeText);

        if (detected && Input.GetButton("Fire1"))
        {
            if (time < consumeTimer)
            {
                // Resuming a paused sound keeps its place across interrupted holds; one never
                // started, or played to its end, is started.
                consumeSound.UnPause();
                if (!consumeSound.isPlaying) Audio.PlaySource(consumeSound);

                time += Time.deltaTime;
                canvas.enabled = true;

                slider.value = time;
            }
            else
            {
                // Reached on the first held frame after time passes consumeTimer, so with 10 the
                // event fires just after 10 seconds of holding.
                consumed = true;
                onConsumed?.Invoke();
            }
        }
        else
        {
            canvas.enabled = false;
            consumeSound.Pause();
        }
    }
}
