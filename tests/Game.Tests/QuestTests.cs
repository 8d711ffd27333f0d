/*
 * Opens the daily quest Show and Complete windows in one run and checks how QuestTargetController
 * rows display counts, completion marks and item icons. Each window plays a Hide animation before
 * it deactivates, so clicks and assertions are timed around that animation. A pause closes only
 * the Complete window right away.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The quest windows' Show bodies are empty; the quest sticker's status and complete button open them.
/// </summary>
public class QuestTests {
    private const string Show = "Canvas/PopupCanvas/ShowDailyQuest";
    private const string Complete = "Canvas/PopupCanvas/CompleteDailyQuest";

    /// <summary>
    /// After the tutorial closes, the five calls leave both windows open, and the 0.1 s wait lets
    /// them appear.
    /// </summary>
    private static GameRun OpenBoth() {
        GameRun game = new GameRun();
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 1", "call QuestSticker Click", "call Uncompleted OnPointerClick",
            "call Status Change", "call CompleteButton OnPointerClick", "wait 0.1");
        return game;
    }

    private static string Ok(string window) => "call " + window + "/Ok OnPointerClick";

    private static QuestTargetController Row(string window, int i) {
        return EngineHost.Find(window + "/TargetPanel/Target" + i).GetComponent<QuestTargetController>();
    }

    [Fact]
    public void TargetRowsFillAndOkClosesEachWindowAfterItsHideAnimation() {
        GameRun game = OpenBoth();
        ItemsController items = Singleton<ItemsController>.Instance;
        // Row 0 takes the icon of items[0] and row 1 the icon of prefabs[0]; the checks below
        // expect the sprites Bone and Can.
        Row(Show, 0).SetSprite(items.items[0].ItemGUID);
        Row(Show, 1).SetSprite(items.prefabs[0].ItemGUID);
        // Row 1 is set to 5/5 and completed, which drops its count text from the screen dump; row
        // 0 goes back to uncompleted and keeps 3/5.
        string screen = game.Do("call " + Show + "/TargetPanel/Target0 SetText 3/5", "call " + Show + "/TargetPanel/Target1 SetText 5/5",
            "call " + Show + "/TargetPanel/Target1 SetToCompleted", "call " + Show + "/TargetPanel/Target0 SetToUncompleted",
            "call " + Complete + "/TargetPanel/Target0 SetText 1/2", "show");

        Assert.Contains(Show + "/TargetPanel/Target0/CountBg/Text: 3/5", screen);
        Assert.DoesNotContain(Show + "/TargetPanel/Target1/CountBg/Text", screen);
        Assert.Contains(Complete + "/TargetPanel/Target0/CountBg/Text: 1/2", screen);
        Assert.False(Row(Show, 0).Completed.activeSelf);
        Assert.True(Row(Show, 1).Completed.activeSelf);
        Assert.Equal("Bone", Row(Show, 0).Image.sprite.name);
        Assert.Equal("Can", Row(Show, 1).Image.sprite.name);

        // Ok is clicked once on Show and twice on Complete; half a second later both windows are
        // still active and in their Hide state, so the extra click lands during hiding.
        game.Do(Ok(Show), Ok(Complete), Ok(Complete), "wait 0.5");
        foreach (string window in new[] { Show, Complete }) {
            Assert.True(EngineHost.Find(window).activeSelf);
            Assert.True(EngineHost.Find(window).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hide"));
        }
        // After 0.2 s more, Show's Ok is gone and the scripted click reports no active object;
        // Complete is off as well, and no window counts as open.
        Assert.Contains("no active object " + Show + "/Ok", game.Do("wait 0.2", Ok(Show)));
        Assert.False(EngineHost.Find(Complete).activeSelf);
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
    }

    [Fact]
    public void SetSpriteTakesTheItemPrefabIconAndItsAspectRatio() {
        new GameRun();
        ItemBehaviour gold = Singleton<InventoryItemsController>.Instance.GoldAsGood;
        // A 200 by 100 sprite gives the row an aspect ratio of 200 / 100 = 2.
        gold.SpriteRenderer.sprite = Sprite.Create("GoldIcon", 200f, 100f);
        QuestTargetController row = Row(Complete, 2);
        row.SetSprite(gold.ItemGUID);

        Assert.Same(gold.SpriteRenderer.sprite, row.Image.sprite);
        Assert.Equal(2f, row.Image.GetComponent<AspectRatioFitter>().aspectRatio, 3);
    }

    [Fact]
    public void PauseClosesTheCompleteWindowAtOnceButNotTheShowWindow() {
        GameRun game = OpenBoth();
        // Complete is already off after 0.1 s, while the Hide animation in the test above still
        // runs at 0.5 s, so pause closed the window directly.
        game.Do("pause", "resume", "wait 0.1");

        Assert.False(EngineHost.Find(Complete).activeSelf);
        Assert.True(EngineHost.Find(Show).activeSelf);
    }
}
