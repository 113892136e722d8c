using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the app as the player does and drives it with the player's commands.</summary>
public static class App
{
    public static string Folder;

    /// <summary>A fresh install: a new persistent-data folder, the main menu opened.</summary>
    public static void Start()
    {
        Restart(Path.Combine(Path.GetTempPath(), "arglobe-test-" + Guid.NewGuid().ToString("N")));
    }

    /// <summary>Starts the app again on an existing persistent-data folder.</summary>
    public static void Restart(string folder)
    {
        Folder = folder;
        Host.Start(folder);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Run(command);
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name) ?? EngineHost.FindAny(name);
    }

    public static bool Until(Func<bool> done, float seconds = 10)
    {
        return EngineHost.RunUntil(done, seconds);
    }
}
