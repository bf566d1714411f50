// Stand-in for the Unity engine's runtime services: Time, Random, Debug, Screen, Input.
using System;
using System.Diagnostics;

namespace UnityEngine;

public static class Time
{
    static readonly Stopwatch clock = new();
    public static float time { get; private set; }
    public static float deltaTime { get; private set; } = 1 / 60f;
    internal static int frameCount;

    internal static void Reset()
    {
        clock.Restart();
        time = 0;
        deltaTime = 1 / 60f;
        frameCount = 0;
    }

    // Read from the real clock once at the start of each frame.
    internal static void Advance()
    {
        float now = (float)clock.Elapsed.TotalSeconds;
        deltaTime = Math.Max(now - time, 1e-4f);
        time = now;
        frameCount++;
    }
}

public static class Random
{
    static readonly System.Random rng = new();
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}

// Every log line goes to standard output.
public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
    public static void Log(object message, Object context) => Log(message);
    internal static void LogException(Exception exception) => Console.WriteLine(exception);
}

public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

public static class Screen
{
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 720;

    public static void SetResolution(int width, int height, FullScreenMode mode)
    {
        Screen.width = width;
        Screen.height = height;
    }

    internal static void Reset() => SetResolution(1280, 720, FullScreenMode.Windowed);
}

public static class Input
{
    // Where the last hover or drag put the pointer.
    public static Vector3 mousePosition { get; internal set; }
}
