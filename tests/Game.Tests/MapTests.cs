using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class MapTests {
    private static readonly string[] Start = { "wait 3", "call FrameTutorialWindow Hide", "wait 1" };
    // From the surface at x = 6: the surface blocks 6, 5 and 7, then 6 two rows down; the bone at (6, -1) opens the collections page.
    private static readonly string[] DigRowAndTwoDown = {
        "touch 6 0", "wait 2", "touch 5 0", "wait 2", "touch 7 0", "wait 2", "touch 6 -1", "wait 1", "call FrameTutorialWindow Hide", "wait 1", "touch 6 -2", "wait 2"
    };

    private static BlockController Block(int x, int row) {
        return Singleton<Map>.Instance.GetBlockController(x, row);
    }

    private static void AssertSurfaceHoles() {
        var holes = new[] { 5, 6, 7 }.Select(x => Block(x, 0) as TopBlockController).ToArray();
        Assert.Equal(new[] { "HoleLeft", "HoleFull", "HoleRight" }, holes.Select(h => h.Element.Hole));
        Assert.Equal(new[] { true, false, false }, holes.Select(h => h.Element.HoleEdgeLeft));
        Assert.Equal(new[] { false, false, true }, holes.Select(h => h.Element.HoleEdgeRight));
        Assert.Equal(new[] { "Floor LeftSlope RightFlat", "Floor LeftFlat RightFlat", "Floor LeftFlat RightSlope" },
            holes.Select(h => string.Join(" ", h.colliders.Select(c => c.name))));
        Assert.IsType<FilledBlockController>(Block(4, 0));
        Assert.IsType<FilledBlockController>(Block(6, 3));
        EmptyBlockController shaft = (EmptyBlockController)Block(6, 1);
        Assert.Equal(SpriteFlags.LeftBorder | SpriteFlags.RightBorder, SFHelper.StringToSpriteFlags(shaft.Element.Flags));
        FilledBlockController beside = (FilledBlockController)Block(5, 1);
        Assert.NotNull(beside.RightTopFill);
        Assert.Null(beside.LeftTopFill);
        Assert.True(beside.collider.enabled);
        Assert.False(((FilledBlockController)Block(3, 5)).collider.enabled);
    }

    [Fact]
    public void DugSurfaceRowAndShaftJoinTheirNeighboursAndComeBackAfterRestart() {
        GameRun game = new GameRun();
        game.Do(Start);
        game.Do(DigRowAndTwoDown);
        // Mistakes: an empty cell the dog cannot stand in, and a block not next to the dog.
        game.Do("touch 6 -1", "wait 2", "touch 6 -5", "wait 2");
        Assert.True(Vector3.Distance(new Vector3(6f, -2f, 0f), DogBehaviour.instance.transform.position) < 0.01f);
        Assert.IsType<FilledBlockController>(Block(6, 5));
        AssertSurfaceHoles();
        Assert.True(CellPathfind.Instance.IsEmpty(6, -2));
        // The floor of the hole the dog went down through stays off until the dog is more than 2 below it.
        Assert.False(((TopBlockController)Block(6, 0)).colliders[0].enabled);

        game.Do("pause");
        game = game.Restart();
        game.Do("wait 1");
        AssertSurfaceHoles();
        Assert.IsType<EmptyBlockController>(Block(6, 2));
        // The dog climbs its own shaft back to the surface and stays there.
        game.Do("touch 6 1", "wait 5");
        Assert.True(Vector3.Distance(new Vector3(6f, 1f, 0f), DogBehaviour.instance.transform.position) < 0.01f);
    }

    [Fact]
    public void RoundStoneOverADugBlockShakesThenBreaksItsOwnBlockAndBothKindsAreSaved() {
        GameRun game = new GameRun();
        game.Do(Start);
        game.Do("touch 6 0", "wait 2", "touch 6 -1", "wait 1", "call FrameTutorialWindow Hide", "wait 1", "touch 6 -2", "wait 2", "touch 6 -3", "wait 2");
        DropStoneBehaviour stone = Object.FindObjectsOfType<DropStoneBehaviour>().Single();
        Assert.Equal(new Vector3(5f, -2f, 0f), stone.transform.position);
        Assert.True(((TopBlockController)Block(6, 0)).colliders[0].enabled);
        // The pause below saves nothing while an autosave runs: the one at 10 s is waited out first.
        while (Time.time < 10f || Singleton<DBController>.Instance.autoSavingNow) {
            game.Do("wait 0.1");
        }
        game.Do("touch 5 -3");
        for (int i = 0; i < 15 && !(Block(5, 3) is EmptyBlockController); i++) {
            game.Do("wait 0.1");
        }
        Assert.IsType<EmptyBlockController>(Block(5, 3));
        // Still shaking: the shake lasts 3 s of real time from the dig, at most 0.1 s of game time ago.
        Assert.IsType<FilledBlockController>(Block(5, 2));
        Assert.False(stone.GetComponent<Collider2D>().enabled);
        game.Do("wait 1");
        Thread.Sleep(3000);
        game.Do("wait 0.2");
        Assert.IsType<EmptyBlockController>(Block(5, 2));
        Assert.True(stone.GetComponent<Collider2D>().enabled);
        Assert.Equal(1f, AchievementsController.instance.GetProgress("DROP_STONE").progress);

        game.Do("pause");
        game = game.Restart();
        game.Do("wait 1");
        stone = Object.FindObjectsOfType<DropStoneBehaviour>().Single();
        Assert.Equal(new Vector3(5f, -2f, 0f), stone.transform.position);
        Assert.True(stone.GetComponent<Collider2D>().enabled);
        Assert.Contains(Object.FindObjectsOfType<SquareStoneBehaviour>(), s => !s.isAdmin && s.transform.position == new Vector3(12f, -3f, 0f));
    }

}
