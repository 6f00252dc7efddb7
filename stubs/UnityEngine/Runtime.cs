// Stand-in for the Unity engine: input, time, screen, platform, saved preferences and the log.
// EngineHost sets the input and advances the time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static bool held, heldBefore;
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        /// <summary>
        /// The button number is ignored: every button reads the one held flag, where Unity tracks
        /// each button separately.
        /// </summary>
        public static bool GetMouseButton(int button) { return held; }
        public static bool GetMouseButtonDown(int button) { return held && !heldBefore; }
        public static bool GetMouseButtonUp(int button) { return !held && heldBefore; }
    }

    // One fixed step a frame: deltaTime and fixedDeltaTime are the same.
    public static class Time
    {
        public static float time { get { return (float)EngineHost.now; } }
        public static float deltaTime { get { return EngineHost.frameTime; } }
        public static float fixedDeltaTime { get { return EngineHost.frameTime; } }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
        public static float dpi = 0;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        public static readonly RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
