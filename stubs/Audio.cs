// Stand-in for Unity's audio: silent clips, sources that "play" for their clip's length in unscaled
// time, and a mixer that keeps its parameters.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private float level = 1, start, position;
        private bool playing, paused;
        public AudioClip clip;
        public bool loop;
        public float spatialBlend, dopplerLevel = 1, minDistance = 1, maxDistance = 500;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public float volume { get => level; set => level = Mathf.Clamp01(value); }
        public bool isPlaying => playing && !paused && clip != null && (loop || Time.unscaledTime - start < clip.length);
        public float time => isPlaying ? Time.unscaledTime - start : 0;

        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay)
        {
            playing = clip != null;
            paused = false;
            start = Time.unscaledTime + delay;
        }
        public void Stop() => playing = paused = false;
        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            position = Time.unscaledTime - start;
        }
        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            start = Time.unscaledTime - position;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        private Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
