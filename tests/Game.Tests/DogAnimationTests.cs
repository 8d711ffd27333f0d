/*
 * Checks the dog's animator: only one of its skeletons (Base, Fear, Sleep, Eat) is active at a
 * time, each animation picks its own skeleton, and the facing survives changes of animation. Shown
 * lists the active skeleton objects by name, so a single name proves the others are off. The tests
 * also follow end callbacks, the jetpack particles, the three parts of the Pi animation and the
 * achievement it counts, and how wear items fill or empty skeleton slots, including on death.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DogAnimationTests {
    private static DogAnimator Anim => DogBehaviour.instance.dogAnimator;

    /// <summary>
    /// Joins the names of the active skeleton objects in a fixed order; two names would mean two
    /// skeletons showing at once.
    /// </summary>
    private static string Shown() {
        return string.Join(",", new[] { Anim.baseAnimations, Anim.fearAnimations, Anim.sleepAnimations, Anim.eatAnimations }
            .Where(s => s.gameObject.activeSelf).Select(s => s.name));
    }

    [Fact]
    public void DogStandsRunsSleepsAndWakesOnOneSkeletonAtATimeKeepingItsFacing() {
        GameRun game = GameRun.Started();
        Assert.Equal(("Base", "Idle"), (Shown(), Anim.GetCurrentAnimation()));

        game.Do("call SleepController Sleep", "call FrameTutorialWindow Hide", "wait 1");
        Assert.Equal(("Sleep", "SleepIdle"), (Shown(), Anim.GetCurrentAnimation()));
        // The sprite under the sleep skeleton must change within 0.07 s, so its frames advance
        // while the dog sleeps.
        Sprite zzz = Anim.sleepAnimations.GetComponentInChildren<SpriteRenderer>().sprite;
        game.Do("wait 0.07");
        Assert.NotEqual(zzz, Anim.sleepAnimations.GetComponentInChildren<SpriteRenderer>().sprite);
        game.Do("call SleepController WakeUp", "wait 0.2");
        Assert.Equal(("Base", "Idle"), (Shown(), Anim.GetCurrentAnimation()));

        // The touch starts a run with the skeleton flipped; after 2 s the dog stands at x 5 to two
        // decimals, and the idle keeps the flip.
        game.Do("touch 5 1", "wait 0.1");
        Assert.Equal(("Run", true), (Anim.GetCurrentAnimation(), Anim.FlippedNow()));
        game.Do("call FrameTutorialWindow Hide", "wait 2");
        Assert.Equal(5f, DogBehaviour.instance.transform.position.x, 2);
        Assert.Equal(("Idle", true), (Anim.GetCurrentAnimation(), Anim.baseAnimations.skeleton.flipX));
    }

    [Fact]
    public void TheFirstIdleAfterTheStartSwitchesToTheSmellIdleWhenABoxComesNear() {
        GameRun game = GameRun.Started();
        Assert.Equal("Idle", Anim.GetCurrentAnimation());
        // A box moved near the dog during the first idle after the start switches it to IdleSmell
        // within 2.5 s.
        game.Do("move World/Boxes/Box 6 -1.5", "wait 2.5");
        Assert.Equal("IdleSmell", Anim.GetCurrentAnimation());
    }

    [Fact]
    public void SkeletonsFollowAnimationsEndCallbackFiresJetpackPlaysOnFacingSideAndWearsSetSlots() {
        GameRun game = GameRun.Started();
        // Each animation must activate its own skeleton; Dig plays on Base.
        foreach (var (anim, skeleton) in new[] { (DogAnimations.EatIdle, "Eat"), (DogAnimations.FearIdle, "Fear"), (DogAnimations.Dig, "Base") }) {
            Anim.ShowAnimation(anim, false);
            Assert.Equal((skeleton, anim.ToString()), (Shown(), Anim.GetCurrentAnimation()));
        }
        DogAnimations ended = DogAnimations.None;
        // The callback receives the animation that ended; DigDown ends within 0.7 s.
        Anim.ShowAnimation(DogAnimations.DigDown, a => ended = a, false, false);
        game.Do("wait 0.7");
        Assert.Equal(DogAnimations.DigDown, ended);

        // The jetpack emits on one side only, a flip moves it to the other side, and an idle stops
        // both.
        Anim.ShowAnimation(DogAnimations.JetPack, false, true);
        Assert.Equal((true, false), (Anim.jetPackJoyRideLeft.particles.emit, Anim.jetPackJoyRideRight.particles.emit));
        Anim.Flip();
        Assert.Equal((false, true), (Anim.jetPackJoyRideLeft.particles.emit, Anim.jetPackJoyRideRight.particles.emit));
        Anim.ShowAnimation(DogAnimations.Idle, true);
        Assert.Equal((false, false), (Anim.jetPackJoyRideLeft.particles.emit, Anim.jetPackJoyRideRight.particles.emit));

        WearController wears = Singleton<WearController>.Instance;
        string cap = wears.wears[0].guid;
        Assert.Null(Anim.baseAnimations.skeleton.FindSlot("hat").attachment);
        // Putting on an item that is not owned leaves it NotOwned; only after Buy does PutOn set
        // the cap on the hat slot.
        wears.PutOn(cap);
        Assert.Equal(WearState.NotOwned, wears.GetState(cap));
        wears.Buy(cap);
        wears.PutOn(cap);
        Assert.Equal("cap", Anim.baseAnimations.skeleton.FindSlot("hat").attachment?.Name);
        wears.TakeOff(cap);
        Assert.Null(Anim.baseAnimations.skeleton.FindSlot("hat").attachment);
        string glasses = wears.wears[1].guid;
        // disableIfUsing empties the named slot on the other skeletons too: the sleep skeleton's
        // paw is hidden while the glasses are on and comes back after TakeOff.
        wears.wears[1].disableIfUsing = new[] { "Thor_png/Paw" };
        wears.Buy(glasses);
        wears.PutOn(glasses);
        Anim.ShowAnimation(DogAnimations.SleepIdle, true);
        Assert.Null(Anim.sleepAnimations.skeleton.FindSlot("Thor_png/Paw").attachment);
        wears.TakeOff(glasses);
        Assert.Equal("Thor_png/Paw", Anim.sleepAnimations.skeleton.FindSlot("Thor_png/Paw").attachment?.Name);
    }

    [Fact]
    public void PiPlaysInThreePartsAroundPiIdleThenCallsBack() {
        GameRun game = GameRun.Started();
        DogAnimations ended = DogAnimations.None;
        // Pi plays in parts: Pi_idle by 1.2 s, Pi again by 2.3 s, and the callback by 3.5 s.
        Anim.ShowAnimation(DogAnimations.Pi, a => ended = a, false, false);
        game.Do("wait 1.2");
        Assert.Equal("Pi_idle", Anim.GetCurrentAnimation());
        game.Do("wait 1.1");
        Assert.Equal("Pi", Anim.GetCurrentAnimation());
        game.Do("wait 1.2");
        Assert.Equal(DogAnimations.Pi, ended);
    }

    [Fact]
    public void PiInTheBushCountsOnceKeepsTheFacingAndAPiQueuedAfterItCountsAgain() {
        GameRun game = GameRun.Started();
        // At 2,1 the dog stands in the bush: one Pi raises PEE_ON_TREE to 1 and flipX stays true.
        game.Do("move Dog 2 1", "wait 0.1");
        Anim.ShowAnimation(DogAnimations.Pi, true, false);
        game.Do("wait 3.5");
        Assert.Equal((1f, true), (AchievementsController.instance.GetProgress("PEE_ON_TREE").progress, Anim.baseAnimations.skeleton.flipX));
        // As OnComplete plays a Pi that the idle switcher queued.
        Anim.baseAnimations.AnimationName = "Pi";
        Assert.Equal(2f, AchievementsController.instance.GetProgress("PEE_ON_TREE").progress);
    }

    [Fact]
    public void DeathKeepsTheCapInItsDeathSlotAndTwoItemsHidingOneSlotGiveItBackWhenBothAreOff() {
        GameRun game = GameRun.Started();
        WearController wears = Singleton<WearController>.Instance;
        foreach (WearBehaviour wear in wears.wears) {
            // Every item hides the paw, so it stays hidden until the last of them is taken off.
            wear.disableIfUsing = new[] { "Thor_png/Paw" };
            wears.Buy(wear.guid);
            wears.PutOn(wear.guid);
        }
        wears.TakeOff(wears.wears[0].guid);
        Assert.Null(Anim.baseAnimations.skeleton.FindSlot("Thor_png/Paw").attachment);
        wears.TakeOff(wears.wears[1].guid);
        Assert.Equal("Thor_png/Paw", Anim.baseAnimations.skeleton.FindSlot("Thor_png/Paw").attachment?.Name);

        // With enableOnDeath and a deathAttachSlot, death moves the cap from the hat slot to the
        // added deadHat slot.
        wears.wears[0].enableOnDeath = true;
        wears.wears[0].deathAttachSlot = "deadHat";
        Anim.baseAnimations.AddSlot("deadHat", null, "cap");
        wears.PutOn(wears.wears[0].guid);
        game.Do("call HealthController AddHealth -1000", "wait 0.5");
        Assert.Equal("Death", Anim.GetCurrentAnimation());
        Assert.Equal((null, "cap"), (Anim.baseAnimations.skeleton.FindSlot("hat").attachment?.Name, Anim.baseAnimations.skeleton.FindSlot("deadHat").attachment?.Name));
    }
}
