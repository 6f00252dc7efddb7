using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example as a player would: starts a scene, types commands and reads what they print.
static class Play
{
    public static string Start(string scene, string level = null, int seed = 1)
    {
        return Output(() => Assert.True(Program.Start(scene, level, seed)));
    }

    public static string Do(params string[] commands)
    {
        return Output(() => { foreach (string c in commands) Program.Command(c); });
    }

    public static string Output(Action action)
    {
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        action();
        Assert.DoesNotContain("Exception", w.ToString());
        return w.ToString();
    }

    public static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public static T[] All<T>() { return EngineHost.All<T>(false); }

    public static T Named<T>(string name) { return All<T>().First(c => (c as Component).name == name); }

    public static Vector3 Seen(Component c) { return c.renderer.bounds.center; }

    public static string Material(Component c) { return c.renderer.sharedMaterial.name; }

    // Everything reached from start through the links given.
    public static List<T> Flood<T>(T start, Func<T, IEnumerable<T>> links)
    {
        List<T> found = new List<T> { start };
        for (int i = 0; i < found.Count; i++)
            foreach (T n in links(found[i])) if (!found.Contains(n)) found.Add(n);
        return found;
    }

    public static int Count(string text, string part) { return text.Split(part).Length - 1; }

    // Drags, checks that the object turned more than 20 degrees and, let go, keeps turning slower;
    // answers what the drag printed.
    public static string DragTurns(Transform t, string drag)
    {
        Vector3 before = t.forward;
        string output = Do(drag);
        Assert.True(Turn(before, t.forward) > 20);
        Vector3 a = t.forward;
        Do("wait 0.5");
        Vector3 b = t.forward;
        Do("wait 0.5");
        Assert.InRange(Turn(b, t.forward), 0.1f, Turn(a, b));
        return output;
    }

    // The angle in degrees between the directions an object faced before and after.
    public static float Turn(Vector3 a, Vector3 b) { return (float)(Math.Acos(Math.Clamp(Vector3.Dot(a, b), -1, 1)) * 180 / Math.PI); }
}
