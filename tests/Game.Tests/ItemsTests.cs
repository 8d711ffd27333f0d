using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ItemsTests {
    private readonly ITestOutputHelper log;
    public ItemsTests(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void Explore() {
        GameRun game = new GameRun();
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 1", "touch 6 0", "wait 1.5", "touch 6 -1", "wait 2", "touch 7 -1", "wait 1.5", "touch 7 -1");
        for (int i = 0; i < 9; i++) {
            EngineHost.Frame();
            log.WriteLine(i + " ts=" + Time.timeScale + " pos=" + DogBehaviour.instance.transform.position.x + " " + DogBehaviour.instance.state + " " + string.Join(",", EngineHost.AllObjects.Where(o => o.activeInHierarchy && (o.name.Contains("Window") || o.name.Contains("Comics") || o.name.Contains("Pause"))).Select(o => o.name)));
        }
    }
}
