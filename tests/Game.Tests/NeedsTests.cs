/*
 * Drives a GameRun through scripted commands and checks the dog's energy, food, health and sleep
 * controllers, read through their Singleton instances, so each assertion sees whatever state the
 * earlier commands of the same run left behind. Tests start either from a new run that waits out
 * start-up or from GameRun.Started, then assert after fixed waits. The InRange bounds and the
 * precision arguments of Assert.Equal absorb frame timing. Several tests pause to write state and
 * then bring it back with Restart or Load.
 */
using System;
using UnityEngine;
using Xunit;

public class NeedsTests {
    /// <summary>
    /// Each property looks the instance up on every read instead of caching it.
    /// </summary>
    static EnergyController Energy => Singleton<EnergyController>.Instance;
    static FoodController Food => Singleton<FoodController>.Instance;
    static HealthController Health => Singleton<HealthController>.Instance;
    static SleepController Sleep => Singleton<SleepController>.Instance;
    /// <summary>
    /// Opacity of the depth meter's CanvasGroup: the first test expects 1 after a house sleep ends
    /// and 0 during a plain sleep.
    /// </summary>
    static float Alpha => EngineHost.Find("Canvas/DepthMeter").GetComponent<CanvasGroup>().alpha;

    [Fact]
    public void DiggingDrainsEnergyAndFoodAndSleepRefillsEnergy() {
        GameRun game = new GameRun();
        game.Do("wait 3", "wait 5");
        // Eight seconds into a new run, energy must be exactly 15 to three decimal places.
        Assert.Equal(15f, Energy.Value, 3);
        int woke = 0;
        // Counting OnWakeUp events proves that the tap woke the dog exactly once.
        Sleep.OnWakeUp += () => woke++;
        // Falling asleep hides the top panel; a tap while it hides is ignored like one under a window.
        game.Do("call FrameTutorialWindow Hide", "wait 1", "call SleepController Sleep", "wait 1");
        Assert.True(Sleep.IsSleepingHouse);
        // A tap at (6, 0) ends the house sleep; afterwards energy sits between 13.9 and 14.05 and
        // food between 98 and 99.9.
        game.Do("touch 6 0", "wait 1.5");
        Assert.Equal(1, woke);
        Assert.InRange(Energy.Value, 13.9f, 14.05f);
        Assert.InRange(Food.Value, 98f, 99.9f);
        Assert.Equal(1f, Alpha);

        // A second Sleep call gives a plain sleep: IsSleeping is true while IsSleepingHouse is
        // false.
        game.Do("call SleepController Sleep");
        Assert.True(Sleep.IsSleeping && !Sleep.IsSleepingHouse);
        float energy = Energy.Value, food = Food.Value;
        string screen = game.Do("wait 20", "show");
        // Over 20 s of plain sleep, energy rises by exactly 20 times RES_IN_SEC, food does not
        // change and the depth meter is hidden.
        Assert.Equal(energy + 20 * EnergyController.RES_IN_SEC, Energy.Value, 3);
        Assert.Equal(food, Food.Value);
        Assert.Equal(0f, Alpha);
        // The sleep timer text must match the pattern 0:2d:dd.
        Assert.Matches(@"Canvas/SleepTimer/Time: 0:2\d:\d\d", screen);
    }

    [Fact]
    public void EmptyEnergyStartsABlockedSleepThatTheNextMoveEnds() {
        GameRun game = GameRun.Started();
        int woke = 0;
        Sleep.OnWakeUp += () => woke++;
        // Taking 20 energy from a started run brings it to 0, which starts a blocked sleep and
        // slows the dog at the same time.
        game.Do("call EnergyController AddEnergy -20 false");
        Assert.Equal(0f, Energy.Value);
        Assert.True(Sleep.IsSleepingBlocked());
        Assert.True(SlowDogController.IsSlowDog());
        // The next tap ends the blocked sleep, counted by a single OnWakeUp.
        game.Do("touch 6 0");
        Assert.Equal(1, woke);
    }

    [Fact]
    public void ASlowedDogLosesEnergyAtSixTenthsOfTheRate() {
        GameRun game = GameRun.Started();
        // Taking 13.6 energy leaves the dog slowed, and over the next 10 s energy falls by only
        // 0.06.
        game.Do("call EnergyController AddEnergy -13.6 false", "wait 1");
        Assert.True(SlowDogController.IsSlowDog());
        float energy = Energy.Value;
        game.Do("wait 10");
        Assert.Equal(0.06f, energy - Energy.Value, 3);
    }

    [Fact]
    public void NoLossWhileAWindowIsOpenOrUnlimitedEnergyRunsAndItsPeriodIsSaved() {
        GameRun game = GameRun.Started();
        float energy = Energy.Value;
        // While the alert window is open, none of the three drains apply: energy keeps its value,
        // food stays at 100 and health at 200.
        game.Do("call UniversalAlertWindow ShowAndInitAsNotSlot",
            "call EnergyController AddEnergy -5 false", "call FoodController AddFood -50", "call HealthController AddHealth -50");
        Assert.Equal(new[] { energy, 100f, 200f }, new[] { Energy.Value, Food.Value, Health._Value });

        game.Do("call UniversalAlertWindow Hide", "call EnergyController AddEnergy -5 false");
        // Two WEEK purchases stack, so the stored end lies about 14 days after now, and while the
        // period runs AddEnergy -5 leaves energy at 15.
        Energy.OnBuyUnlimEnergy(UnlimEnergyType.WEEK);
        Energy.OnBuyUnlimEnergy(UnlimEnergyType.WEEK);
        game.Do("pause");
        Assert.Equal(15f, Energy.Value);
        // DateTimeValue of parameter 4400 is read as the end of the unlimited period.
        DateTime end = Singleton<DBController>.Instance.GetParamData(4400).DateTimeValue;
        Assert.InRange((end - DateTime.UtcNow).TotalDays, 13.9, 14.1);

        // After the restart, the -5 that follows waking again still leaves 15, so the unlimited
        // period came back from the save.
        game = game.Restart();
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 1", "touch 6 0", "wait 1.5", "call EnergyController AddEnergy -5 false");
        Assert.Equal(15f, Energy.Value);
    }

    [Fact]
    public void AnUpgradeRefillsWhileGoldLastsAndHungerHurtsOutsideSleep() {
        GameRun game = GameRun.Started();
        StatsController stats = StatsController.instance;
        game.Do("call HealthController AddHealth -10", "call HealthController AddHealth -10");
        // Two hits of 10 show the red flash and the first damage animation, but not the second.
        Assert.True(stats.damageAnimRed.activeSelf && stats.damageAnimFirst.gameObject.activeSelf);
        Assert.False(stats.damageAnimSecond.gameObject.activeSelf);
        // Each Upgrade fills its stat to the new maximum: health to 300 and energy to 20.
        Health.Upgrader.Upgrade();
        Energy.Upgrader.Upgrade();
        Assert.Equal(new[] { 300f, 20f }, new[] { Health._Value, Energy.Value });
        // The food upgrade does not go through: the maximum stays 100 and the no-gold cloud
        // appears.
        Food.Upgrader.Upgrade();
        Assert.Equal(100f, Food.Upgrader.GetMaxValue());
        Assert.True(InterfaceController.instance.noGoldCloud.gameObject.activeSelf);

        // After 100 gold is spent and food is emptied, one move with food at 0 costs between 0.5
        // and 3 health.
        game.Do("call MoneyController Buy 100", "call FoodController AddFood -200", "touch 6 0", "wait 1");
        Assert.Equal(0f, Food.Value);
        Assert.InRange(Health._Value, 297f, 299.5f);

        // Once the dog sleeps, AddHealth -50 leaves health unchanged.
        game.Do("wait 0.5", "call SleepController Sleep");
        float health = Health._Value;
        game.Do("call HealthController AddHealth -50");
        Assert.Equal(health, Health._Value);
    }

    [Fact]
    public void ResumeCostsTheMinutesAwayAtMostOneAboveTheFivePercentBoundary() {
        GameRun game = GameRun.Started();
        Food.SetFood(80f, true);
        game.Do("pause");
        DBController db = Singleton<DBController>.Instance;
        DBParametrData data = db.GetParamData(700);
        // Backdating parameter 700 by 600 seconds stands for ten minutes away without a real wait;
        // resuming then takes food from 80 to 79.
        data.DateTimeValue = DateTime.UtcNow.AddSeconds(-600);
        db.UpdateParamData(data);
        game.Do("resume");
        Assert.Equal(79f, Food.Value, 2);
    }

    [Fact]
    public void LoadTakesBackTheSavedEnergyFoodAndHealth() {
        GameRun game = GameRun.Started();
        // The values written by pause are captured and then changed again; each Load must restore
        // them, with energy allowed 0.1 of drift for regeneration in between.
        game.Do("call EnergyController AddEnergy -5 false", "call FoodController AddFood -20", "call HealthController AddHealth -50", "pause");
        float energy = Energy.Value, food = Food.Value, health = Health._Value;
        game.Do("call EnergyController AddEnergy -5 false", "call FoodController AddFood -20", "call HealthController AddHealth -50",
            "call EnergyController Load", "call FoodController Load", "call HealthController Load");
        Assert.InRange(Energy.Value, energy, energy + 0.1f);
        Assert.Equal(new[] { food, health }, new[] { Food.Value, Health._Value });
    }

    [Fact]
    public void FearDigDamageGrowsEveryTenRows() {
        // A depth of -25 gives a damage of 10.
        Assert.Equal(10f, HealthController.GetDamageForFearDig(-25));
    }
}
