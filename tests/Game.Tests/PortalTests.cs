/*
 * Tests building the portal. The dog digs buried parts with Dig and carries them to the portal at
 * x 44, where a progress bar fills and the parts are placed; the first part and the full set each
 * show comics. Part state is read from the active flags of World/Portal objects. Pause and Restart
 * show that placed parts and the full portal are saved. Every test begins past the opening comics
 * of a new run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PortalTests {
    // Walks to x on the surface, digs down to the part buried at (x, -1) and waits for its flight
    // to the bag; the frame tutorial that the first dig opens is closed.
    private static string[] Dig(int x, int walk) {
        // The walk wait grows with the distance from the previous spot: 18 s for the first trip to
        // 38, 4 s for a two-column hop and 6 s for four columns.
        return new[] {
            "touch " + x + " 1", "wait " + walk, "touch " + x + " 0", "wait 1.5", "call FrameTutorialWindow Hide", "wait 2",
            "touch " + x + " -1", "wait 9"
        };
    }

    private static bool Active(string path) {
        return EngineHost.Find(path).activeSelf;
    }

    private static bool[] OnGround() {
        // One flag for each of Part0 to Part4; a flag is true once that part stands at the portal.
        return Enumerable.Range(0, 5).Select(i => Active("World/Portal/Part" + i)).ToArray();
    }

    [Fact]
    public void DugPartsArePlacedAfterTheFirstComicsAndComeBackAfterRestart() {
        GameRun game = new GameRun();
        game.Do(GameRun.PastStartComics);
        // Digs at 38 and 40 put two parts in the bag.
        game.Do(Dig(38, 18));
        game.Do(Dig(40, 4));
        Assert.True(Active("World/Portal/Sticker"));

        // The bar fills at the portal; the first part ever shows its comics and stops there.
        string screen = game.Do("touch 44 1", "wait 9", "show");
        Assert.Contains("Canvas/Comics/Comics3(Clone)/SubText: Comics.3.1", screen);
        // While the first comics shows, no part stands yet and the sticker stays.
        Assert.Equal(new[] { false, false, false, false, false }, OnGround());
        Assert.True(Active("World/Portal/Sticker"));

        // Two more taps close the comics and let the bar finish: parts 0 and 1 stand, the sticker
        // gives way to the cloud, and the comics_3 key records that the comics was seen.
        game.Do("touch 44 1", "wait 2", "touch 44 1", "wait 3");
        Assert.Equal(new[] { true, true, false, false, false }, OnGround());
        Assert.False(Active("World/Portal/Sticker"));
        Assert.True(Active("World/Portal/Cloud"));
        Assert.Equal("Happy", PortalController.instance.man.anim.AnimationName);
        Assert.True(PlayerPrefs.HasKey("comics_3"));

        game.Do("pause");
        game = game.Restart();
        game.Do("wait 3");
        Assert.Equal(new[] { true, true, false, false, false }, OnGround());
        Assert.False(Active("World/Portal/Sticker"));
        // After the restart the bag is empty, so the placed parts are not delivered a second time.
        Assert.False(PortalController.instance.IsHavePartsInBag());
        // The parts taken are not lying in the field again.
        Assert.Equal(3, Singleton<ItemsController>.Instance.Items.Count(i => i != null && i.isPortalItem));
    }

    [Fact]
    public void TheBarNeedsPartsInTheBagAndLeavingBeforeItFillsPlacesNothing() {
        GameRun game = new GameRun();
        game.Do(GameRun.PastStartComics);
        // With an empty bag, 20 s at the portal never shows the bar.
        game.Do("touch 44 1", "wait 20", "call FrameTutorialWindow Hide", "wait 3");
        Assert.False(Active("World/Portal/ProgressBar"));

        game.Do(Dig(40, 4));
        game.Do("move Dog 44 1", "wait 0.5");
        Assert.True(Active("World/Portal/ProgressBar"));
        // Walking to x 47 before the bar fills hides it, starts no comics and keeps the part in
        // the bag.
        game.Do("move Dog 47 1", "wait 3");
        Assert.False(Active("World/Portal/ProgressBar"));
        Assert.Null(ComicsController.instance.comics);
        Assert.True(PortalController.instance.IsHavePartsInBag());

        // Coming back with the part fills the bar again, and this time a UniversalComics starts.
        game.Do("move Dog 44 1", "wait 3");
        Assert.NotNull(ComicsController.instance.comics as Assets.Scripts.UniversalComics);
    }

    [Fact]
    public void AllPartsShowTheFinalComicsOnceThenTheFullPortalAlsoAfterRestart() {
        GameRun game = new GameRun();
        game.Do(GameRun.PastStartComics);
        game.Do(Dig(38, 18));
        // The walk from 40 to 36 covers four columns and gets 6 s; each of the other hops covers
        // two columns and gets 4 s.
        foreach (int x in new[] { 40, 36, 34, 32 }) {
            game.Do(Dig(x, x == 36 ? 6 : 4));
        }
        // Skipping the first-part comics lets all five parts stand; Comics5 then starts and the
        // full portal waits until it ends.
        game.Do("move Dog 44 1", "wait 3", "call Canvas/Comics/Comics3(Clone)/Skip OnPointerClick", "wait 2");
        Assert.Equal(Enumerable.Repeat(true, 5), OnGround());
        Assert.Equal("Comics5(Clone)", ComicsController.instance.comics.name);
        Assert.False(Active("World/Portal/FullPortal"));

        // Skipping Comics5 ends the comics and swaps the unfinished portal and the cloud for the
        // full portal and its effect.
        game.Do("call Canvas/Comics/Comics5(Clone)/Skip OnPointerClick", "wait 2");
        Assert.Null(ComicsController.instance.comics);
        Assert.True(Active("World/Portal/FullPortal") && Active("World/Portal/FullEffect1"));
        Assert.False(Active("World/Portal/NotFullPortal") || Active("World/Portal/Cloud"));

        game.Do("pause");
        game = game.Restart();
        game.Do("wait 3");
        Assert.True(Active("World/Portal/FullPortal"));
        Assert.Equal(Enumerable.Repeat(true, 5), OnGround());
    }
}
