using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh stand-in engine, and a way to make objects as a scene would.
public abstract class GameTest
{
    protected GameTest() => Engine.Reset();

    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
