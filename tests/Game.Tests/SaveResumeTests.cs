/*
 * Checks the save and load cycle. A run changes gold, crystals, the bag and the map, saves through
 * the autosave or through pause, and after Restart the same state must appear. Stored reads a
 * parameter straight from DBController to see what was written and when. DBController.Save is also
 * stepped by hand as a coroutine so that a dig can happen while a save is open. Further tests
 * cover a pause before the map loads, a first load that never finished, and the stored game
 * version.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveResumeTests {
    /// <summary>
    /// Three seconds of start-up, then seven Next clicks page through the frame tutorial, and 2 s
    /// let it close.
    /// </summary>
    static readonly string[] CloseTutorial = new[] { "wait 3" }
        .Concat(Enumerable.Repeat("call Canvas/PopupCanvas/FrameTutorialWindow/Next OnPointerClick", 7)).Concat(new[] { "wait 2" }).ToArray();

    static DBParametrData Stored(int id) {
        return Singleton<DBController>.Instance.GetParamData(id);
    }

    [Theory]
    [InlineData("wait 11")]
    [InlineData("pause")]
    public void ChangesComeBackOnTheNextStart(string save) {
        GameRun game = new GameRun();
        game.Do(CloseTutorial);
        // Buying for 120 and then for 99999 must leave 380, so the second buy does nothing; the
        // digs at (6, 0) and (6, -1) put a bone in the bag and leave an empty block at (6, -1).
        game.Do("call Controllers/MoneyController Buy 120", "call Controllers/CrystalController AddCrystals 7",
            "call Controllers/MoneyController Buy 99999", "touch 6 0", "wait 3", "touch 6 -1", "wait 1", "call FrameTutorialWindow Hide", "wait 2", save);
        game = game.Restart();
        string screen = game.Do("wait 1", "show");

        // Either way of saving must bring back 380 gold, 7 crystals, the bone, the dug block and
        // the dog's depth, and the tutorial must not show again.
        Assert.Contains("Canvas/TopPanel/Gold: 380", screen);
        Assert.Contains("Canvas/TopPanel/Crystals: 7", screen);
        Assert.Equal(new[] { "Bone(Clone)" }, Singleton<BagController>.Instance.Items.Select(i => i.name));
        Assert.IsType<EmptyBlockController>(Singleton<MapController>.Instance.getBC(new Vector2(6, -1)));
        Assert.Equal(-1f, DogBehaviour.instance.transform.position.y, 1);
        Assert.False(Singleton<FrameTutorialController>.Instance.window.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false, 400)]
    [InlineData(true, 500)]
    public void AutosaveRunsEveryTenSecondsAndWaitsOutADig(bool dig, int storedAt10s) {
        GameRun game = new GameRun();
        game.Do(CloseTutorial);
        // Waits until 9.4 s of game time, just before the 10 s autosave; the invariant culture
        // writes a dot as decimal separator on any machine.
        game.Do("call Controllers/MoneyController Buy 100", "wait " + (9.4f - Time.time).ToString(CultureInfo.InvariantCulture));
        // Parameter 200 still holds 500 even though 100 has been bought.
        Assert.Equal(500, Stored(200).IntValue);
        if (dig) {
            // A dig started at 9.4 s is still running at the 10 s mark.
            game.Do("touch 6 0");
            Assert.Equal(MovementState.Dig, DogBehaviour.instance.state);
        }
        game.Do("wait " + (10.6f - Time.time).ToString(CultureInfo.InvariantCulture));
        // At 10.6 s parameter 200 holds 400 when no dig ran and still 500 when one did; one second
        // later it holds 400 in both cases.
        Assert.Equal(storedAt10s, Stored(200).IntValue);
        game.Do("wait 1");
        Assert.Equal(400, Stored(200).IntValue);
    }

    [Fact]
    public void ABlockDugWhileTheAutosaveWaitsIsSavedLater() {
        GameRun game = new GameRun();
        game.Do(CloseTutorial);
        // One step of a partial Save is taken by hand, then a dig at (6, 0) runs, then the rest of
        // the save, so the dig falls inside an open save.
        IEnumerator save = Singleton<DBController>.Instance.Save(false);
        save.MoveNext();
        game.Do("touch 6 0", "wait 3");
        while (save.MoveNext()) { }
        game.Do("pause");
        game.Restart().Do("wait 1");
        // After the restart the block at (6, 0) is a TopBlockController.
        Assert.IsType<TopBlockController>(Singleton<MapController>.Instance.getBC(new Vector2(6, 0)));
    }

    [Fact]
    public void AFullSaveCoroutineLeavesNoTransactionOpen() {
        GameRun game = new GameRun();
        game.Do(CloseTutorial);
        // A full Save driven to its end must still let the later buy and pause be written, so 380
        // gold comes back.
        IEnumerator save = Singleton<DBController>.Instance.Save(true);
        while (save.MoveNext()) { }
        game.Do("call Controllers/MoneyController Buy 120", "pause");
        Assert.Contains("Canvas/TopPanel/Gold: 380", game.Restart().Do("wait 1", "show"));
    }

    [Fact]
    public void PauseBeforeTheMapHasLoadedWritesNothing() {
        GameRun game = new GameRun();
        game.Do(CloseTutorial);
        // The first run saves on pause; the second run pauses before its map has loaded, and
        // parameter 700 must keep the value from the first run.
        game.Do("touch 6 0", "wait 3", "pause");
        float food = Stored(700).FloatValue;
        game = game.Restart();
        game.Do("pause");
        Assert.Equal(food, Stored(700).FloatValue);
    }

    [Fact]
    public void UnfinishedFirstLoadIsDroppedWithPlayerPrefs() {
        GameRun game = new GameRun();
        game.Do(CloseTutorial);
        // The GameRun player pref exists once the tutorial has closed.
        Assert.True(PlayerPrefs.HasKey("GameRun"));
        game.Do("call Controllers/MoneyController Buy 120", "pause");
        // With parameter 2100 deleted, the restart starts over with 500 gold and the tutorial, so
        // the 120 spent is dropped.
        Singleton<DBController>.Instance.DeleteObject(Stored(2100));
        game = game.Restart();
        string screen = game.Do("wait 3", "show");

        Assert.Contains("Canvas/TopPanel/Gold: 500", screen);
        Assert.True(Singleton<FrameTutorialController>.Instance.window.gameObject.activeSelf);
    }

    [Fact]
    public void GameVersionIsStoredWithoutDotsAndReadBack() {
        GameRun game = new GameRun();
        // A new database reads version 0; after SaveGameVersion and a restart it reads 10.
        Assert.Equal(0, Singleton<DBController>.Instance.GetGameVersion());
        Singleton<DBController>.Instance.SaveGameVersion();
        game.Do("wait 3");
        game = game.Restart();
        Assert.Equal(10, Singleton<DBController>.Instance.GetGameVersion());
    }
}
