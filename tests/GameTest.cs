using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine with the example's scenes and prefabs, a new PlayerPrefs
/// file, and the game's own static state as a new run of the program has it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Host.Reset();
        Host.PlayerPrefsPath = Path.GetTempFileName();
        Host.Log = Log.Add;
        Score.Current = new Score { Level = 1, Money = 0 };
        typeof(LevelData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((IDictionary)typeof(OneShotAudio).GetField("Contexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Scenes.Register();
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(Host.PlayerPrefsPath);
    }

    protected static Game Game { get { return Game.Instance; } }
    protected static Player Swimmer { get { return Player.Instance; } }
    protected static List<string> ScreenLines { get { return ScreenText.Read(); } }

    protected static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++) Host.Frame();
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
    protected static void RunUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Host.Frame();
        Assert.True(condition(), "condition not reached in " + seconds + " s");
    }

    protected static void Tap()
    {
        Host.Press();
        Host.Frame();
        Host.Release();
        Host.Frame();
    }

    /// <summary>The Main scene, then BeginRun.</summary>
    protected static void StartRun()
    {
        Host.LoadScene("Main");
        Host.Frame();
        BeginRun();
    }

    /// <summary>From the menu, two taps and the intro until the state is Playing.</summary>
    protected static void BeginRun()
    {
        Tap();
        Tap();
        RunUntil(() => Game.CurrentState == Game.State.Playing, 3);
    }

    protected static GameObject Spawn(string prefab, Vector3 position)
    {
        var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
        go.transform.position = position;
        return go;
    }

    protected static IEnumerable<GameObject> Named(string name)
    {
        return Host.Objects.Where(o => o.name == name);
    }
}
