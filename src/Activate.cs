/*
 * Serializable settings bundle of an event, a timer and an ObjectType, plus three runtime flags
 * hidden from the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Activate
{
    [Header("Events")]
    public UnityEvent obj;
    [Header("Timer")]
    public float timer;
    [Header("Event Type")]
    public ObjectType objectType;
    [HideInInspector] public bool stopUpdate;
    [HideInInspector] public bool inReach;
    [HideInInspector] public bool activated;
}
