using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as example/ does, in this process, on a data folder of the test's own.
/// </summary>
public sealed class GameRun {
    public readonly string DataDir;
    private readonly StringWriter output = new StringWriter();
    private readonly Runner runner;

    public GameRun(string dataDir = null) {
        this.DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", this.DataDir);
        EngineHost.Reset();
        Scene.Build();
        EngineHost.StartScene();
        this.runner = new Runner(this.output);
    }

    /// <summary>Closes the first-run pages, walks once and skips the comics that the first walk starts.</summary>
    public static readonly string[] PastStartComics = {
        "wait 3", "call FrameTutorialWindow Hide", "wait 1", "touch 7 1", "wait 1", "call Canvas/Comics/StartGameComics(Clone)/Skip OnPointerClick", "wait 0.5"
    };

    /// <summary>A new game whose first-run pages are closed.</summary>
    public static GameRun Started() {
        GameRun game = new GameRun();
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 1");
        return game;
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] lines) {
        this.output.GetStringBuilder().Clear();
        this.runner.RunLines(lines);
        return this.output.ToString();
    }

    /// <summary>Quits, then starts the game again on the same data folder.</summary>
    public GameRun Restart() {
        this.Do("quit");
        return new GameRun(this.DataDir);
    }
}
