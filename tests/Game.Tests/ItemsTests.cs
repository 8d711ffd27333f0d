using System.Linq;
using UnityEngine;
using Xunit;

public class ItemsTests {
    // From the surface at x = 6: digs down to the bone buried at (6, -1) and falls onto it.
    // The first dig opens the dig pages and the bone the collections page, which stop time until they are closed.
    private static readonly string[] DigBone = {
        "touch 6 1", "wait 2", "touch 6 0", "wait 0.5", "call FrameTutorialWindow Hide", "wait 3", "touch 6 -1", "wait 1", "call FrameTutorialWindow Hide", "wait 2"
    };

    // Digs the block at (x, y) beside or below the dog, then walks into it.
    private static string[] Cell(int x, int y) {
        return new[] { $"touch {x} {y}", "wait 2", $"touch {x} {y}", "wait 2" };
    }

    private static ItemBehaviour Item(string name) {
        return Singleton<ItemsController>.Instance.Items.Concat(Singleton<ItemsController>.Instance.crystalsItems)
            .FirstOrDefault(i => i != null && i.name.StartsWith(name));
    }

    [Fact]
    public void DugItemsGoToBagOrCountersAndTheBagIsSoldAtTheSellPlace() {
        GameRun game = new GameRun();
        game.Do(GameRun.PastStartComics);
        // With an empty bag the sell place only shows its cloud, which hides when the dog leaves.
        game.Do("touch 11 1", "wait 3");
        Assert.True(EngineHost.Find("World/SellPlace/Cloud").activeSelf);
        game.Do("touch 9 1", "wait 3");
        Assert.False(EngineHost.Find("World/SellPlace/Cloud").activeSelf);

        game.Do(DigBone);
        game.Do("move Dog 10 1", "touch 10 0", "wait 1.5", "touch 10 -1", "wait 3");
        ItemBehaviour bone = Singleton<BagController>.Instance.Items.Single();
        Assert.Equal(ItemBehaviour.ItemState.InBag, bone.state);
        Assert.True(bone.haveBg);
        Assert.True(Singleton<CollectionController>.Instance.IsItemCollected(bone.ItemGUIDString));
        Assert.Null(Item("GoldItem"));
        Assert.Equal(501, Singleton<MoneyController>.Instance.Money);

        string screen = game.Do("move Dog 9 1", "touch 11 1", "wait 4", "show");
        Assert.Contains("Canvas/TopPanel/Gold: " + (501 + bone.price), screen);
        Assert.Empty(Singleton<BagController>.Instance.Items);
        Assert.True(bone == null);
    }

    [Fact]
    public void FullBagLeavesTheItemFreeAndBagAndFreeItemsComeBackAfterRestart() {
        GameRun game = new GameRun();
        Singleton<BagController>.Instance.capacity = 1;
        game.Do(GameRun.PastStartComics);
        game.Do(DigBone);
        // The can at (7, -2) is dug from above; the dog falls onto it with no room in the bag.
        game.Do("touch 7 -1", "wait 1.5", "touch 7 -1", "wait 1.5", "touch 7 -2", "wait 2");
        Assert.Equal(ItemBehaviour.ItemState.Free, Item("Can").state);
        Assert.Equal(new[] { "Bone" }, Singleton<BagController>.Instance.Items.Select(i => i.name));
        Assert.Equal(ItemBehaviour.ItemState.Underground, Item("GoldItem").state);

        while (Singleton<DBController>.Instance.autoSavingNow) {
            game.Do("wait 0.1");
        }
        game.Do("pause", "resume");
        game = game.Restart();
        Singleton<BagController>.Instance.capacity = 1;
        game.Do("wait 3");
        Assert.Equal(new[] { "Bone(Clone)" }, Singleton<BagController>.Instance.Items.Select(i => i.name));
        ItemBehaviour can = Item("Can");
        Assert.Equal(ItemBehaviour.ItemState.Free, can.state);
        Assert.Equal(new Vector2(7, -2), (Vector2)can.transform.position);
        Assert.Equal(ItemBehaviour.ItemState.Underground, Item("GoldItem").state);
        Assert.Single(Singleton<ItemsController>.Instance.Items, i => i.name.StartsWith("Bone"));
    }

    [Fact]
    public void FindsBuriedBesideTheBoneFillTheBagWithinANewGamesEnergyAndTheNextOneFindsItFull() {
        GameRun game = new GameRun();
        game.Do(GameRun.PastStartComics);
        game.Do(DigBone);
        // Left along row -1 to x = 0, down, then right along row -2.
        game.Do(new[] { (5, -1), (4, -1), (3, -1), (2, -1), (1, -1), (0, -1), (0, -2), (1, -2), (2, -2) }.SelectMany(c => Cell(c.Item1, c.Item2)).ToArray());
        BagController bag = Singleton<BagController>.Instance;
        Assert.True(bag.IsFull());
        Assert.False(EngineHost.Find("Canvas/Stats/Bag").activeSelf);

        game.Do("touch 3 -2", "wait 2", "touch 3 -2", "wait 0.5");
        ItemBehaviour left = Singleton<ItemsController>.Instance.Items.Single(i => i != null && (Vector2)i.transform.position == new Vector2(3, -2));
        Assert.Equal(ItemBehaviour.ItemState.Free, left.state);
        Assert.True(EngineHost.Find("Canvas/Stats/Bag").activeSelf);
        Assert.Equal(10, bag.Items.Count);
        Assert.True(Singleton<EnergyController>.Instance.Value > 0f);
    }

    [Fact]
    public void ADugPortalPartGetsThePortalHighlight() {
        GameRun game = new GameRun();
        game.Do(GameRun.PastStartComics);
        game.Do("move Dog 38 1", "touch 38 0", "wait 1.5", "call FrameTutorialWindow Hide", "wait 2", "touch 38 -1", "wait 1");
        Assert.True(Item("PortalPart0").haveBg);
        Assert.Contains(EngineHost.AllObjects, o => o.name == "SpecialTeleport(Clone)");
    }
}
