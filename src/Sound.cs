/*
 * Asset holding a named sound's clip variants and its volume between 0 and 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Sound", menuName = "Audio Management/Sound", order = 1)]
public class Sound : ScriptableObject
{
    public AudioClip[] clip;

    [Space(10)]
    public string soundName;

    [Range(0f, 1f)]
    public float volume = 1f;
}
