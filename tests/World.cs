/*
 * Base for every test. Each instance gets a fresh temporary home, points HOME and the console
 * streams at it, then resets the engine, registers scenes and loads Boot. Dispose undoes those
 * steps and fails the test if anything reached the error stream. The helpers send typed commands,
 * advance frames until a condition holds, and find components, props and playing sounds. Parallel
 * runs are disabled because HOME, Console and Engine are shared by the whole process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as the README does, in a home of its own (saves, prefs and the
/// localisation file land there), and drives it with the same typed commands.
/// </summary>
public abstract class World : IDisposable
{
    /// <summary>
    /// A GUID gives each test instance its own folder, so saves, prefs and localisation never leak
    /// between tests.
    /// </summary>
    readonly string home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly string realHome = Environment.GetEnvironmentVariable("HOME");
    readonly TextWriter realOut = Console.Out, realError = Console.Error;
    protected readonly StringWriter output = new StringWriter(), errors = new StringWriter();

    protected World()
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        // HOME must be redirected before Boot loads so the program's files land in the temporary
        // home.
        Environment.SetEnvironmentVariable("HOME", home);
        Console.SetOut(output);
        Console.SetError(errors);
        Engine.Reset();
        Scenes.Register();
        Engine.Load("Boot");
    }

    // No job may leave an error or exception in the output.
    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(realOut);
        Console.SetError(realError);
        Environment.SetEnvironmentVariable("HOME", realHome);
        Directory.Delete(home, true);
        // The assertion runs after cleanup, so the environment is restored even when errors were
        // written.
        Assert.Equal("", errors.ToString());
    }

    protected static GameManager Game => GameManager.Instance;
    protected static GameManager.GameStates State => Game.GetCurrentState();
    protected static ScenesManager Rooms => Game.currentScenesManager;
    protected static PointClicker Player => UnityEngine.Object.FindObjectOfType<PointClicker>();
    protected static string SaveFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Saved Games", Application.productName);

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Commands.Run(command);
    }

    /// <summary>
    /// InvariantCulture keeps decimal points as dots whatever the machine's locale, e.g. "tap 1.5
    /// -2".
    /// </summary>
    protected static void Tap(Vector2 point) => Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", point.x, point.y));

    protected static bool Until(Func<bool> condition, float seconds = 30)
    {
        // The frame budget is seconds / Engine.Step, truncated; the loop stops early once the
        // condition holds and checks one last time, so a budget under one step checks without
        // advancing.
        for (int frames = (int)(seconds / Engine.Step); !condition() && frames > 0; frames--) Engine.Frame();
        return condition();
    }

    /// <summary>
    /// Passing true includes inactive objects; First throws if no component has that name.
    /// </summary>
    protected static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.name == name);

    /// <summary>
    /// Matches either the instantiated "(Clone)" name or the plain name and returns the prop's
    /// world position for tapping.
    /// </summary>
    protected static Vector2 Prop(string name) =>
        UnityEngine.Object.FindObjectsOfType<Interaction>().First(c => c.name == name + "(Clone)" || c.name == name).transform.position;

    protected static bool Playing(string room) =>
        State == GameManager.GameStates.PLAYING && !Game.raycastBlocker.enabled && Game.currentScene.Name == room;

    protected static void NewGame()
    {
        Run("wait 2", "click NewGame");
        // Rooms is tested first because a missing scenes manager would make introPlayed
        // unreachable.
        Assert.True(Until(() => Rooms && Rooms.introPlayed && Playing("DerpyHallway")));
        Run("wait 1");
    }

    // Taps a door and waits until the room it leads to is playing.
    protected static void Walk(string door, string room)
    {
        Tap(Prop(door));
        Assert.True(Until(() => Playing(room)));
    }

    protected static void Talk(string anon)
    {
        Tap(Prop(anon));
        Assert.True(Until(() => State == GameManager.GameStates.DIALOGUE));
        // Two taps at (0, -2), with short waits, advance the dialogue until the state leaves
        // DIALOGUE.
        Run("wait 1", "tap 0 -2", "wait 0.5", "tap 0 -2");
        Assert.True(Until(() => State != GameManager.GameStates.DIALOGUE));
    }

    protected static string[] Sounds => Engine.Sounds().Select(c => c.name).ToArray();

    protected string Look()
    {
        // Clearing the captured output first makes Look return only this dump, not earlier console
        // text.
        output.GetStringBuilder().Clear();
        Commands.Look();
        return output.ToString();
    }
}
