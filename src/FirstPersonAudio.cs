/*
 * The player's own sounds: the audio sources field, or every AudioSource on this object when it
 * is left empty. Player's StopMovement silences them through StopAllAudio.
 */
using UnityEngine;

public class FirstPersonAudio : MonoBehaviour
{
    [SerializeField] private AudioSource[] audioSources;

    private void Awake()
    {
        if (audioSources == null || audioSources.Length == 0)
        {
            audioSources = GetComponents<AudioSource>();
        }
    }

    public void StopAllAudio()
    {
        foreach (AudioSource source in audioSources)
        {
            source.Stop();
        }
    }
}
