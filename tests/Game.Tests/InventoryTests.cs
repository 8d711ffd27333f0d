/*
 * Tests the bag, chest and key storage of InventoryItemsController: buying from the shop panel,
 * unlocking slots with crystals, moving items between slots, and restoring every change after a
 * restart. Bag flattens bag slots 0 to 5 into one comma-separated list of item names, with "-" for
 * an empty slot, so the whole bag can be compared as a single string. Most steps are GameRun
 * command strings, and Shop is the path prefix of the shop panel's buy buttons.
 */
using System.Linq;
using Helpers;
using UnityEngine;
using Xunit;

public class InventoryTests {
    private const string Shop = "call Canvas/PopupCanvas/ShopPanel/";

    private static InventoryItemsController Inventory => Singleton<InventoryItemsController>.Instance;

    /// <summary>
    /// Only slots 0 to 5 appear. An item in bag slot 10, used further down, never shows in this
    /// string.
    /// </summary>
    private static string Bag() => string.Join(",", Enumerable.Range(0, 6).Select(i => Inventory.inventoryItems.TryGetValue(i, out ItemData d) ? d.item.name : "-"));

    [Fact]
    public void BoughtMovedUnlockedAndKeysComeBackAfterRestart() {
        GameRun game = new GameRun();
        // One command list buys TNT, swaps a bag slot with a chest slot, buys a pickaxe, adds 40
        // crystals, unlocks bag slot 3, buys the master key, and swaps two chest slots.
        game.Do("wait 1", Shop + "TNT/Buy OnPointerClick", "call InventoryItemsController ReplaceBagSlotAndChestSlot 5 0", Shop + "Pickaxe/Buy OnPointerClick",
            "call CrystalController AddCrystals 40", "call InventoryItemsController UnBlockInventorySlot 3", Shop + "MasterKey/Buy OnPointerClick",
            "call InventoryItemsController ReplaceChestSlotAndChestSlot 5 7");
        KeyBehaviour key = Inventory.keysPrefabs[1];
        Inventory.AddKeyInBag(key);
        string screen = game.Do("wait 1.5", "pause", "show");
        // The gold and crystals left after these purchases are read from the top panel text in the
        // dump.
        Assert.Contains("Canvas/TopPanel/Gold: 385", screen);
        Assert.Contains("Canvas/TopPanel/Crystals: 25", screen);

        // The restarted run must restore the bag order, chest slot 7, which slots are unlocked,
        // both master key flags, and the key with its single sticker element. Chest slot 5 must
        // stay empty.
        game.Restart().Do("wait 1");
        Assert.Equal("Pickaxe,TNT,TNT,MasterKey,-,-", Bag());
        Assert.Equal("TNT", Inventory.chestItems[7].item.name);
        Assert.False(Inventory.chestItems.ContainsKey(5));
        // After unlocking slot 3, only slots 4 and 5 remain blocked.
        Assert.Equal(new[] { false, false, false, false, true, true }, Inventory.itemPanelController.elements.Select(e => e.IsBlocked));
        Assert.True(Inventory.IsHaveMasterKey() && Inventory.IsMasterKeyWasBought());
        Assert.True(Inventory.CheckKey(Inventory.keysPrefabs[1]));
        Assert.True(Inventory.keySticker.gameObject.activeSelf);
        Assert.Equal(1, Inventory.keySticker.elementsParent.childCount);
    }

    [Fact]
    public void FailedBuysShowTheirAlertAndSpendNothing() {
        GameRun game = new GameRun();
        // A new game lacks the crystals for the master key. Confirming the NotCrystal alert opens
        // DonatPopup.
        game.Do("wait 1", Shop + "MasterKey/Buy OnPointerClick");
        UniversalAlertWindow alert = InterfaceController.instance.UniversalAlertWindow;
        Assert.Equal("UI.Alert.NotCrystal", alert.message.text);
        game.Do("call Canvas/PopupCanvas/UniversalAlertWindow/Window/Ok OnPointerClick");
        Assert.True(DonatPopup.Instance.gameObject.activeSelf);

        MoneyController money = Singleton<MoneyController>.Instance;
        // With 14 gold, TNT fails with NotGold, shows the alert icon, and leaves the money
        // unchanged. With 15 gold the buy succeeds and spends all 15, and the bag then holds three
        // TNT.
        money.SetMoney(14);
        game.Do(Shop + "TNT/Buy OnPointerClick");
        Assert.Equal("UI.Alert.NotGold", alert.message.text);
        Assert.True(alert.icon.gameObject.activeSelf);
        Assert.Equal(14, money.Money);
        money.SetMoney(15);
        game.Do(Shop + "TNT/Buy OnPointerClick");
        Assert.Equal(0, money.Money);
        Assert.Equal("TNT,TNT,TNT,-,-,-", Bag());

        money.SetMoney(500);
        int chest = Inventory.chestItems.Count;
        // With 500 gold the pickaxe fails with NotSlot. No gold is spent and nothing is added to
        // the chest.
        game.Do(Shop + "Pickaxe/Buy OnPointerClick");
        Assert.Equal("UI.Alert.NotSlot", alert.message.text);
        Assert.Equal(500, money.Money);
        Assert.Equal(chest, Inventory.chestItems.Count);
    }

    [Fact]
    public void UnlockNeedsThePriceInCrystalsAndPressureDropActsAsTap() {
        GameRun game = new GameRun();
        CrystalController crystals = Singleton<CrystalController>.Instance;
        // With 9 crystals the unlock of slot 3 fails. The slot stays blocked, the 9 crystals are
        // kept, the item panel closes, and DonatPopup opens.
        game.Do("wait 1", "call Canvas/PopupCanvas/ItemPanel Open true", "call CrystalController AddCrystals 9",
            "call InventoryItemsController UnBlockInventorySlot 3");
        Assert.True(Inventory.IsBlocked(3));
        Assert.Equal(9, crystals.Crystals);
        Assert.False(Inventory.itemPanelController.IsOpened());
        Assert.True(DonatPopup.Instance.gameObject.activeSelf);

        game.Do("call Canvas/PopupCanvas/ItemPanel Open true", "wait 0.1");
        InventoryElement[] slots = Inventory.itemPanelController.elements;
        // PRESSURE_TOUCH is static, so it is reset in finally to keep it from leaking into other
        // tests when an assert throws.
        TouchBehaviour.PRESSURE_TOUCH = true;
        try {
            crystals.AddCrystals(1);
            // A drop on the already open slot 2 leaves the 10 crystals alone. A drop on blocked
            // slot 3 acts as a tap and unlocks it.
            slots[2].GetComponent<PressurePointerUpHandler>().OnDrop(null);
            Assert.Equal(10, crystals.Crystals);
            slots[3].GetComponent<PressurePointerUpHandler>().OnDrop(null);
        } finally {
            TouchBehaviour.PRESSURE_TOUCH = false;
        }
        Assert.False(Inventory.IsBlocked(3) || slots[3].IsBlocked);
        // All 10 crystals are spent, so the unlock costs 10. That is also why 9 was refused above.
        Assert.Equal(0, crystals.Crystals);
    }

    [Fact]
    public void ChestSlotsSetOrClearedComeBackAfterRestart() {
        GameRun game = new GameRun();
        // Closing the frame tutorial first lets time run again during the waits.
        game.Do("wait 1", "call FrameTutorialWindow Hide", "wait 1");
        AbstractItem chest0 = Inventory.chestItems[0].item;
        string name = chest0.name;
        // Chest slot 0's item is also placed into chest slot 9, and slot 9 must hold it after the
        // restart.
        Inventory.SetItemToChestSlot(chest0, 9);
        game.Do("pause");
        game = game.Restart();
        game.Do("wait 1");
        Assert.Equal(name, Inventory.chestItems[9].item.name);
        // A false first argument addresses the chest. After another restart, chest slot 0 must be
        // gone while slot 9 is kept.
        Inventory.ClearSlot(false, 0);
        game.Do("pause");
        game.Restart().Do("wait 1");
        Assert.False(Inventory.chestItems.ContainsKey(0));
        Assert.True(Inventory.chestItems.ContainsKey(9));
    }

    [Fact]
    public void MovesBetweenSlotsAndKeysKeepNoEmptyEntries() {
        GameRun game = new GameRun();
        game.Do("wait 1", "call FrameTutorialWindow Hide", "wait 1");
        AbstractItem chest0 = Inventory.chestItems[0].item;
        Inventory.ReplaceBagSlotAndChestSlot(10, 0);
        Inventory.ReplaceBagSlotAndChestSlot(0, 2);
        Inventory.ReplaceChestSlotAndChestSlot(10, 11);
        Inventory.ReplaceBagSlotAndBagSlot(1, 0);
        Assert.Equal("TNT,-," + chest0.name + ",-,-,-", Bag());
        // Moves remove the slots they empty from chestItems rather than keeping blank entries. The
        // chest 0 item ends in bag slot 2 and TNT ends in chest slot 11.
        Assert.False(Inventory.chestItems.ContainsKey(0) || Inventory.chestItems.ContainsKey(10));
        Assert.Equal("TNT", Inventory.chestItems[11].item.name);
        // A count of -1 on bag slot 0 empties it, so the panel element's item becomes null.
        // ClearSlot removes chest slot 11 entirely.
        Inventory.AddToSlot(true, 0, -1);
        Inventory.ClearSlot(false, 11);
        Assert.Equal("-,-," + chest0.name + ",-,-,-", Bag());
        Assert.Null(Inventory.itemPanelController.elements[0].item);
        Assert.Same(chest0, Inventory.itemPanelController.elements[2].item.item);
        Assert.False(Inventory.chestItems.ContainsKey(11));

        KeyBehaviour key = Inventory.keysPrefabs[0];
        Inventory.AddKeyInBag(key);
        // Adding the same key twice keeps a single entry and a single sticker element.
        Inventory.AddKeyInBag(key);
        Assert.Single(Inventory.keyItems);
        Assert.Equal(1, Inventory.keySticker.elementsParent.childCount);
        // With the sticker opened, RemoveKey leaves its element in place at first. After a second
        // both the element and the key entry are gone.
        Inventory.keySticker.Toggle();
        game.Do("wait 0.1");
        Inventory.RemoveKey(key);
        Assert.Equal(1, Inventory.keySticker.elementsParent.childCount);
        game.Do("wait 1");
        Assert.Empty(Inventory.keyItems);
        Assert.Equal(0, Inventory.keySticker.elementsParent.childCount);
    }
}
