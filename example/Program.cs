// The host's part: starts a scene and plays the typed commands into it, one a line, printing
// each label whose text changed. Sounds and Debug.Log lines print as they come.
//   dotnet run --project example -- SCENE [LEVEL] [SEED]
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    static readonly Dictionary<TextMesh, string> shown = new Dictionary<TextMesh, string>();

    public static void Main(string[] args)
    {
        int seed;
        string scene = args.Length > 0 ? args[0] : "ball";
        if (!Start(scene, args.Length > 1 ? args[1] : null, args.Length > 2 && int.TryParse(args[2], out seed) ? seed : 1))
        {
            Console.WriteLine("unknown scene: " + scene + " (ball, ball3d, boss or tutorial)");
            return;
        }
        string line;
        while ((line = Console.ReadLine()) != null) Command(line);
    }

    public static bool Start(string scene, string level, int seed)
    {
        shown.Clear();
        if (!Scenes.Load(scene, level, seed)) return false;
        foreach (TextMesh label in EngineHost.All<TextMesh>(false)) shown[label] = label.text;
        return true;
    }

    public static void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        float a = 0, b = 0;
        bool one = w.Length == 2 && Number(w[1], out a);
        bool two = w.Length == 3 && Number(w[1], out a) && Number(w[2], out b);
        if (w[0] == "wait" && one) EngineHost.Run(a);
        else if (w[0] == "tap" && two) Click(new Vector3(a, b, 0));
        else if (w[0] == "tap" && w.Length == 2) Tap(w[1]);
        else if (w[0] == "drag" && two) Drag(a, b);
        else if (w[0] == "pinch" && one) Pinch(a);
        else if (w[0] == "show" && w.Length == 2) Show(w[1]);
        else Console.WriteLine("unknown command: " + line.Trim());
        foreach (TextMesh label in EngineHost.All<TextMesh>(false))
        {
            string old;
            if (shown.TryGetValue(label, out old) && old == label.text) continue;
            shown[label] = label.text;
            Console.WriteLine(label.name + ": " + label.text);
        }
    }

    static bool Number(string s, out float value)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static void Frame(Vector3 mouse, bool held)
    {
        EngineHost.SetMouse(mouse, held);
        EngineHost.Step();
    }

    // Moves the mouse there, presses for one frame and lets go.
    static void Click(Vector3 position)
    {
        Frame(position, false);
        Frame(position, true);
        Frame(position, false);
    }

    // Clicks on the object's screen point; where there is a head (ball3d), the head turns to it first.
    static void Tap(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null)
        {
            Console.WriteLine("no active object named " + name);
            return;
        }
        Renderer r = target.GetComponent<Renderer>();
        Vector3 point = r != null ? r.bounds.center : target.transform.position;
        GameObject head = GameObject.Find("head");
        if (head != null)
        {
            head.transform.rotation = Quaternion.LookRotation(point - head.transform.position);
            Click(Input.mousePosition);
        }
        else if (Camera.main) Click(Camera.main.WorldToScreenPoint(point));
        else Console.WriteLine("no camera to tap through");
    }

    // From the screen's centre, held while moving for half a second, then let go.
    static void Drag(float dx, float dy)
    {
        Vector3 from = new Vector3(Screen.width / 2f, Screen.height / 2f, 0), by = new Vector3(dx, dy, 0);
        Frame(from, false);
        for (int i = 0; i <= 25; i++) Frame(from + by * (i / 25f), true);
        Frame(from + by, false);
    }

    // Two touches either side of the centre, moving d pixels apart over half a second.
    static void Pinch(float d)
    {
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        float start = 100 + Math.Max(0, -d);
        for (int i = 0; i <= 25; i++)
        {
            Vector2 half = new Vector2((start + d * i / 25f) / 2, 0), step = new Vector2(d / 50f, 0);
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == 25 ? TouchPhase.Ended : TouchPhase.Moved;
            EngineHost.SetTouches(new Touch { position = centre - half, deltaPosition = step * -1, phase = phase },
                new Touch { position = centre + half, deltaPosition = step, phase = phase });
            EngineHost.Step();
        }
        EngineHost.SetTouches();
        EngineHost.Step();
    }

    // Where the object is seen (its mesh's centre, where it has a renderer), its turn, scale,
    // state and material.
    static void Show(string prefix)
    {
        foreach (Transform t in EngineHost.All<Transform>(false))
        {
            if (!t.name.StartsWith(prefix)) continue;
            Renderer r = t.GetComponent<Renderer>();
            Material m = r == null ? null : r.sharedMaterial;
            Console.WriteLine(t.name + " position " + (r != null ? r.bounds.center : t.position) + " rotation " + t.rotation.eulerAngles + " scale " + t.localScale
                + " active " + t.gameObject.activeInHierarchy + " visible " + (r != null && r.enabled && t.gameObject.activeInHierarchy)
                + " material " + (m == null ? "none" : m.name + " " + m.color));
        }
    }
}
