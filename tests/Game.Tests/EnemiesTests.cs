/*
 * Drives a started game through GameRun command strings and checks the slug enemy: how it wakes,
 * follows, bites, is saved awake, dies for good, sleeps after the dog dies, picks its mood near a
 * torch, and is skipped by a partial save. Before a restart the tests reach enemies by scene path.
 * After a restart they use Enemy, which looks them up by clone name. InView adds the steps that
 * close the enemies tutorial page, so the later waits run with time moving again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemiesTests {
    private static EnemiesController Enemies => Singleton<EnemiesController>.Instance;
    /// <summary>
    /// The match includes the "(" after the name, so "Slug" finds "Slug(Clone)" but not
    /// "FlyingSlug(Clone)". First throws when no enemy matches.
    /// </summary>
    private static EnemyBehaviour Enemy(string name) => (EnemyBehaviour)Enemies.Enemies.First(e => e.name.StartsWith(name + "("));
    // The camera follows the dog: the first enemy in view opens the enemies page, closed here while time stands still.
    private static string[] InView(params string[] lines) => lines.Concat(new[] { "wait 0.1", "call FrameTutorialWindow Hide", "wait 0.5" }).ToArray();

    [Fact]
    public void SlugWakesFollowsBitesIsSavedAwakeAndOnceKilledStaysGone() {
        GameRun game = GameRun.Started();
        EnemyBehaviour slug = EngineHost.Find("World/Enemies/Slug").GetComponent<EnemyBehaviour>();
        game.Do(InView("move Dog 20 -10"));
        game.Do("wait 0.5");
        // Half a second after the dog comes close, the slug is only WakingUp. The test finishes
        // waking by calling WakeUp directly.
        Assert.Equal(EnemyState.WakingUp, slug.state);
        game.Do("call World/Enemies/Slug WakeUp", "wait 5.5");
        Assert.Equal(EnemyState.GoOut, slug.state);
        // Health is checked within a band rather than exactly, because the number of bites in 5.5
        // seconds depends on frame timing.
        Assert.InRange(Singleton<HealthController>.Instance._Value, 139f, 146f);

        game.Do("pause");
        game = game.Restart();
        game.Do("wait 1");
        // After the restart the slug is a spawned clone, so the reference taken from the scene
        // path is replaced.
        slug = Enemy("Slug");
        Assert.NotEqual(EnemyState.Sleep, slug.state);
        Assert.True(slug.animator.animation.gameObject.activeSelf);
        // The slug loaded from the save must be awake, show its animation object, and sit above y
        // -11.5.
        Assert.True(slug.transform.position.y > -11.5f);
        // Damage adds up across calls. After -1 both the slug and the flying slug are still
        // listed. After a total of -4 only the flying slug is left.
        slug.AddHealth(-1f);
        Assert.Equal(2, Enemies.Enemies.Count);
        slug.AddHealth(-2f);
        slug.AddHealth(-1f);
        Assert.Equal(new[] { "FlyingSlug(Clone)" }, Enemies.Enemies.Select(e => e.name));
        game.Do("pause");
        // A second restart checks that the killed slug is not loaded back from the save, while the
        // flying slug returns asleep.
        game = game.Restart();
        game.Do("wait 0.1");
        Assert.Equal(new[] { "FlyingSlug(Clone)" }, Enemies.Enemies.Select(e => e.name));
        Assert.Equal(EnemyState.Sleep, Enemy("FlyingSlug").state);
    }

    [Fact]
    public void DogDeathSendsAwakeEnemiesBackToSleepAndTheyDoNotWakeWhileItIsDead() {
        GameRun game = GameRun.Started();
        EnemyBehaviour slug = EngineHost.Find("World/Enemies/Slug").GetComponent<EnemyBehaviour>();
        game.Do(InView("move Dog 20 -10"));
        // Three seconds near the dog bring the slug to Follow without any direct WakeUp call.
        game.Do("wait 3");
        Assert.Equal(EnemyState.Follow, slug.state);
        // Health -1000 kills the dog. The WakeUp sent two seconds later must not wake the slug
        // while the dog is dead.
        game.Do("call HealthController AddHealth -1000", "wait 2", "call World/Enemies/Slug WakeUp", "wait 1");
        Assert.Equal(EnemyState.Sleep, slug.state);
        Assert.False(slug.animator.animation.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(20f, -12f, "CrawlingHead2", true)]
    [InlineData(26f, -28f, "CrawlingHead1", false)]
    public void AwakeEnemyTurnsAggressiveAwayFromATorchAndKeepsPassiveAndStillNearOne(float x, float y, string head, bool moved) {
        GameRun game = GameRun.Started();
        EnemyBehaviour slug = EngineHost.Find("World/Enemies/Slug").GetComponent<EnemyBehaviour>();
        // The slug is placed at the row's spot and the dog two units above it. Per the test name,
        // the first row is away from a torch and the second is near one.
        game.Do(InView($"move World/Enemies/Slug {x} {y}", $"move Dog {x} {y + 2}"));
        game.Do("wait 2.7");
        Assert.Equal(EnemyState.Follow, slug.state);
        // Track 1 of the animation state holds the head animation, and the head animation is what
        // distinguishes the two moods.
        Assert.Equal(head, slug.animator.animation.state.GetCurrent(1).Animation.Name);
        // Only the aggressive slug climbs toward the dog above it, so its y ends higher than where
        // it started.
        Assert.Equal(moved, slug.transform.position.y > y);
    }

    [Fact]
    public void AMoodAskedForWhileDiggingIsShownOnceTheDigEnds() {
        GameRun game = GameRun.Started();
        EnemyBehaviour slug = EngineHost.Find("World/Enemies/Slug").GetComponent<EnemyBehaviour>();
        game.Do(InView("move Dog 20 -10"));
        // Polls every 0.1 seconds, for at most 60 steps (six seconds), until the slug digs. If it
        // never digs, the loop simply ends and the asserts below decide the result.
        for (int i = 0; i < 60 && slug.state != EnemyState.Dig; i++) {
            game.Do("wait 0.1");
        }
        // The mood is requested during the dig. After 1.6 seconds the dig must be over and the
        // head must show one of the two accepted animations.
        game.Do("call World/Enemies/Slug BecomePassive", "wait 1.6");
        Assert.NotEqual(EnemyState.Dig, slug.state);
        Assert.Contains(slug.animator.animation.state.GetCurrent(1).Animation.Name, new[] { "Head(2-1)", "CrawlingHead1" });
    }

    [Fact]
    public void FirstSightOfAnEnemyShowsTheEnemiesTutorialOnce() {
        GameRun game = GameRun.Started();
        FrameTutorialController tutorials = Singleton<FrameTutorialController>.Instance;
        Assert.True(tutorials.CanShowTutorial(FrameTutorialTypes.ENEMIES));
        // Without the InView steps the enemies page stays open, so it can be checked together with
        // the stopped time scale.
        game.Do("move Dog 20 -10", "wait 0.1");
        Assert.True(tutorials.window.gameObject.activeSelf);
        Assert.False(tutorials.CanShowTutorial(FrameTutorialTypes.ENEMIES));
        Assert.Equal(0f, Time.timeScale);
    }

    [Theory]
    [InlineData(false, -12f)]
    [InlineData(true, -5f)]
    public void PartialSaveSkipsAnEnemyThatSleepsAndSlept(bool full, float savedY) {
        GameRun game = new GameRun();
        // A fresh run moves the slug to y -5 before saving. A partial save keeps the earlier
        // stored y of -12 for a slug that sleeps and slept. A full save writes -5.
        game.Do("wait 3", "move World/Enemies/Slug 20 -5", "call World/Enemies NewSave " + full);
        // Single fails if the save holds no slug entry or more than one.
        DBDataEnemy stored = Singleton<DBController>.Instance.GetObjects<DBDataEnemy>().ToList().Single(d => d.Type == EnemiesTypes.Slug);
        Assert.Equal(savedY, stored.PositionY);
    }
}
