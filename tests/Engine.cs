using System;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine and reads what the scripts log.</summary>
public abstract class EngineTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected EngineTest()
    {
        EngineLoop.Reset();
        Console.SetOut(log);
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>Builds an object the way a scene does: inactive, component added, fields set, then active.</summary>
    protected static T Spawn<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = Vector3.zero;
        go.SetActive(false);
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>Presses a control for one frame and releases it.</summary>
    protected static void Press(string path)
    {
        InputSystem.Set(path, 1f);
        EngineLoop.Frame(1f / 60f);
        InputSystem.Set(path, 0f);
        EngineLoop.Frame(1f / 60f);
    }
}
