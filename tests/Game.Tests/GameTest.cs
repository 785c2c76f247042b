using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test class gets a fresh engine and its own save folder (GAME_DATA_DIR).</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineLoop.Reset();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
