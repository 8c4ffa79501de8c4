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
        Player.Start(DataFolder);
    }

    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    protected static GameManager Game { get { return GameManager.Instance; } }

    protected static GameDataModel Saved { get { return GameManager.Instance.SavedData; } }

    protected static BuildingHandler Handler { get { return Find<BuildingHandler>(); } }

    protected static T Find<T>() { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Single(); }

    protected static string Shown { get { return Player.Show(); } }

    /// <summary>Main menu, the Moon, stage 1 and the help screen of a first start.</summary>
    protected static void EnterMoon1()
    {
        Run("click 640 360", "click 200 240", "click 440 260", "click 640 360");
    }

    /// <summary>Plays an open stage of a planet from the stage menu (the help screen is passed when it shows).</summary>
    protected static void EnterStage(GameManager.PLanetType planet, int stage)
    {
        Run("click 640 360", "click 200 240");
        Game.Planet = planet;
        Run(StageButton(stage));
        if (Scene == "HelpScene") { Run("click 640 360"); }
    }

    protected static string StageButton(int stage)
    {
        int x = (stage - 1) % 4, y = (stage - 1) / 4;
        return "click " + (int)(448 + x * 115.2f) + " " + (int)(260.8f + y * 134.4f + x % 2 * 70.4f);
    }

    /// <summary>Presses at a screen point (y down) for some frames without releasing.</summary>
    protected static void Press(float x, float y, int frames)
    {
        for (int i = 0; i < frames; i++) { EngineLoop.SetPointer(true, x, Screen.height - y); EngineLoop.Frame(); }
    }

    protected static void Release()
    {
        EngineLoop.SetPointer(false, Input.mousePosition.x, Input.mousePosition.y);
        EngineLoop.Frame();
        Player.Settle();
    }

    protected static string ConsoleOf(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter text = new StringWriter();
        Console.SetOut(text);
        try { action(); } finally { Console.SetOut(old); }
        return text.ToString();
    }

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
