using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep their state in statics, as the engine does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test where a player starts: the example's scenes, loaded by the engine,
/// driven by the host's commands; the log is what the game printed.</summary>
public abstract class Play : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Engine.Reset();
        GameInfo.unlockedLevelCount = 1;
        UnityEngine.Random.InitState(7);
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    protected string Log => log.ToString();

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Assert.Null(Host.Execute(command));
    }

    protected static void Menu(int unlocked = 1)
    {
        if (unlocked > 1) PlayerPrefs.SetInt(GameInfo.unlockedLevelCountKey, unlocked);
        Host.Start();
    }

    protected static void Level(int level)
    {
        Menu(level);
        Do("click Badge" + level + "Button");
        Assert.Equal(level, Application.loadedLevel);
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static LandObject Land(string name) => Find(name).GetComponent<LandObject>();
    protected static GameLogic Logic => Camera.main.GetComponent<GameLogic>();
    protected static string TextOf(string name) => Find(name).GetComponent<UnityEngine.UI.Text>().text;

    protected static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    protected static void Own(string land, LandState owner)
    {
        LandObject o = Land(land);
        o.landState = owner;
        o.UpdateProperties();
    }

    protected static void Pointer(string name, bool held, Vector3 offset = default)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(Find(name).transform.position + offset);
        Input.SetPointer(new Vector3(point.x, point.y, 0), held);
        Engine.Step();
    }
}
