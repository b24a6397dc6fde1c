using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine with the program's scenes registered.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.Reset();
        SceneBuilder.RegisterAll();
    }

    public void Dispose() { Host.Reset(); }

    /// <summary>Builds an ad-hoc scene and loads it, as a scene file would be loaded.</summary>
    protected static void Scene(Action build)
    {
        Host.RegisterScene("Test", build);
        Host.LoadScene("Test");
    }

    /// <summary>Keeps an AI side's units where the test puts them: its brain defends for good.</summary>
    protected static void Hold(StratPlayer ai)
    {
        ai.aiBrain.CancelInvoke();
        ai.aiBrain.aiState = AIBrain.AIState.Defending;
    }

    protected static bool Logged(string text)
    {
        lock (Debug.history) return Debug.history.Exists(e => e.Value.Contains(text));
    }
}
