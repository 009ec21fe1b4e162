using System;
using System.IO;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the plug-in once for every test, as the example does, and keeps what it logged.
/// </summary>
public abstract class GameTest
{
    protected static readonly string StartLog;
    protected static readonly string ModFolder = Path.Combine(AppContext.BaseDirectory, "TortaTo");

    static GameTest()
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Host.Start();
        Console.SetOut(console);
        StartLog = log.ToString();
    }

    /// <summary>A GameObject at the end of the path "Root/Child/Leaf", each part a new object.</summary>
    protected static GameObject At(string path)
    {
        GameObject leaf = null;
        foreach (var name in path.Split('/'))
        {
            var parent = leaf;
            leaf = new GameObject(name);
            leaf.transform.parent = parent?.transform;
        }
        return leaf;
    }
}
