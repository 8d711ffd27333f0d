using System.Linq;
using UnityEngine;
using Xunit;

public class DogAnimationTests {
    private static DogAnimator Anim => DogBehaviour.instance.dogAnimator;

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
        Sprite zzz = Anim.sleepAnimations.GetComponentInChildren<SpriteRenderer>().sprite;
        game.Do("wait 0.07");
        Assert.NotEqual(zzz, Anim.sleepAnimations.GetComponentInChildren<SpriteRenderer>().sprite);
        game.Do("call SleepController WakeUp", "wait 0.2");
        Assert.Equal(("Base", "Idle"), (Shown(), Anim.GetCurrentAnimation()));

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
        game.Do("move World/Boxes/Box 6 -1.5", "wait 2.5");
        Assert.Equal("IdleSmell", Anim.GetCurrentAnimation());
    }

    [Fact]
    public void SkeletonsFollowAnimationsEndCallbackFiresJetpackPlaysOnFacingSideAndWearsSetSlots() {
        GameRun game = GameRun.Started();
        foreach (var (anim, skeleton) in new[] { (DogAnimations.EatIdle, "Eat"), (DogAnimations.FearIdle, "Fear"), (DogAnimations.Dig, "Base") }) {
            Anim.ShowAnimation(anim, false);
            Assert.Equal((skeleton, anim.ToString()), (Shown(), Anim.GetCurrentAnimation()));
        }
        DogAnimations ended = DogAnimations.None;
        Anim.ShowAnimation(DogAnimations.DigDown, a => ended = a, false, false);
        game.Do("wait 0.7");
        Assert.Equal(DogAnimations.DigDown, ended);

        Anim.ShowAnimation(DogAnimations.JetPack, false, true);
        Assert.Equal((true, false), (Anim.jetPackJoyRideLeft.particles.emit, Anim.jetPackJoyRideRight.particles.emit));
        Anim.Flip();
        Assert.Equal((false, true), (Anim.jetPackJoyRideLeft.particles.emit, Anim.jetPackJoyRideRight.particles.emit));
        Anim.ShowAnimation(DogAnimations.Idle, true);
        Assert.Equal((false, false), (Anim.jetPackJoyRideLeft.particles.emit, Anim.jetPackJoyRideRight.particles.emit));

        WearController wears = Singleton<WearController>.Instance;
        string cap = wears.wears[0].guid;
        Assert.Null(Anim.baseAnimations.skeleton.FindSlot("hat").attachment);
        wears.PutOn(cap);
        Assert.Equal(WearState.NotOwned, wears.GetState(cap));
        wears.Buy(cap);
        wears.PutOn(cap);
        Assert.Equal("cap", Anim.baseAnimations.skeleton.FindSlot("hat").attachment?.Name);
        wears.TakeOff(cap);
        Assert.Null(Anim.baseAnimations.skeleton.FindSlot("hat").attachment);
        string glasses = wears.wears[1].guid;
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
        Anim.ShowAnimation(DogAnimations.Pi, a => ended = a, false, false);
        game.Do("wait 1.2");
        Assert.Equal("Pi_idle", Anim.GetCurrentAnimation());
        game.Do("wait 1.1");
        Assert.Equal("Pi", Anim.GetCurrentAnimation());
        game.Do("wait 1.2");
        Assert.Equal(DogAnimations.Pi, ended);
    }
}
