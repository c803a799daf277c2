/*
 * Data for one dialogue line: speaker and text keys, an event fired on leaving it, and optional
 * turn targets.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Story 
{
    [Header("Text")]
    public string nameLocalizationKey;
    public string localizationKey;
    public UnityEvent unityEvent;
    public Transform lookAt;
    public Transform lookAtPlayer;
}
