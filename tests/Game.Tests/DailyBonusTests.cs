/*
 * Checks the daily bonus chest: it can be collected once a day, its 50 gold is added to the 500
 * the game starts with, and the stored time of the last bonus brings a new chest the next day. The
 * tests drive a started GameRun with script commands, click the chest's button and the window's OK
 * button by path, and read DBController parameters through SystemParams. Restarts check what is
 * kept between runs.
 */
using System;
using ru.telvevex.edudog;
using UnityEngine;
using Xunit;

public class DailyBonusTests {
    [Fact]
    public void ChestThrowsTheGoldOnceADayAndANewChestComesTheNextDay() {
        GameRun game = GameRun.Started();
        // The chest's button, pressed while the opened chest fades, opens no second reward.
        string screen = game.Do("move DailyBonus 6 1", "wait 2.5", "call World/DailyBonus/WindowButton OnPointerClick", "wait 3.5", "show", "pause");
        // 500 + 50 = 550 proves a single reward, and the item count never reached the screen.
        Assert.Contains("Canvas/TopPanel/Gold: 550", screen);
        Assert.DoesNotContain("Item1Count", screen);

        // After a restart on the same day no chest appears, the last bonus time is today and no
        // item parameter is kept.
        game = game.Restart();
        Assert.Contains("no object DailyBonus", game.Do("wait 1", "show DailyBonus"));
        DBParametrData last = Singleton<DBController>.Instance.GetParamData((int)SystemParams.LastDailyBonusTime);
        Assert.Equal(DateTime.UtcNow.Date, last.DateTimeValue.Date);
        Assert.Null(Singleton<DBController>.Instance.GetParamData((int)SystemParams.DailyBonus_Item1));

        // Moving the stored time back a day makes the next run offer the bonus again; collecting
        // it adds another 50, 550 + 50 = 600.
        last.DateTimeValue = DateTime.UtcNow.AddDays(-1);
        Singleton<DBController>.Instance.UpdateParamData(last);
        game = game.Restart();
        Assert.Contains("CanGetBonus -> True", game.Do("wait 3", "call DailyBonus CanGetBonus"));
        Assert.Contains("Canvas/TopPanel/Gold: 600", game.Do("move DailyBonus 6 1", "wait 6", "show"));
    }

    [Fact]
    public void WindowShowsTheRewardAndGetTakesItThenCloses() {
        GameRun game = GameRun.Started();
        DailyBonusWindow window = EngineHost.Find("DailyBonusWindow").GetComponent<DailyBonusWindow>();
        Assert.Contains("Item1Count: 50", game.Do("call World/DailyBonus/WindowButton OnPointerClick", "wait 1", "show"));
        // OK takes the reward and closes both the window and the chest, after which the chest's
        // button can no longer be clicked.
        string screen = game.Do("call Canvas/PopupCanvas/DailyBonusWindow/OkButton OnPointerClick", "wait 1", "show", "pause");
        Assert.Contains("Canvas/TopPanel/Gold: 550", screen);
        Assert.False(window.gameObject.activeSelf);
        Assert.False(DailyBonus().activeSelf);
        Assert.Contains("no active object World/DailyBonus/WindowButton", game.Do("call World/DailyBonus/WindowButton OnPointerClick"));

        game = game.Restart();
        Assert.Contains("no object DailyBonus", game.Do("wait 1", "show DailyBonus"));
    }

    [Fact]
    public void PauseWhileTheChestOpensThrowsTheRewardAtOnce() {
        GameRun game = GameRun.Started();
        game.Do("move DailyBonus 6 1", "wait 0.6");
        // At 0.6 s the chest is still opening and has thrown nothing; pausing and resuming throws
        // the 50 gold at once.
        Assert.Null(EngineHost.Find("World/ItemsInField/GoldItem(Clone)"));
        Assert.Contains("World/ItemsInField/GoldItem(Clone)/Count: 50", game.Do("pause", "resume", "show"));
        Assert.Contains("Canvas/TopPanel/Gold: 550", game.Do("wait 3", "show"));
    }

    [Fact]
    public void ChestIsPlacedOutsideTheRangeTheDogStandsIn() {
        GameRun game = new GameRun();
        DogBehaviour.instance.transform.position = new Vector3(17f, 1f, 0f);
        game.Do("wait 0.5");
        // With the dog at x 17, the chest may be placed only within 24 to 32 or 34 to 40.
        Assert.Equal(new[] { new Vector2(24f, 32f), new Vector2(34f, 40f) }, DailyBonusController.instance.coordinates);
        float x = DailyBonus().transform.position.x;
        Assert.True(x >= 24f && x <= 32f || x >= 34f && x <= 40f, "x " + x);
    }

    private static GameObject DailyBonus() {
        return EngineHost.Find("DailyBonus");
    }
}
