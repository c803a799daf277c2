/*
 * Persistent singleton that plays named Sounds by creating child AudioSource objects routed to
 * mixerGroup. One-shot sounds are destroyed by a coroutine once they stop playing. Looped sounds
 * are recorded in savedSources under their name and owning component, so a second request from the
 * same owner is ignored and StopSound can find and destroy them. Grouped sounds share one source
 * per group name, so a new sound in a group cuts off the last. The fade helpers step a source's
 * volume by fadeMultiplier per second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }
    /// <summary>
    /// Falls back to a scene search when Instance is not yet set, such as before Awake has run, and
    /// yields null when no manager exists; the fade helpers' null-conditional calls then do
    /// nothing.
    /// </summary>
    public static AudioManager Singleton
    {
        get
        {
            if (Instance != null) return Instance;
            return FindObjectOfType<AudioManager>();
        }
    }

    public AudioMixerGroup mixerGroup;
    public Sound[] sounds;

    /// <summary>
    /// Volume change per second in the fade routines: at 1 a full fade takes about a second, at 2
    /// about half that.
    /// </summary>
    [HideInInspector] public float fadeMultiplier = 1;
    private List<Group> groups = new List<Group>();
    private List<SavedSource> savedSources = new List<SavedSource>();

    private void Awake()
    {
        // The first manager survives scene loads; any later copy, such as one placed in the next
        // scene, destroys its own object.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }


    public void PlaySound(string soundName, float delay = 0)
    {
        // Every entry whose name matches plays, so duplicate names play together, and an unknown
        // name plays nothing.
        foreach (var sound in sounds)
        {
            if (sound.soundName == soundName)
            {
                var source = CreateSource();
                source.clip = GetRandomClip(sound);
                source.volume = sound.volume;
                source.PlayDelayed(delay);

                StartCoroutine(DestroySoundIfStoppedPlaying(source));
            }
        }
    }

    public void PlaySoundLooped(string soundName, Component component, float delay = 0)
    {
        // One looped source per name and owner: a repeat request while one is saved is ignored.
        if (IsSavedSource(soundName, component)) return;


        foreach (var sound in sounds)
        {
            if (sound.soundName == soundName)
            {
                var source = CreateSource();
                source.clip = GetRandomClip(sound);
                source.volume = sound.volume;
                source.loop = true;

                // Looped sources are never destroyed automatically; this record is how StopSound
                // later finds the source.
                var savedSource = new SavedSource(soundName, component, source);
                savedSources.Add(savedSource);

                source.PlayDelayed(delay);
            }
        }
    }

    /// <summary>
    /// Matches on name and owning component, so just the first looped sound of that name and
    /// owner is stopped.
    /// </summary>
    public void StopSound(string soundName, Component component)
    {
        for (int i = 0; i < savedSources.Count; i++)
        {
            var savedSource = savedSources[i];
            if (component == savedSource.component && savedSource.name == soundName)
            {
                savedSource.source.Stop();
                // The loop returns right after removing, so the shifted indexes are never read.
                savedSources.Remove(savedSource);
                Destroy(savedSource.source.gameObject);
                return;
            }
        }
    }

    public void PlaySound(string soundName, Vector3 position, float area = 5, float delay = 0)
    {
        foreach (var sound in sounds)
        {
            if (sound.soundName == soundName)
            {
                var source = CreateSource();
                source.transform.position = position;
                source.clip = GetRandomClip(sound);
                source.volume = sound.volume;

                // Fully 3D with linear rolloff from 1 to area: with area 5, a listener 3 units
                // away hears half volume and one 5 or more away hears nothing.
                source.spatialBlend = 1;
                source.dopplerLevel = 1;

                source.rolloffMode = AudioRolloffMode.Linear;
                source.minDistance = 1;
                source.maxDistance = area;

                source.PlayDelayed(delay);

                StartCoroutine(DestroySoundIfStoppedPlaying(source));
            }
        }
    }

    public void PlaySoundLooped(string soundName, Component component, Vector3 position, float area = 5, float delay = 0)
    {
        if (IsSavedSource(soundName, component)) return;


        foreach (var sound in sounds)
        {
            if (sound.soundName == soundName)
            {
                var source = CreateSource();
                source.transform.position = position;
                source.clip = GetRandomClip(sound);
                source.volume = sound.volume;

                source.spatialBlend = 1;
                source.dopplerLevel = 1;

                source.rolloffMode = AudioRolloffMode.Linear;
                source.minDistance = 1;
                source.maxDistance = area;

                source.loop = true;

                var savedSource = new SavedSource(soundName, component, source);
                savedSources.Add(savedSource);

                source.PlayDelayed(delay);
            }
        }
    }

    public void PlaySound(string soundName, string newGroupName)
    {
        foreach (var sound in sounds)
        {
            if (sound.soundName == soundName)
            {
                // An existing group's source is reused and Play restarts it with the new clip,
                // cutting off whatever it was playing; group sources are kept, not destroyed.
                var group = GetGroupByName(newGroupName);

                if (group != null)
                {
                    group.source.clip = GetRandomClip(sound);
                    group.source.volume = sound.volume;
                    group.source.Play();
                }
                else
                {
                    var source = CreateSource();
                    var newGroup = new Group(newGroupName, source);
                    groups.Add(newGroup);

                    source.clip = GetRandomClip(sound);
                    source.volume = sound.volume;
                    source.Play();
                }
            }
        }
    }

    public static void ChangeFadeMultiplier(float newMultiplier)
    {
        Singleton.fadeMultiplier = newMultiplier;
    }

    public static void FadeToMaxVolume(AudioSource source) => Singleton?.FadeToMaxVolume_(source);
    private void FadeToMaxVolume_(AudioSource source)
    {
        StartCoroutine(FadeToMaxVolumeRoutine(source));
    }
    private IEnumerator FadeToMaxVolumeRoutine(AudioSource source)
    {
        // Rises in steps of deltaTime times fadeMultiplier, about 0.017 a frame at 60 fps with
        // multiplier 1; the final assignment trims any overshoot past 1.
        while (source.volume < 1)
        {
            source.volume += Time.deltaTime * fadeMultiplier;
            yield return null;
        }
        source.volume = 1;
    }

    public static void FadeToMinVolume(AudioSource source) => Singleton?.FadeToMinVolume_(source);
    private void FadeToMinVolume_(AudioSource source)
    {
        StartCoroutine(FadeToMinVolumeRoutine(source));
    }
    private IEnumerator FadeToMinVolumeRoutine(AudioSource source)
    {
        while (source.volume > 0)
        {
            source.volume -= Time.deltaTime * fadeMultiplier;
            yield return null;
        }
        source.volume = 0;
    }


    private AudioClip GetRandomClip(Sound sound)
    {
        // Count comes from Linq over the clip collection; a sound needs at least one clip, and
        // with exactly one it is returned without a random draw.
        if (sound.clip.Count() > 1)
        {
            int random = UnityEngine.Random.Range(0, sound.clip.Count());

            return sound.clip[random];
        }
        return sound.clip[0];
    }

    private Group GetGroupByName(string groupName)
    {
        foreach (var group in groups)
        {
            if (group.name == groupName) return group;
        }
        return null;
    }

    void PlayTemporarily(AudioSource source)
    {
        source.Play();
        StartCoroutine(DestroySoundIfStoppedPlaying(source));
    }

    private IEnumerator DestroySoundIfStoppedPlaying(AudioSource source)
    {
        // Destroyed Unity objects compare equal to null, so the wait also ends when the source is
        // destroyed elsewhere, and nothing is destroyed twice.
        while (source != null && source.isPlaying)
        {
            yield return null;
        }
        if (source != null) Destroy(source.gameObject);
    }

    private AudioSource CreateSource()
    {
        GameObject sourceObject = new GameObject("NewAudioSource");
        AudioSource source = sourceObject.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = mixerGroup;
        // Parenting under the manager keeps created sources alive across scene loads along with
        // it.
        source.transform.SetParent(transform);
        return source;
    }

    public bool IsSavedSource(string name, Component component)
    {
        foreach (var savedSource in savedSources)
        {
            if (savedSource.component == component && savedSource.name == name)
            {
                return true;
            }
        }
        return false;
    }

    private class Group
    {
        public string name;
        public AudioSource source;

        public Group(string name, AudioSource source)
        {
            this.name = name;
            this.source = source;
        }
    }
    private class SavedSource
    {
        public string name;
        public AudioSource source;

        public Component component;
        public SavedSource(string name, Component component, AudioSource source)
        {
            this.name = name;
            this.component = component;
            this.source = source;
        }
    }
}
