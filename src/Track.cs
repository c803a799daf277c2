/*
 * Serializable music entry that pairs a name with a clip and a volume from 0 to 1.
 */
using UnityEngine;

[System.Serializable]
public class Track
{
    [Header("Music Track")]
    public string track = "Song 1";
    [Space(10)]
    public AudioClip clip;
    [Space(10)]
    [Range(0, 1)] public float volume = 1f;
}
