/*
 * Exercises InterfaceController and small UI pieces in a started game: the top and bottom panel
 * animators, window open and close bookkeeping with its events, the menu sticker, and the kennel
 * respawn sticker. State reads animator layer 0 and names which of the four panel states it is in.
 * Private members are reached through reflection where a test must rerun Start or read the menu's
 * opened flag.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class InterfaceTests {
    private static string State(Animator animator) {
        // The names are checked in this fixed order and the first match wins. Null means layer 0
        // is in none of the four states.
        foreach (string name in new[] { "Shown", "Hide", "Hidden", "Show" }) {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(name)) {
                return name;
            }
        }
        return null;
    }

    [Fact]
    public void PanelsSwitchHideAndShowAndCallBackOnceAtTheEndOfHide() {
        GameRun game = GameRun.Started();
        InterfaceController ui = InterfaceController.instance;
        Assert.Equal("Shown", State(ui.topPanel));
        Assert.Equal("Shown", State(ui.bottomPanel));

        int calls = 0;
        // The callback only counts calls, so the test can check that it fires exactly once and
        // only after the hide has ended.
        ui.SetActiveBackGroundElements(false, () => calls++);
        game.Do("wait 0.3");
        Assert.Equal("Hide", State(ui.topPanel));
        // While the panels are hiding, the controller reports a window as open. It stops reporting
        // one once they are hidden.
        Assert.True(ui.IsAnyWindowsOpened());
        Assert.Equal(0, calls);
        game.Do("wait 1");
        Assert.Equal("Hidden", State(ui.topPanel));
        Assert.Equal("Hidden", State(ui.bottomPanel));
        Assert.Equal(1, calls);
        Assert.False(ui.IsAnyWindowsOpened());

        // No callback is passed here, and showing alone must bring both panels back to Shown.
        ui.SetActiveBackGroundElements(true);
        game.Do("wait 1");
        Assert.Equal("Shown", State(ui.topPanel));
        Assert.Equal("Shown", State(ui.bottomPanel));

        // Shown again while the hide still plays: the panel ends shown, as the controller thinks.
        ui.TopPanelHide();
        game.Do("wait 0.1");
        // Showing 0.1 seconds into the hide must win, leaving the panel Shown rather than Hidden.
        ui.TopPanelShow();
        game.Do("wait 1.5");
        Assert.Equal("Shown", State(ui.topPanel));
    }

    [Fact]
    public void StartWithoutASleepControllerShowsTheTopPanelAndSetsTheDragThreshold() {
        GameRun game = GameRun.Started();
        InterfaceController ui = InterfaceController.instance;
        // The panel is hidden, the SleepController instance is cleared, and the drag threshold is
        // set to -1. Each of these is a condition Start must visibly overwrite.
        ui.TopPanelHide(true);
        Singleton<SleepController>.Instance.gameObject.SetActive(false);
        Singleton<SleepController>.Instance = null;
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = -1;
        // Start is private, so it is rerun through reflection on the existing controller.
        typeof(InterfaceController).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, null);
        game.Do("wait 0.1");
        Assert.Equal("Shown", State(ui.topPanel));
        // The threshold is 5 times the popup canvas scale factor truncated to int. For example, a
        // scale of 2.6 becomes 2, giving 10.
        Assert.Equal(5 * (int)ui.popupCanvas.scaleFactor, UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold);
    }

    [Fact]
    public void WindowRegistersOnceAndClosesOnceWhenOpenedOrClosedTwice() {
        GameRun game = GameRun.Started();
        InterfaceController ui = InterfaceController.instance;
        int opened = 0, closed = 0;
        ui.OnOpenWindow += () => opened++;
        ui.OnCloseWindow += () => closed++;
        // Showing the alert twice must raise OnOpenWindow only once and register a single open
        // window.
        string screen = game.Do("call UniversalAlertWindow ShowAndInitAsNotSlot", "call UniversalAlertWindow ShowAndInitAsNotSlot", "show");
        Assert.Contains("UniversalAlertWindow/Window/Message: UI.Alert.NotSlot", screen);
        Assert.Equal(1, opened);
        Assert.Same(ui.UniversalAlertWindow.gameObject, ui.GetAnyWindowOpen());

        // Clicking Ok twice must raise OnCloseWindow once and leave no window registered.
        game.Do("call Canvas/PopupCanvas/UniversalAlertWindow/Window/Ok OnPointerClick", "call Canvas/PopupCanvas/UniversalAlertWindow/Window/Ok OnPointerClick");
        Assert.Equal(1, closed);
        Assert.False(ui.IsAnyWindowsOpened());
        Assert.Null(ui.GetAnyWindowOpen());
    }

    [Fact]
    public void OpenMenuStickerClosesWhenTheDogRunsAndResumeOnGroundShowsNoPause() {
        GameRun game = GameRun.Started();
        ToggleAnimation menu = EngineHost.Find("MenuSticker").GetComponent<ToggleAnimation>();
        // opened is a private field of ToggleAnimation, read through reflection.
        FieldInfo opened = typeof(ToggleAnimation).GetField("opened", BindingFlags.NonPublic | BindingFlags.Instance);
        // Opening the menu and then touching at 8,1 makes the dog run, which closes the menu.
        // Toggling again reopens it.
        game.Do("call MenuSticker Toggle", "wait 0.5", "touch 8 1");
        Assert.False((bool)opened.GetValue(menu));
        game.Do("wait 0.5", "call MenuSticker Toggle");
        Assert.True((bool)opened.GetValue(menu));

        // A pause followed by a resume while the dog is on the ground leaves the pause panel
        // hidden.
        game.Do("pause", "resume");
        Assert.False(PausePanel.Instance.pauseGO.activeSelf);
    }

    [Fact]
    public void KennelStickerShowsAfterItsDelayHidesToDisabledAndStopResetsRenderers() {
        GameRun game = GameRun.Started();
        KennelSticker sticker = EngineHost.Find("RespawnTimer").GetComponent<KennelSticker>();
        // With a half-second delay, the sticker is still inactive at 0.3 seconds and active by
        // 0.7.
        sticker.delay = 0.5f;
        sticker.Show();
        game.Do("wait 0.3");
        Assert.False(sticker.gameObject.activeSelf);
        game.Do("wait 0.4");
        Assert.True(sticker.gameObject.activeSelf);
        // When shown, the canvas sorts on layer UI at order 36. After hiding it returns to Player
        // at -2.
        Assert.Equal(("UI", 36), (sticker.canvas.sortingLayerName, sticker.canvas.sortingOrder));

        // The hide takes longer than 0.7 seconds and is done by 1.2 seconds, when the object is
        // disabled.
        sticker.Hide();
        game.Do("wait 0.7");
        Assert.True(sticker.gameObject.activeSelf);
        game.Do("wait 0.5");
        Assert.False(sticker.gameObject.activeSelf);
        Assert.Equal(("Player", -2), (sticker.canvas.sortingLayerName, sticker.canvas.sortingOrder));

        // The renderers are changed first so that StopAndDisable must put them back to their fixed
        // layers and orders.
        sticker.KennelRenderer.sortingOrder = 1;
        sticker.DogRenderer.sortingLayerName = "UI";
        sticker.StopAndDisable();
        Assert.Equal(("Buildings", 285), (sticker.KennelRenderer.sortingLayerName, sticker.KennelRenderer.sortingOrder));
        Assert.Equal(("Player", 10), (sticker.DogRenderer.sortingLayerName, sticker.DogRenderer.sortingOrder));
    }
}
