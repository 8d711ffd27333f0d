/*
 * Checks the in-game hint tutorials: their stored state per type through IngameTutorial.GetKey and
 * SetKey, the hint text and arrows they show, and how they interact with the frame tutorial
 * window, the comics, death and restart. PastFirstHints builds a started game where the opening
 * hints are already finished and the dog has walked, so the other tests start at the kennel and
 * stone hints. S and T are short aliases for the state and type enums.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = IngameTutorialState;
using T = IngameTutorialTypes;

public class IngameTutorialTests {
    private static GameObject Arrow(string name) {
        return EngineHost.Find("World/TutorialArrows/" + name);
    }

    /// <summary>A new game whose player has run (MOVE) and has the comics and the dig place behind him.</summary>
    private static GameRun PastFirstHints() {
        GameRun game = GameRun.Started();
        // The keys are set before the dog moves, so the walk below runs with these hints already
        // finished.
        IngameTutorial.SetKey(T.FIRST_COMICS, S.FINISHED);
        IngameTutorial.SetKey(T.GO_TO_DIG_PLACE, S.FINISHED);
        game.Do("touch 12 1", "wait 4");
        return game;
    }

    [Fact]
    public void NewGameRunsHintsInOrderHidesThemUnderFrameTutorialAndKeepsFinishedAfterRestart() {
        GameRun game = new GameRun();
        game.Do("wait 3");
        // On a new game the first hint is set but fully transparent while the frame tutorial
        // window covers it. Closing the window raises its alpha to 1.
        Text hint = IngameTutorial.instance.text.text;
        Assert.Equal("Tutorial.Message.1", hint.text);
        Assert.Equal(0f, hint.color.a);
        GameObject stickerArrow = InterfaceController.instance.stickerTutorialArrow.gameObject;
        Assert.True(stickerArrow.activeSelf);
        game.Do("call FrameTutorialWindow Hide", "wait 1");
        Assert.Equal(1f, hint.color.a);

        // Walking finishes MOVE, and finishing MOVE starts the comics.
        game.Do("touch 8 1", "wait 2");
        Assert.Equal(S.FINISHED, IngameTutorial.GetKey(T.MOVE));
        Assert.True(ComicsController.instance.IsComicsActive());
        // Six touch-and-wait pairs page through the comics until they close. Then hint 3 appears
        // with the dig place arrow.
        game.Do(Enumerable.Repeat(new[] { "touch 0 0", "wait 2" }, 6).SelectMany(l => l).ToArray());
        Assert.False(ComicsController.instance.IsComicsActive());
        Assert.Contains("Canvas/TutorialText: Tutorial.Message.3", game.Do("wait 1", "show"));
        Assert.True(Arrow("GO_TO_DIG_PLACE").activeSelf);
        // The screen arrow is parented to the dig place arrow it points at.
        Assert.Same(Arrow("GO_TO_DIG_PLACE"), IngameTutorial.instance.tutorialArrowForScreen.Parent);

        // Reaching the dig place finishes the hint, opens the DIG frame page, and hides both the
        // arrow and the hint text. FOOD has still not started.
        string screen = game.Do("touch 8 0", "wait 1", "show");
        Assert.Equal(S.FINISHED, IngameTutorial.GetKey(T.GO_TO_DIG_PLACE));
        Assert.Contains("FramePage(Clone)/Name: UI.FrameTutorial.Name.DIG", screen);
        Assert.False(Arrow("GO_TO_DIG_PLACE").activeSelf);
        Assert.False(hint.gameObject.activeSelf);
        Assert.Equal(S.NOT_STARTED, IngameTutorial.GetKey(T.FOOD));
        // Opening the quest sticker prints nothing, and it hides the sticker arrow.
        Assert.Equal("", game.Do("call QuestSticker OnOpen"));
        Assert.False(stickerArrow.activeSelf);

        // No pause precedes this restart. The finished hints must still be restored, with no hint
        // text, comics or sticker arrow.
        game = game.Restart();
        game.Do("wait 3");
        Assert.False(IngameTutorial.instance.text.gameObject.activeSelf);
        Assert.All(new[] { T.MOVE, T.FIRST_COMICS, T.GO_TO_DIG_PLACE }, t => Assert.Equal(S.FINISHED, IngameTutorial.GetKey(t)));
        Assert.False(ComicsController.instance.IsComicsActive());
        Assert.False(InterfaceController.instance.stickerTutorialArrow.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(12, 6, S.STARTED, S.SECOND_STAGE)]
    [InlineData(6, 12, S.SECOND_STAGE, S.STARTED)]
    public void KennelTutorialFollowsTheKennelAndDeathPutsItBack(int startX, int thenX, S first, S second) {
        GameRun game = PastFirstHints();
        // Lowering energy by 13 starts the SLEEP hint, shown as message 5.
        game.Do($"move Dog {startX} 1", "wait 0.5", "call EnergyController AddEnergy -13 false", "wait 1");
        Assert.Equal("Tutorial.Message.5", IngameTutorial.instance.text.text.text);
        Assert.Equal(first, IngameTutorial.GetKey(T.SLEEP));
        game.Do("call IngameTutorial OnLearnByButton", $"move Dog {thenX} 1", "wait 0.5");
        Assert.Equal(second, IngameTutorial.GetKey(T.SLEEP));
        bool inKennel = second == S.SECOND_STAGE;
        // The first-stage arrow shows outside the kennel and the second-stage arrow inside it,
        // never both.
        Assert.Equal(!inKennel, Arrow("SLEEP").activeSelf);
        Assert.Equal(inKennel, Arrow("SLEEPSecond").activeSelf);

        // Death undoes the SLEEP hint entirely: its state returns to NOT_STARTED, every arrow and
        // the text are hidden, and its PlayerPrefs key is removed.
        game.Do("call DeathContoller Die", "wait 2");
        Assert.Equal(S.NOT_STARTED, IngameTutorial.GetKey(T.SLEEP));
        Assert.False(Arrow("SLEEP").activeSelf || Arrow("SLEEPSecond").activeSelf);
        Assert.False(IngameTutorial.instance.tutorialArrowForScreen.gameObject.activeSelf);
        Assert.False(IngameTutorial.instance.text.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("SLEEP"));
    }

    [Fact]
    public void StoneStartsOnlyUndergroundBlocksTheDogUntilTheTutorialTntIsUsed() {
        GameRun game = PastFirstHints();
        // Above ground StartTutorial leaves STONE not started. The same call at y -2, underground,
        // starts it.
        IngameTutorial.StartTutorial(T.STONE);
        Assert.Equal(S.NOT_STARTED, IngameTutorial.GetKey(T.STONE));

        game.Do("move Dog 8 -2", "wait 0.2");
        IngameTutorial.StartTutorial(T.STONE);
        Assert.Equal(S.STARTED, IngameTutorial.GetKey(T.STONE));
        // While STONE runs, BlockDog is true and a touch leaves the dog exactly where it was.
        Assert.True(IngameTutorial.instance.BlockDog());
        Vector3 at = DogBehaviour.instance.transform.position;
        game.Do("touch 9 -2", "wait 1");
        Assert.Equal(at, DogBehaviour.instance.transform.position);

        ItemPanelController panel = IngameTutorial.instance.inventory;
        int items = Singleton<InventoryItemsController>.Instance.inventoryItems.Count;
        // Clicking the first panel element uses the tutorial TNT. STONE finishes, input is
        // released, TNT_MOVE starts, and the inventory count stays the same.
        panel.OnClick(panel.elements[0]);
        Assert.Equal(S.FINISHED, IngameTutorial.GetKey(T.STONE));
        Assert.False(DogBehaviour.instance.inputIgnore);
        Assert.Equal(S.STARTED, IngameTutorial.GetKey(T.TNT_MOVE));
        Assert.Equal(items, Singleton<InventoryItemsController>.Instance.inventoryItems.Count);
        // TNT_MOVE finishes on its own within four seconds, and both hints are then stored in
        // PlayerPrefs.
        game.Do("wait 4");
        Assert.Equal(S.FINISHED, IngameTutorial.GetKey(T.TNT_MOVE));
        Assert.True(PlayerPrefs.HasKey("STONE") && PlayerPrefs.HasKey("TNT_MOVE"));
    }
}
