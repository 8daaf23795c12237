using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test starts from: a new empty world with its own data folder.
/// </summary>
public static class TestSupport
{
    public static string NewWorld()
    {
        string dir = Path.Combine(Path.GetTempPath(), "td-tests", Guid.NewGuid().ToString("N"));
        Host.Reset(dir);
        return dir;
    }

    /// <summary>A text file the game ships in its Resources folder, as the TextAsset a scene would assign.</summary>
    public static TextAsset ResourceText(string path)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(Host.ResourcesFolder, path + ".txt")));
    }
}
