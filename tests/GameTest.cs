using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, from nothing and with a PlayerPrefs folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "rover-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineLoop.Reset();
        Forget(typeof(GameManager), "_instance");
        Forget(typeof(InputManager), "_instance");
        Forget(typeof(Purchaser), "m_StoreController");
        Forget(typeof(Purchaser), "m_StoreExtensionProvider");
        Player.Start(DataFolder);
    }

    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) { Player.Execute(command); }
    }

    private static void Forget(Type type, string field)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        Assert.Empty(EngineLoop.Errors);
        if (Directory.Exists(DataFolder)) { Directory.Delete(DataFolder, true); }
    }
}
