/*
 * Checks the world systems around the dog in long runs: birds, the LightController's light radius
 * as the dog moves, sleeps, reaches torches and dies, the byte encoding of numbers, the portal's
 * distance sound, food bowls and stone debris. Field reads private LightController instance fields
 * by reflection, and Rad returns lastRad through it. Most checks depend on where a move command
 * put the dog and on a short wait for the light to follow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests {
    private static object Field(string name) =>
        typeof(LightController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<LightController>.Instance);
    /// <summary>
    /// lastRad is private, so it is read through Field and cast to float.
    /// </summary>
    private static float Rad() => (float)Field("lastRad");

    [Fact]
    public void BirdsFlyAndLightFollowsDepthTorchesSleepAndDeath() {
        GameRun game = GameRun.Started();
        // After 20 s, between 3 and 7 active cloned birds fly, at least one under UnderTitle, and
        // all of them between x -1 and 58.
        game.Do("wait 20");
        GameBird[] birds = EngineHost.AllObjects.Select(o => o.GetComponent<GameBird>())
            .Where(b => b != null && b.gameObject.activeSelf && b.name.EndsWith("(Clone)")).ToArray();
        Assert.InRange(birds.Length, 3, 7);
        Assert.Contains(birds, b => b.transform.parent.name == "UnderTitle");
        Assert.All(birds, b => Assert.InRange(b.transform.position.x, -1f, 58f));
        // The view follows the dog: near the birds, one watched for 10 s counts.
        game.Do("move Dog 42 1", "wait 11");
        Assert.True(AchievementsController.instance.GetProgress("LOOK_FOR_BIRD").progress >= 1f);
        game.Do("move Dog 6 1", "wait 1");
        // The radius is 14.4 on the surface at x 6; further down it is 2.2 at depth -2 and 1 at
        // -30.
        Assert.Equal(14.4f, Rad(), 1);
        LightController light = Singleton<LightController>.Instance;
        game.Do("call SleepController Sleep", "wait 3");
        Assert.True(light.sleeplightGO.activeSelf);
        // Sleep turns the sleep light on with a radius of 0.5 to 0.6, and WakeUp turns it off
        // within 4 s.
        Assert.InRange(light.sleepRad, 0.5f, 0.6f);
        game.Do("call SleepController WakeUp", "wait 4");
        Assert.False(light.sleeplightGO.activeSelf);

        game.Do("move Dog 26 -2", "wait 3");
        Assert.Equal(2.2f, Rad(), 1);
        // The flying slug comes into view: the enemies page is closed.
        game.Do("move Dog 26 -30", "wait 0.1", "call FrameTutorialWindow Hide", "wait 3.5");
        Assert.Equal(1f, Rad(), 1);

        // A second torch beside the dog at depth -30 makes two visible lights after the next
        // frame.
        GameObject second = new GameObject("Torch2");
        second.transform.position = new Vector3(27.5f, -30.25f, 0f);
        second.AddComponent<LighterBehaviour>();
        game.Do("wait 0.1");
        Assert.Equal(2, ((List<LighterBehaviour>)Field("visibleLights")).Count);
        // The torches' texture of a frame is destroyed when the next frame makes its own.
        Texture2D lights = (Texture2D)Field("lightsTexture");
        // UnityEngine.Object converts to false once destroyed, so !lights shows that the old
        // texture is gone while a new one exists.
        Assert.True(lights);
        game.Do("wait 0.1");
        Assert.True(!lights && (Texture2D)Field("lightsTexture"));
        // A torch counts as near at (29, -30) but not at (31.5, -30.25), where the enemy-light
        // check still applies; GetNearestFire finds Torch2 from (28, -30) and nothing from x 40.
        Assert.True(light.IsActiveTorchNearPlayer(new Vector2(29f, -30f)));
        Assert.False(light.IsActiveTorchNearPlayer(new Vector2(31.5f, -30.25f)));
        Assert.True(light.IsNearEnemyLight(new Vector3(31.5f, -30.25f, 0f)));
        Assert.Equal("Torch2", light.GetNearestFire(new Vector3(28f, -30f, 0f)).name);
        Assert.Null(light.GetNearestFire(new Vector3(40f, -30f, 0f)));

        // After death the UI light stays on and is off by 4.5 s later, with sleepRad near 2.
        game.Do("call DeathContoller Die", "call DeathContoller FinishDie", "wait 0.5");
        Assert.True(light.uilightGO.activeSelf);
        game.Do("wait 4");
        Assert.False(light.uilightGO.activeSelf);
        Assert.InRange(light.sleepRad, 1.9f, 2.1f);
    }

    [Fact]
    public void GetNextByteKeepsTwoDecimalDigitsAByte() {
        float rest;
        // From 12.3456 each call yields the next two decimal digits as one value, 34 and then 56,
        // and hands back the rest through the out parameter.
        Assert.Equal(34, LightController.GetNextByte(12.3456f, out rest));
        Assert.Equal(56, LightController.GetNextByte(rest, out rest));
    }

    [Fact]
    public void TorchBeyond255ThrowsAndSoundsBowlsAndDebrisFollowTheirRules() {
        GameRun game = GameRun.Started();
        // A torch at x 300 seen by a camera at x 290 encodes a number above 255, so UpdateLights
        // throws; the torch is then destroyed before the run goes on.
        GameObject far = new GameObject("FarTorch");
        far.transform.position = new Vector3(300f, 1f, 0f);
        Camera.main.transform.position = new Vector3(290f, 1f, -10f);
        far.AddComponent<LighterBehaviour>();
        Assert.Contains("Encoded number > 255", Record.Exception(() => Singleton<LightController>.Instance.UpdateLights()).Message);
        Object.Destroy(far);

        AudioSourceDistanceBeacon hum = EngineHost.Find("Portal").GetComponent<AudioSourceDistanceBeacon>();
        game.Do("move Dog 40 1", "wait 0.1");
        // The portal hum plays at half volume from x 40, falls to 0 at x 34.5 with the source
        // still enabled, and is disabled at x 30.
        Assert.Equal(0.5f, hum.source.volume, 1);
        game.Do("move Dog 34.5 1", "wait 0.1");
        Assert.Equal((0f, true), (hum.source.volume, hum.source.enabled));
        game.Do("move Dog 30 1", "wait 0.1");
        Assert.False(hum.source.enabled);

        BowlSpawner bowls = BowlSpawner.instance;
        // Two bowls spawn; 9.5 s later both remain and the first one's animator is paused at speed
        // 0, and 2 s after that it plays at speed 1.
        bowls.SpawnBowl(new Vector3(6f, 1f, 0f));
        bowls.SpawnBowl(new Vector3(8f, 1f, 0f));
        Animator first = bowls.transform.GetChild(0).GetComponent<Animator>();
        game.Do("wait 9.5");
        Assert.Equal((2, 0f), (bowls.transform.childCount, first.speed));
        game.Do("wait 2");
        Assert.Equal(1f, first.speed);
        game.Do("wait 1");
        // A third spawn 12.5 s in still leaves two bowls.
        bowls.SpawnBowl(new Vector3(9f, 1f, 0f));
        Assert.Equal(2, bowls.transform.childCount);

        // The stone parts stay fully opaque for 2.9 s, are between 0.3 and 0.7 alpha at 3.5 s, and
        // after pause and resume the debris object is gone.
        Singleton<StonesController>.Instance.CreateStoneParts(new Vector3(6f, -3f, 0f));
        DropStonePartsBehaviour debris = Object.FindObjectsOfType<DropStonePartsBehaviour>().Single(d => d.gameObject.activeSelf);
        game.Do("wait 2.9");
        Assert.Equal(1f, debris.partSr[0].color.a);
        game.Do("wait 0.6");
        Assert.InRange(debris.partSr[0].color.a, 0.3f, 0.7f);
        game.Do("pause", "resume", "wait 0.1");
        Assert.True(debris == null);
    }
}
