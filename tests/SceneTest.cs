using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh scene, and reads what the scripts logged.
public abstract class SceneTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    protected SceneTest()
    {
        Engine.Clear();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected string Log
    {
        get { return log.ToString(); }
    }

    // A scene's root, kept inactive until the test has set it up, as a scene load does.
    protected static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    protected static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    protected static void Step(int frames, float deltaTime = 0.1f)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step(deltaTime);
    }
}
