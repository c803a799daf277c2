/*
 * Drives AudioManager and MusicManager in the Engine host and checks the AudioSource components
 * they create, fade and remove. Sounds are Sound assets with a generated 0.1 s clip. Music tracks
 * get one-minute clips, so they keep playing for the whole test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Sounds and music.
public class AudioTests : GameTest
{
    /// <summary>
    /// At 1000 samples per second on one channel, 1000 * seconds samples give a clip of the asked
    /// length, for example 100 samples for 0.1 s.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(1000 * seconds), 1, 1000, false);

    static Sound MakeSound(string name)
    {
        var sound = ScriptableObject.CreateInstance<Sound>();
        sound.soundName = name;
        sound.volume = 0.5f;
        sound.clip = new[] { Clip(name, 0.1f) };
        return sound;
    }

    [Fact]
    public void SoundsPlayOnChildSourcesAndFade()
    {
        AudioManager manager = null;
        // Two sounds share the name Hit, and the check below expects PlaySound to start a child
        // source for each of them.
        Engine.Build(() => (manager = Make<AudioManager>()).sounds = new[] { MakeSound("Hit"), MakeSound("Hit"), MakeSound("Hum"), MakeSound("Buzz") });
        Engine.Step();
        manager.PlaySound("Hit");
        var sources = Object.FindObjectsOfType<AudioSource>();
        Assert.Equal(2, sources.Length);
        Assert.All(sources, s => Assert.True(s.transform.parent == manager.transform && s.isPlaying && s.volume == 0.5f && s.clip.name == "Hit"));
        // Eight steps later both one-shot sources have been removed from the manager.
        Engine.Run(8);
        Assert.Equal(0, manager.transform.childCount);

        // Looped sounds are stopped by name and owner. Stopping Buzz leaves Hum playing, and
        // stopping Hum leaves no child after one step.
        manager.PlaySoundLooped("Hum", manager);
        manager.PlaySoundLooped("Buzz", manager);
        Engine.Run(20);
        var looped = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "Hum");
        Assert.True(looped.isPlaying);
        manager.StopSound("Buzz", manager);
        Engine.Step();
        Assert.True(looped.isPlaying && manager.transform.childCount == 1);
        manager.StopSound("Hum", manager);
        Engine.Step();
        Assert.Equal(0, manager.transform.childCount);

        // In the ui group the second sound replaces the first, which leaves a single source
        // playing Hit.
        manager.PlaySound("Hum", "ui");
        manager.PlaySound("Hit", "ui");
        var grouped = Object.FindObjectsOfType<AudioSource>().Single();
        Assert.Equal("Hit", grouped.clip.name);

        grouped.volume = 0;
        AudioManager.FadeToMaxVolume(grouped);
        Engine.Run(55);
        Assert.Equal(1, grouped.volume);
        AudioManager.FadeToMinVolume(grouped);
        Engine.Run(55);
        Assert.Equal(0, grouped.volume);
        // FadeAudio runs as a coroutine on the manager, and within 30 steps the volume settles at
        // the 0.25 it is given.
        manager.StartCoroutine(Audio.FadeAudio(grouped, 0.25f, 0.5f));
        Engine.Run(30);
        Assert.Equal(0.25f, grouped.volume);
    }

    [Fact]
    public void MusicFadesBetweenTracks()
    {
        MusicManager music = null;
        AudioSource source = null;
        Engine.Build(() =>
        {
            music = Make<MusicManager>();
            music.volume = 0.8f;
            // Track A's 0.5 scales the manager's 0.8 down to 0.4. Track B sets no volume of its
            // own and plays at the manager's 0.8.
            music.tracks = new[] { new Track { track = "A", clip = Clip("A", 60), volume = 0.5f }, new Track { track = "B", clip = Clip("B", 60) } };
            Engine.Set(music, "musicSource", source = music.gameObject.AddComponent<AudioSource>());
        });
        Engine.Run(110);
        Assert.Equal("A", source.clip.name);
        Assert.Equal(0.4f, source.volume, 3);

        music.PlayMusic("B");
        // Switching fades A down before B starts: 25 steps in, A is still playing but quieter.
        Engine.Run(25);
        Assert.True(source.clip.name == "A" && source.volume < 0.4f);
        Engine.Run(85);
        Assert.True(source.clip.name == "B" && source.isPlaying);
        Assert.Equal(0.8f, source.volume, 3);

        // An unknown track name is logged in quotes and leaves B playing at full volume.
        music.PlayMusic("Nope");
        Engine.Run(10);
        Assert.Contains(Engine.Log, l => l.Contains("'Nope'"));
        Assert.True(source.clip.name == "B" && source.volume == 0.8f);

        music.PauseMusic();
        Engine.Run(55);
        // Pausing fades the volume down to 0.001 rather than 0, and unpausing brings it back to
        // 0.8.
        Assert.Equal(0.001f, source.volume, 4);
        music.UnpauseMusic();
        Engine.Run(55);
        Assert.Equal(0.8f, source.volume, 3);
    }
}
