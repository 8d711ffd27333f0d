using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DeathTests {
    private readonly ITestOutputHelper log;
    public DeathTests(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void Scratch() {
        GameRun game = new GameRun();
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 2");
        log.WriteLine("ts " + Time.timeScale + " win " + InterfaceController.instance.IsAnyWindowsOpened());
        game.Do("call HealthController AddHealth -1000", "wait 5"); log.WriteLine("after wait5 ts " + Time.timeScale);
        for (int i = 0; i < 400; i++) { EngineHost.Frame(); if (Time.timeScale == 0) { log.WriteLine("ts0 at frame " + i + " " + string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(EngineHost.AllObjects, o => o.activeInHierarchy && o.name.Contains("Window")), o => o.name))); break; } }
        log.WriteLine("ts " + Time.timeScale + " alive " + DeathContoller.Instance.IsAlive);
        log.WriteLine(game.Do("wait 3", "show"));
        log.WriteLine("ts " + Time.timeScale + " t " + Time.time);
    }
}
