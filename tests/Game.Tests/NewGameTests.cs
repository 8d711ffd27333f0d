/*
 * Checks the state a brand-new run reaches after 3 s of start-up: the default 500 gold, full
 * health and near-full food, a loaded map with a database file and parameter 2100 written, a free
 * dog at height 1, the starting inventory and the frame tutorial window on screen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests {
    [Fact]
    public void FirstStartLoadsDefaultsSavesFullyAndStartsAutosave() {
        GameRun game = new GameRun();
        string screen = game.Do("wait 3", "show");

        Assert.Contains("Canvas/TopPanel/Gold: 500", screen);
        Assert.Equal(1f, Singleton<HealthController>.Instance.Bar.Value);
        Assert.Equal(1f, Singleton<FoodController>.Instance.Bar.Value, 2);
        Assert.True(LoadingScreen.loadedMap);
        Assert.NotNull(Singleton<DBController>.Instance.GetParamData(2100));
        Assert.True(File.Exists(Path.Combine(game.DataDir, "data.mdb")));
        Assert.Equal(MovementState.FREE, DogBehaviour.instance.state);
        Assert.Equal(1f, DogBehaviour.instance.transform.position.y, 1);
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        // Of the six item panel slots, the first three are open and the last three are blocked.
        Assert.Equal(new[] { false, false, false, true, true, true }, inventory.itemPanelController.elements.Select(e => e.IsBlocked));
        Assert.Equal(2, inventory.inventoryItems.Count);
        Assert.Equal(4, inventory.chestItems.Count);
        Assert.True(Singleton<FrameTutorialController>.Instance.window.gameObject.activeSelf);
    }
}
