/*
 * Starts a dialogue on the scene's StoryManager, either through ActivateText or when activate is
 * set, which Update polls every frame. stopUpdate makes this happen only once per component.
 */
using UnityEngine;
using UnityEngine.Playables;

public class StoryText : MonoBehaviour
{
    public bool activate;

    [SerializeField] private bool fade;

    [Header("Text")]
    [SerializeField] private Story[] description;

    private bool stopUpdate;

    private StoryManager storyManager;

    void Start()
    {
        storyManager = FindObjectOfType<StoryManager>();
    }
    void Update()
    {
        if (stopUpdate || !storyManager)
            return;

        if (activate)
            ActivateText();
    }

    public void ActivateText()
    {
        // ChooseText reads fade, so it must be set before that call.
        if (fade)
        {
            storyManager.fade = true;
        }

        storyManager.ChooseText(description);
        activate = true;

        stopUpdate = true;
    }

    public void EndText()
    {
        storyManager.EndText();
    }
}
