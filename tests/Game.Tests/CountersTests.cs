/*
 * Checks the gold and crystal counters through GameRun scripts and the controllers' singletons:
 * totals change at once, while the text on screen counts toward the new total over about a second.
 * Each test first waits 3 seconds so the game is running, then drives MoneyController and
 * CrystalController by script commands or direct calls and reads the screen with show. Gold starts
 * at 500, which the stored parameter 200 and the Load test both confirm, and crystals start at 0.
 * Saving, loading and pausing are checked against DBController, and the ad timer and the pooling
 * of money animations through objects found in EngineHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CountersTests {
    [Fact]
    public void GoldAndCrystalsChangeAtOnceCountOnScreenAndResume() {
        GameRun game = new GameRun();
        // From 500, AddMoney 100 gives 600, Buy 650 is refused and Buy 550 leaves 50; crystals go
        // 0 + 30 = 30, Buy 12 leaves 18 and Buy 100 is refused.
        game.Do("wait 3", "call MoneyController AddMoney 100", "call MoneyController Buy 650", "call MoneyController Buy 550",
            "call CrystalController AddCrystals 30", "call CrystalController Buy 12", "call CrystalController Buy 100");
        Assert.Equal(50, Singleton<MoneyController>.Instance.Money);
        Assert.Equal(18, Singleton<CrystalController>.Instance.Crystals);

        // Half a second in, each text is halfway between two totals: (600 + 50) / 2 = 325 and (30
        // + 18) / 2 = 24, so each count runs from the total before the purchase to the final one.
        string mid = game.Do("wait 0.5", "show");
        Assert.Contains("Canvas/TopPanel/Gold: 325", mid);
        Assert.Contains("Canvas/TopPanel/Crystals: 24", mid);
        string end = game.Do("wait 1", "show");
        Assert.Contains("Canvas/TopPanel/Gold: 50", end);
        Assert.Contains("Canvas/TopPanel/Crystals: 18", end);

        // The totals survive a pause and restart, and one second into the new run the screen shows
        // them again.
        game.Do("pause");
        string resumed = game.Restart().Do("wait 1", "show");
        Assert.Contains("Canvas/TopPanel/Gold: 50", resumed);
        Assert.Contains("Canvas/TopPanel/Crystals: 18", resumed);
    }

    [Fact]
    public void FloorsAtZeroCountsWhilePausedAndASecondChangeStopsTheFirstCount() {
        GameRun game = new GameRun();
        game.Do("wait 3");
        MoneyController money = Singleton<MoneyController>.Instance;
        var changed = new List<string>();
        var counted = new List<int>();
        money.MoneyChanged += (s, e) => changed.Add(e.Value);
        money.MoneyCoroutineChanged += (s, e) => counted.Add(int.Parse(e.Value));
        // With timeScale at 0 the count must still advance, so it cannot rely on scaled time.
        Time.timeScale = 0f;

        // Gold cannot go below zero: 500 − 1000 gives 0, and MoneyChanged reports the new total
        // once, as the text "0".
        money.AddMoney(-1000);
        Assert.Equal(0, money.Money);
        Assert.Equal(new[] { "0" }, changed);
        game.Do("wait 0.5");
        // Half a second into the count from 500 to 0 the value is near 250, hence the range 200 to
        // 300.
        Assert.InRange(counted.Last(), 200, 300);
        counted.Clear();
        // This second change must stop the first count: had the falling count gone on, its values
        // would arrive after the clear and break the rising order checked below.
        money.AddMoneyWithoutSound(200);
        Assert.Equal(new[] { "0", "200" }, changed);
        string screen = game.Do("wait 1.5", "show");
        // timeScale is reset before the asserts so that a failing assert does not leave time
        // stopped for the tests that follow.
        Time.timeScale = 1f;

        Assert.Contains("Canvas/TopPanel/Gold: 200", screen);
        Assert.Equal(counted.OrderBy(v => v), counted);
        Assert.Equal(200, counted.Last());
    }

    [Fact]
    public void LoadTakesBackTheSavedGold() {
        GameRun game = new GameRun();
        // pause stores 600; the 50 added after it is dropped when Load reads the stored total
        // back.
        game.Do("wait 3", "call MoneyController AddMoney 100", "pause", "call MoneyController AddMoney 50", "call MoneyController Load");
        Assert.Equal(600, Singleton<MoneyController>.Instance.Money);
    }

    [Fact]
    public void MoneyIsWrittenOnlyWhenChangedAndCrystalsUnderTheirOwnParameter() {
        GameRun game = new GameRun();
        game.Do("wait 3");
        DBController db = Singleton<DBController>.Instance;
        // Parameter 200 holds the gold, 500 at this point.
        DBParametrData stored = db.GetParamData(200);
        Assert.Equal(500, stored.IntValue);
        stored.IntValue = 777;
        db.UpdateParamData(stored);

        // Save with unchanged gold leaves the 777 written directly, so gold is written only after
        // a change; after AddMoney(5) it becomes 500 + 5 = 505.
        Singleton<MoneyController>.Instance.Save();
        Assert.Equal(777, db.GetParamData(200).IntValue);
        Singleton<MoneyController>.Instance.AddMoney(5);
        Singleton<MoneyController>.Instance.Save();
        Assert.Equal(505, db.GetParamData(200).IntValue);

        // Crystals are saved under their own parameter and leave parameter 200 at 505.
        Singleton<CrystalController>.Instance.AddCrystals(7);
        Singleton<CrystalController>.Instance.Save();
        Assert.Equal(7, db.GetParamData(CrystalController.CRYSTALS_PARAM_ID).IntValue);
        Assert.Equal(505, db.GetParamData(200).IntValue);
    }

    [Fact]
    public void MoneyAnimationTextsArePooled() {
        GameRun game = new GameRun();
        game.Do("wait 3", "call MoneyController CreateMoneyAnimation +10", "call MoneyController CreateMoneyAnimation +20");
        // Collects the TextMesh of each MoneyAnimation clone in the order EngineHost.AllObjects
        // lists them, which the next assert expects to be creation order.
        TextMesh[] texts = EngineHost.AllObjects.SelectMany(g => g.GetComponents<TextMesh>()).Where(t => t.transform.parent.name == "MoneyAnimation(Clone)").ToArray();
        Assert.Equal(new[] { "+10", "+20" }, texts.Select(t => t.text));
        // Deactivating the first clone frees it, and the third animation reuses it: its text
        // becomes +30, it is active again and there are still only two clones.
        texts[0].transform.parent.gameObject.SetActive(false);
        game.Do("call MoneyController CreateMoneyAnimation +30");
        Assert.Equal("+30", texts[0].text);
        Assert.True(texts[0].gameObject.activeInHierarchy);
        Assert.Equal(2, EngineHost.AllObjects.Count(g => g.name == "MoneyAnimation(Clone)"));
    }

    [Fact]
    public void AdTimerShowsHoursMinutesSecondsAndRefreshesTheSlotWhenItRunsOut() {
        GameRun game = new GameRun();
        game.Do("wait 3");
        CrystalController crystals = Singleton<CrystalController>.Instance;
        // adData is private, so reflection reads it; its DateTimeValue is the moment the ad
        // becomes available.
        var ad = (DBParametrData)typeof(CrystalController).GetField("adData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(crystals);
        Assert.False(crystals.CanShowDonatAD());
        DonatPopup popup = EngineHost.Find("DonatPopup").GetComponent<DonatPopup>();
        popup.gameObject.SetActive(true);
        GameObject waiting = popup.donatNotAvailable[0];
        Text timer = waiting.GetComponent<DonatPopapTimer>().timer;
        // The extra half second keeps the shown whole seconds from dropping before the check:
        // 3605.5 s shows unpadded hours then minutes and seconds, 1:00:05; 125.5 s shows 02:05;
        // 5.5 s shows only 05.
        foreach ((double seconds, string text) in new[] { (3605.5, "1:00:05"), (125.5, "02:05"), (5.5, "05") }) {
            ad.DateTimeValue = DateTime.UtcNow.AddSeconds(seconds);
            // The slot is switched off and on so that the timer shows the new end time before it
            // is read.
            waiting.SetActive(false);
            waiting.SetActive(true);
            Assert.Equal(text, timer.text);
        }

        // With the end time in the past, within 0.1 s the ad is available, the timer is zero and
        // the popup swaps the waiting slot for the available one.
        ad.DateTimeValue = DateTime.UtcNow.AddSeconds(-1);
        game.Do("wait 0.1");
        Assert.True(crystals.CanShowDonatAD());
        Assert.Equal(TimeSpan.Zero, crystals.GetCurrentADTimerSeconds());
        Assert.False(waiting.activeSelf);
        Assert.True(popup.donatAvailable[0].activeSelf);
    }
}
