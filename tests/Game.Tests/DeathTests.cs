/*
 * Checks the dog's death and revival: dying hides the body and starts a three-hour countdown at
 * the kennel, and revival comes either from the countdown's end or from InstantRessurect. That
 * revival is free the first time or in the last five minutes, and otherwise costs crystals or
 * opens the shop. Private fields of DeathContoller are read and written by reflection so that a
 * test can place itself at any point of the countdown. The Dead helper builds such a state; each
 * test then resumes, revives and reads the screen, the singletons and the dog's animator.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DeathTests {
    private static DeathContoller Death => Singleton<DeathContoller>.Instance;
    private static DogAnimator Anim => DogBehaviour.instance.dogAnimator;
    private static bool BodyShown => Singleton<PlayerController>.Instance.body.activeSelf;

    /// <summary>
    /// Writes a private DeathContoller field by name; if the field is renamed, GetField returns
    /// null and this line throws.
    /// </summary>
    private static void Set(string field, object value) {
        typeof(DeathContoller).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Death, value);
    }

    private static DBParametrData PaidData =>
        (DBParametrData)typeof(DeathContoller).GetField("isDeathData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Death);

    /// <summary>The dog dies; then, as a save would hold, the free revival is used, `paid` revivals were paid and `secondsLeft` remain.</summary>
    private static GameRun Dead(int secondsLeft, int paid, params string[] before) {
        GameRun game = GameRun.Started();
        game.Do(before);
        game.Do("call HealthController AddHealth -1000", "wait 0.5");
        // respData is replaced and isDeathData's IntValue is set to paid, so the run starts from
        // the chosen revival state.
        Set("respData", new DBParametrData(3000));
        PaidData.IntValue = paid;
        // The extra 0.4 s keeps the shown seconds at secondsLeft for a moment: 75 gives 75.4 s,
        // shown as 01:15.
        Set("ResTime", DateTime.UtcNow.AddSeconds(secondsLeft + 0.4));
        return game;
    }

    [Fact]
    public void DyingCountsDownThreeHoursTheFirstRevivalIsFreeAndARestartResumesTheCountdown() {
        GameRun game = new GameRun();
        // About four seconds after the death, 10800 − 4 = 10796 s remain, shown as 2:59:56, which
        // matches the prefix 2:59:5.
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 1", "call HealthController AddHealth -1000", "wait 4");
        Assert.False(Death.IsAlive);
        Assert.False(BodyShown);
        string first = game.Do("show");
        Assert.Contains("World/Kennel/RespawnTimer/Time: 2:59:5", first);
        Assert.Contains("World/Kennel/RespawnButton/Cost: UI.Sticker6", first);
        // Three seconds later the time still starts with 2:59:5 (about 2:59:53), but the screen
        // differs, so the countdown is running.
        string later = game.Do("wait 3", "show");
        Assert.Contains("World/Kennel/RespawnTimer/Time: 2:59:5", later);
        Assert.NotEqual(first, later);

        // The first revival is free: crystals stay at 0 and health is back at 200.
        string revived = game.Do("call DeathContoller InstantRessurect", "wait 1", "show");
        Assert.True(Death.IsAlive);
        Assert.True(BodyShown);
        Assert.Contains("Canvas/StatsLog/Health: 200", revived);
        Assert.Contains("Canvas/TopPanel/Crystals: 0", revived);
        Assert.DoesNotContain("RespawnTimer/Time", revived);

        // The free revival is spent: the next death shows a price.
        Assert.Contains("World/Kennel/RespawnButton/Cost: 3", game.Do("call HealthController AddHealth -1000", "wait 4", "show"));
        // After the restart the countdown resumes from the saved death instead of the dog being
        // revived.
        game.Do("pause");
        GameRun again = game.Restart();
        string resumed = again.Do("wait 1", "show");
        Assert.False(Death.IsAlive);
        Assert.False(BodyShown);
        Assert.Contains("World/Kennel/RespawnTimer/Time: 2:59:", resumed);
        Assert.Contains("World/Kennel/RespawnButton/Cost: 3", resumed);
    }

    [Fact]
    public void CountdownUnderAnHourShowsMinutesAndSecondsAndTheLastFiveMinutesAreFree() {
        // 75 s left is under five minutes, so the button shows the free sticker even though two
        // revivals were paid.
        string screen = Dead(75, 2).Do("resume", "show");
        Assert.Contains("World/Kennel/RespawnTimer/Time: 01:15\n", screen.Replace("\r", ""));
        Assert.Contains("World/Kennel/RespawnButton/Cost: UI.Sticker6\n", screen.Replace("\r", ""));
    }

    /// <summary>
    /// Rows: three hours left with 2 crystals opens the shop and changes nothing; 5400 s with 7
    /// crystals revives for 7 − 4 = 3 crystals and raises paid from 1 to 2; 200 s revives for free,
    /// keeping crystals and paid.
    /// </summary>
    [Theory]
    [InlineData(10800, 0, 2, false, 2, 0)]
    [InlineData(5400, 1, 7, true, 4, 2)]
    [InlineData(200, 1, 0, true, 0, 1)]
    public void InstantRevivalIsPaidInCrystalsFreeNearTheEndOrOpensTheShop(int secondsLeft, int paid, int crystals, bool revived, int crystalsAfter, int paidAfter) {
        GameRun game = Dead(secondsLeft, paid, "call CrystalController AddCrystals " + crystals);
        game.Do("resume", "call DeathContoller InstantRessurect", "wait 1");
        Assert.Equal(revived, Death.IsAlive);
        Assert.Equal(crystalsAfter, Singleton<CrystalController>.Instance.Crystals);
        Assert.Equal(paidAfter, PaidData.IntValue);
        // The donation popup is open exactly when no revival happened.
        Assert.Equal(!revived, EngineHost.Find("DonatPopup").activeSelf);
    }

    [Fact]
    public void ADogUndergroundOnResumeGoesToTheKennelAndTheCountdownEndRevivesIt() {
        // The dog is moved below ground before it dies; on resume it is put at the spawn point,
        // still dead, and the 2 s countdown revives it within the 3 s wait.
        GameRun game = Dead(2, 0, "move Dog 6 -3");
        game.Do("resume");
        Assert.Equal(Singleton<PlayerController>.Instance.spawnPoint.position, Singleton<PlayerController>.Instance.transform.position);
        Assert.False(Death.IsAlive);
        string screen = game.Do("wait 3", "show");
        Assert.True(Death.IsAlive);
        Assert.True(BodyShown);
        Assert.Contains("Canvas/StatsLog/Health: 200", screen);
    }

    [Fact]
    public void ADogUndergroundOnResumeWhileItsCountdownRunsIsStillRevivedAtItsEnd() {
        GameRun game = Dead(60, 0);
        game.Do("wait 4", "move Dog 6 -3");
        // The end time is set 2.4 s ahead after the dog was put underground, so the countdown ends
        // during the 3 s wait after resume.
        Set("ResTime", DateTime.UtcNow.AddSeconds(2.4));
        game.Do("resume", "wait 3");
        Assert.True(Death.IsAlive);
    }

    [Fact]
    public void ADogDeadBeforeARestartIsRevivedWholeByTheButtonAndByTheCountdownEnd() {
        GameRun game = GameRun.Started();
        // Each pass kills the dog, restarts and revives it once, first with the kennel button and
        // then by resuming; game is replaced by each restart.
        foreach (string revival in new[] { "call World/Kennel/RespawnButton OnPointerClick", "resume" }) {
            game.Do("call HealthController AddHealth -1000", "wait 4", "pause");
            game = game.Restart();
            game.Do("wait 1");
            Assert.Equal(("Death", false), (Anim.GetCurrentAnimation(), BodyShown));
            Set("ResTime", DateTime.UtcNow.AddSeconds(1.4));
            string screen = game.Do(revival, "wait 1.2", "show");
            Assert.True(Death.IsAlive);
            Assert.Contains("Canvas/StatsLog/Health: 200", screen);
            // A whole revival plays Idle again and puts the ear attachment back on its slot.
            Assert.Equal(("Idle", "Thor_png/lEar"), (Anim.GetCurrentAnimation(), Anim.baseAnimations.skeleton.FindSlot("Thor_png/lEar").attachment?.Name));
        }
    }
}
