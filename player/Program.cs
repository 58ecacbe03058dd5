// The host: does the engine's part of loading the scene and running frames. It makes the main
// camera with the Main script, reads commands from standard input, one a line, and after each
// prints what the game shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--platform") Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
        }
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<global::Main>();

        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] p = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) continue;
            switch (p[0])
            {
                case "frames":
                    Frames(int.Parse(p[1]));
                    break;
                case "tap":
                    Touches(p, 1, TouchPhase.Began);
                    Frames(1);
                    Touches(p, 1, TouchPhase.Ended);
                    Frames(1);
                    break;
                case "hold":
                    // hold X Y N [X2 Y2]: a touch (and a second finger) held still for N frames.
                    Touches(p, 1, TouchPhase.Stationary);
                    Frames(int.Parse(p[3]));
                    Touches(p, 1, TouchPhase.Ended);
                    Frames(1);
                    break;
                case "axis":
                    Input.SetAxis(p[1], F(p[2]));
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1]));
                    Frames(1);
                    break;
                default:
                    Console.WriteLine("unknown command: " + p[0]);
                    continue;
            }
            Console.WriteLine(ScreenLine());
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Touches(string[] p, int at, TouchPhase phase)
    {
        List<Touch> t = new List<Touch>();
        t.Add(new Touch { phase = phase, position = new Vector2(F(p[at]) * Screen.width, F(p[at + 1]) * Screen.height) });
        if (p.Length >= 6) t.Add(new Touch { phase = phase, position = new Vector2(F(p[4]) * Screen.width, F(p[5]) * Screen.height) });
        Input.SetTouches(t.ToArray());
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n && !Application.QuitRequested; i++) Engine.Frame();
        Input.SetTouches();
    }

    static string ScreenLine()
    {
        // Active interface objects within the interface camera's clip range: a plane never placed
        // stays at the camera itself and is not seen.
        List<string> shown = new List<string>();
        int layer = LayerMask.NameToLayer("Interface");
        Camera c = global::Main.InterfaceCamera;
        foreach (GameObject go in Engine.SceneObjects())
        {
            if (go.layer != layer || !go.activeInHierarchy || c == null) continue;
            float z = c.transform.InverseTransformPoint(go.transform.position).z;
            if (z >= c.nearClipPlane && z <= c.farClipPlane) shown.Add(go.name);
        }
        string s = "frame " + Engine.FrameCount + " | " + global::Main.CurrentScreen + " | " + string.Join(", ", shown);
        if (global::Main.Car.Count > 0)
        {
            global::Main.CarClass car = global::Main.Car[0];
            s += " | track " + (global::Main.Seed + 1) + " | car material " + global::Main.Car0MaterialNumber
                + " | checkpoints " + car.CarPassedCheckPointsCount + "/" + global::Main.CheckPointsCount
                + " | time " + car.CarPassedSeconds.ToString("0.00", CultureInfo.InvariantCulture)
                + " | speed " + car.Speed.ToString("0.00", CultureInfo.InvariantCulture);
        }
        s += Lines(global::Main.InstructionLine, global::Main.InstructionLineTextPlane);
        s += Lines(global::Main.FinishTextLine, global::Main.FinishTextLineTextPlane);
        return s;
    }

    static string Lines(List<string> lines, List<global::Main.TextPlane> planes)
    {
        string s = string.Empty;
        for (int i = 0; i < lines.Count && i < planes.Count; i++)
        {
            if (planes[i].tPlane.gameObject.activeSelf && lines[i] != string.Empty) s += " | " + lines[i];
        }
        return s;
    }
}
