/*
 * Plays the frame tutorial window through GameRun commands and reads the screen back from the text
 * dump that "show" returns. Pages extracts the page names from that dump, and Next clicks the
 * window's next button. Together they check which pages open and in what order, that time stops
 * while the window is open, and that each tutorial is marked seen, both at once and after Restart.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FrameTutorialTests {
    private const string Next = "call Canvas/PopupCanvas/FrameTutorialWindow/Next OnPointerClick";

    private static string[] Pages(string screen) {
        // Only the Name labels of cloned page elements match, in dump order. The captured group is
        // the key after UI.FrameTutorial.Name., so a line ending in Name.PARAMS yields "PARAMS".
        return Regex.Matches(screen, @"Elements/FramePage\(Clone\)/Name: UI\.FrameTutorial\.Name\.(\w+)")
            .Select(m => m.Groups[1].Value).ToArray();
    }

    private static bool WindowOpen() {
        return FrameTutorialWindow.Instance.gameObject.activeSelf;
    }

    [Fact]
    public void FirstRunPagesStopTimeUntilPagedThroughAndShowOnlyOnce() {
        GameRun game = new GameRun();
        string screen = game.Do("wait 3", "show");

        // A first run opens seven pages together in this order, and time is frozen while they are
        // shown.
        Assert.Equal(new[] { "MOVE", "PARAMS", "PARAM_FOOD", "PARAM_BAG", "PARAM_ENERGY", "PARAM_FEAR", "PARAM_HEALTH" }, Pages(screen));
        Assert.Contains("FramePage(Clone)/Text: UI.FrameTutorial.Text.PARAMS", screen);
        // The first page element must have a sprite assigned, not just its text.
        Assert.NotNull(FrameTutorialWindow.Instance.elementsParent.GetChild(0).GetComponent<FrameTutorialWindowElement>().image.sprite);
        Assert.Equal(0f, Time.timeScale);

        // Six Next clicks across seven pages reach the last page. The window stays open and the
        // lit counter is the seventh, index 6.
        game.Do(Enumerable.Repeat(Next, 6).Concat(new[] { "wait 1" }).ToArray());
        Assert.True(WindowOpen());
        Assert.Equal(6, FrameTutorialWindow.Instance.onCounters.FindIndex(o => o.activeSelf));
        // The seventh click closes the window and puts the time scale back to 1.
        game.Do(Next, "wait 1");

        Assert.False(WindowOpen());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(PlayerPrefs.HasKey("GameRun"));
        // The pause persists state. The DB param checked next must then read true.
        game.Do("wait 1", "pause");
        Assert.True(Singleton<DBController>.Instance.GetParamData(4300).BoolValue);

        // After a restart the first-run pages must not open again, and time must run.
        game = game.Restart();
        game.Do("wait 3");
        Assert.False(WindowOpen());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ChestTriggerShowsOnceForThePlayerOnlyAndStaysSeenAfterRestart() {
        GameRun game = GameRun.Started();
        // The chest and a box go where no enemy is in the view that follows the dog.
        game.Do("move World/Boxes/Chest 44 -10", "move World/Boxes/Box 44 -10", "wait 0.5");
        FrameTutorialController tutorials = Singleton<FrameTutorialController>.Instance;
        Assert.False(WindowOpen());
        // Before the dog arrives, the chest page is still allowed.
        Assert.True(tutorials.CanShowTutorial(FrameTutorialTypes.CHEST));

        // When the dog reaches the chest, only the CHEST page opens, and the tutorial is marked as
        // shown at once.
        Assert.Equal(new[] { "CHEST" }, Pages(game.Do("move Dog 44 -10", "wait 0.2", "show")));
        Assert.False(tutorials.CanShowTutorial(FrameTutorialTypes.CHEST));
        // After closing the page, leaving, and coming back, the window must stay closed.
        game.Do(Next, "wait 1", "move Dog 10 1", "wait 0.5", "move Dog 44 -10", "wait 0.5");
        Assert.False(WindowOpen());

        game.Do("pause");
        game = game.Restart();
        game.Do("wait 3");
        // After a restart CHEST stays seen, while ENEMIES, never shown in this test, is still
        // allowed.
        Assert.False(Singleton<FrameTutorialController>.Instance.CanShowTutorial(FrameTutorialTypes.CHEST));
        Assert.True(Singleton<FrameTutorialController>.Instance.CanShowTutorial(FrameTutorialTypes.ENEMIES));
        GameObject trigger = EngineHost.Find("World/Boxes/Chest(Clone)/FrameTutorialTrigger");
        Assert.True(trigger.activeInHierarchy);
        // The restored chest keeps its trigger object active but without a FrameTutorialTrigger
        // component, which is why a new visit opens nothing.
        Assert.Null(trigger.GetComponent<FrameTutorialTrigger>());
        game.Do("move Dog 44 -10", "wait 0.5");
        Assert.False(WindowOpen());
    }

    [Fact]
    public void MeetingACollectionItemShowsTheCollectionsPageOnce() {
        GameRun game = GameRun.Started();
        // A touch at 6,0 opens no page. A touch at 6,-1 meets a collection item and opens only
        // COLLECTIONS.
        Assert.Empty(Pages(game.Do("touch 6 0", "wait 2", "show")));
        Assert.Equal(new[] { "COLLECTIONS" }, Pages(game.Do("touch 6 -1", "wait 1", "show")));
        Assert.False(Singleton<FrameTutorialController>.Instance.CanShowTutorial(FrameTutorialTypes.COLLECTIONS));
        // After the page is closed, the dog moving on must not reopen it.
        game.Do(Next, "wait 1", "move Dog 12 -4", "wait 0.5");
        Assert.False(WindowOpen());
    }

    [Theory]
    [InlineData("ShowFullTutorial", 14, "MOVE", "DIG", true)]
    [InlineData("ShowDigTutorial", 4, "DIG", "PORTAL", false)]
    public void PageListsShowWholeInOrderOnEveryOpening(string method, int count, string first, string last, bool fromPause) {
        GameRun game = GameRun.Started();

        // The second pass checks that reopening rebuilds the same complete list, neither keeping
        // nor appending old pages.
        for (int i = 0; i < 2; i++) {
            game.Do(fromPause ? "call PausePanel ShowPause true" : "wait 0", "call FrameTutorialController " + method, "wait 1");
            Transform pages = FrameTutorialWindow.Instance.elementsParent;
            Assert.Equal(count, pages.childCount);
            Assert.Equal("UI.FrameTutorial.Name." + first, pages.GetChild(0).GetComponent<FrameTutorialWindowElement>().name.text);
            Assert.Equal("UI.FrameTutorial.Name." + last, pages.GetChild(count - 1).GetComponent<FrameTutorialWindowElement>().name.text);
            if (fromPause) {
                // Opening from the pause hides the pause panel behind the window.
                Assert.False(PausePanel.Instance.pauseGO.activeSelf);
            }
            Assert.Equal(0f, Time.timeScale);
            // Hiding the window must bring time back to 1 on every pass, otherwise the second pass
            // would run frozen.
            game.Do("call FrameTutorialWindow Hide", "wait 1");
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
