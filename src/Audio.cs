/*
 * Static helpers that skip null sources or clips, pick a random clip, and fade volume in a
 * coroutine the caller starts.
 */
using System.Collections;
using UnityEngine;

public static class Audio
{
    public static void PlaySource(AudioSource audioSource, bool repeat = false)
    {
        if (audioSource == null) return;

        // With repeat set, a source already playing is left alone instead of restarting.
        if (repeat && audioSource.isPlaying) return;

        audioSource.Play();
    }

    public static void PlayClip(AudioSource audioSource, AudioClip clip, bool repeat = false)
    {
        if (audioSource == null || clip == null) return;

        if (repeat && audioSource.isPlaying) return;

        audioSource.clip = clip;
        audioSource.Play();
    }

    public static void StopSource(AudioSource audioSource)
    {
        if (audioSource != null) audioSource.Stop();
    }

    public static AudioClip SelectRandomClip(AudioClip[] audioClips)
    {
        // The upper bound is excluded, so any index fits; the array needs at least one clip.
        int random = UnityEngine.Random.Range(0, audioClips.Length);
        return audioClips[random];
    }

    public static IEnumerator FadeAudio(AudioSource audioSource, float targetVolume, float duration = 2)
    {
        float currentTime = 0;
        float start = audioSource.volume;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // Fading 1 to 0 over 2 seconds gives 0.5 after 1 second; Lerp clamps its factor, so
            // the last step lands on the target.
            audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
            yield return null;
        }
        if (audioSource.volume == 0) audioSource.Pause();
        yield break;
    }
}
