/*
 * Plays background music from a named track list and changes tracks with a fade-out, clip swap and
 * fade-in on one AudioSource. PlayMusic checks the name, stores the matching Track in playingTrack
 * and starts HandleTrackChange. Update keeps currentVolume in step with playingTrack and the
 * master volume, and each fade back up reads it. Every public entry point first stops all running
 * coroutines, so only one fade drives musicSource.volume at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    [Header("Settings")]
    [Range(0f, 1f)]
    public float volume = .7f;
    [Range(0f, 1f)]
    [SerializeField] private float minVolumeChange = .3f;
    [SerializeField] private float trackChangeFadeDuration = 1f;
    [SerializeField] private float stopFadeDuration = 4f;
    [Space(20)]
    [SerializeField] private bool playOnAwake = true;

    [Header("Tracks")]
    [SerializeField] private AudioSource musicSource;
    public Track[] tracks;
    [Space(20)]
    [SerializeField] private Track playingTrack;

    private float currentVolume;

    private void Start()
    {
        if (playOnAwake)
        {
            // Needs at least one entry in tracks when playOnAwake is set, because the first entry
            // is always the one started.
            PlayMusic(tracks[0].track);
        }
    }

    private void Update()
    {
        if (playingTrack != null)
        {
            // Target level is the track's own volume scaled by the master volume, e.g. 0.5 × 0.7 =
            // 0.35; it is refreshed every frame, so changes to either apply on the next fade.
            currentVolume = playingTrack.volume * volume;
        }
    }

    public void PlayMusic(string trackName)
    {
        if (!CheckIfTrackExists(trackName))
        {
            Debug.LogError("There is no track with the name '" + trackName + "' in the Music Manager.");
            return;
        }

        // Cancels a fade that is still running from an earlier change or pause, so it cannot keep
        // moving the volume against the new one.
        StopAllCoroutines();

        Track nextTrack = GetTrackByName(trackName);
        playingTrack = nextTrack;
        StartCoroutine(HandleTrackChange());
    }

    private IEnumerator HandleTrackChange()
    {
        // Yielding on the nested coroutine makes this one wait until the fade to minVolumeChange
        // ends before the clip is swapped.
        yield return StartCoroutine(Audio.FadeAudio(
            musicSource, minVolumeChange, trackChangeFadeDuration));

        musicSource.clip = playingTrack.clip;
        musicSource.Play();

        // currentVolume is read only when the first fade ends, so it already reflects the new
        // playingTrack.
        yield return StartCoroutine(Audio.FadeAudio(
            musicSource, currentVolume, trackChangeFadeDuration));
    }

    private IEnumerator FadeMusic()
    {
        while (musicSource.volume != minVolumeChange)
        {
            yield return null;
        }

        musicSource.clip = playingTrack.clip;
        musicSource.Play();
        StartCoroutine(Audio.FadeAudio(
            musicSource, currentVolume, trackChangeFadeDuration));
    }

    public void PauseMusic()
    {
        StopAllCoroutines();
        // Fades to a near-silent level instead of stopping the source, so the clip keeps playing
        // and UnpauseMusic only has to fade back up.
        StartCoroutine(Audio.FadeAudio(musicSource, 0.001f, trackChangeFadeDuration));
    }

    public void UnpauseMusic()
    {
        StopAllCoroutines();
        StartCoroutine(Audio.FadeAudio(
            musicSource, currentVolume, trackChangeFadeDuration));
    }

    /// <summary>
    /// Linear search on the track name; with duplicate names the first match wins, and it returns
    /// null when none matches.
    /// </summary>
    private Track GetTrackByName(string trackName)
    {
        foreach (Track track in tracks)
        {
            if (track.track == trackName)
            {
                return track;
            }
        }

        Debug.LogError("No tracks with name name '" + trackName + "' were found.");
        return null;
    }

    private bool CheckIfTrackExists(string trackName)
    {
        foreach (Track track in tracks)
        {
            if (track.track == trackName)
            {
                return true;
            }
        }
        return false;
    }
}
