using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in's world is one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene through the host and plays it as a player would, with the host's commands.
/// PlayerPrefs go to a file of the test's own.
/// </summary>
public abstract class Play : IDisposable
{
    private readonly string prefs = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid() + ".txt");

    protected Play()
    {
        PlayerPrefs.path = prefs;
    }

    public void Dispose() => File.Delete(prefs);

    protected static void Start(string scene = "GameScene") => Host.Start(scene);

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Run(command);
        }
    }

    protected static Vector3 Bird => Scenes.Bird.transform.position;

    /// <summary>
    /// Holds the axis until the bird passes z, then lets go.
    /// </summary>
    protected static void WalkTo(float z)
    {
        Do(z < Bird.z ? "axis 1" : "axis -1");
        for (int frame = 0; frame < 2000 && Math.Abs(Bird.z - z) > 0.1f; frame++)
        {
            Do("frames 1");
        }
        Do("axis 0");
    }

    /// <summary>
    /// What the stand-in's speaker and console print while the commands run.
    /// </summary>
    protected static string Heard(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter heard = new StringWriter();
        Console.SetOut(heard);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return heard.ToString();
    }
}
