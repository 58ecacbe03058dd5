// Drives the game as the host does: Main on a tagged camera, frames run by the engine stand-in,
// input given through it. Each test starts a fresh game: the scene is cleared and the static
// initialisers of the game's classes run again.
using System;
using System.IO;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        string d = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "Games.slnx"))) d = Path.GetDirectoryName(d);
        return d;
    }

    // A fresh engine and game state, working in folder (the project folder unless given) and
    // keeping preferences in prefs (a new file of its own unless given).
    public static void Fresh(string folder = null, string prefs = null)
    {
        Directory.SetCurrentDirectory(folder ?? Root);
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"));
        Engine.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Reinitialise(typeof(Main));
        Reinitialise(typeof(TouchControl));
    }

    // Runs a class's static initialisers again (a reflection call to them would not).
    static void Reinitialise(Type t)
    {
        DynamicMethod m = new DynamicMethod("Reinitialise" + t.Name, null, Type.EmptyTypes, t.Module, true);
        ILGenerator il = m.GetILGenerator();
        il.Emit(OpCodes.Call, t.TypeInitializer);
        il.Emit(OpCodes.Ret);
        m.Invoke(null, null);
    }

    public static Main Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string prefs = null)
    {
        Fresh(null, prefs);
        Application.platform = platform;
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Main main = camera.AddComponent<Main>();
        Frames(1);
        return main;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    public static void Touches(TouchPhase phase, params Vector2[] at)
    {
        Touch[] t = new Touch[at.Length];
        for (int i = 0; i < at.Length; i++) t[i] = new Touch { phase = phase, position = new Vector2(at[i].x * Screen.width, at[i].y * Screen.height) };
        Input.SetTouches(t);
    }

    // A touch at screen fractions: began one frame, ended the next.
    public static void Tap(Vector2 at)
    {
        Touches(TouchPhase.Began, at);
        Frames(1);
        Touches(TouchPhase.Ended, at);
        Frames(1);
        Input.SetTouches();
    }

    public static void Hold(int frames, params Vector2[] at)
    {
        Touches(TouchPhase.Stationary, at);
        Frames(frames);
        Touches(TouchPhase.Ended, at);
        Frames(1);
        Input.SetTouches();
    }

    // Where a placed interface plane stands on the screen, in fractions, and its size.
    public static Rect Place(Transform plane)
    {
        Camera c = Main.InterfaceCamera;
        Vector3 p = c.transform.InverseTransformPoint(plane.position);
        float h = c.orthographicSize * 2f, w = h * Main.ResolutionAspect;
        Vector3 s = plane.lossyScale;
        return new Rect(p.x / w + 0.5f, p.y / h + 0.5f, s.x / w, s.y / h);
    }

    public static void TapOn(Transform plane)
    {
        Assert.True(plane.gameObject.activeInHierarchy, plane.name + " is not shown");
        Rect r = Place(plane);
        Tap(new Vector2(r.x, r.y));
    }

    // From the main menu to a started race (after Go, with its screen shown) on the given track.
    public static void ToRace(int track = 1)
    {
        TapOn(Main.RacePlayButtonTransform);
        TapOn(Main.RacePlayButtonTransform);
        while (Main.Seed + 1 != track) TapOn(Main.RightButtonTransform);
        TapOn(Main.RacePlayButtonTransform);
        TapOn(Main.RacePlayButtonTransform);
        TapOn(Main.GoButtonTransform);
        Assert.Equal(Main.MenuScreens.Race, Main.CurrentScreen);
        Frames(1);
    }

    // Sets the player's car at its next checkpoint, as if it had been driven there.
    public static void ReachNextCheckPoint()
    {
        Main.CarClass car = Main.Car[0];
        car.cTransform.position = Main.RaceSplineMiddlePoints[car.CarNextCheckPoint];
        Frames(1);
    }

    public static bool Shown(Transform t)
    {
        return t.gameObject.activeInHierarchy;
    }
}
