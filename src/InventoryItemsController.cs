/*
 * Keeps the player's item bag (six slots, some of them locked) and a fifteen-slot chest as
 * slot-indexed dictionaries of ItemData, plus a set of collected world keys, and stores them in
 * DBController parameter records. Awake first builds the GUID-to-prefab catalogue from Resources,
 * then Load rebuilds the collections from records 1400 (bag), 1300 (chest), 1500 (keys) and 1450
 * (slot locks). On first launch it seeds default items instead. Buying, swapping and setting slots
 * mark a dirty flag for each collection and raise the change events that the item panel listens
 * to. Save writes only the dirty collections unless a full save is asked for, then clears every
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Helpers;

/// <summary>
/// Класс отвечает за хранение инвентарных вещей игрока
/// </summary>
public class InventoryItemsController : Singleton<InventoryItemsController>
{
    #region consts

    /// <summary>
    /// Number of bag slots; GetSlotForBuy scans indices 0 to 5, and blockedSlots is sized to this
    /// count.
    /// </summary>
    public const int MAX_ITEMS_IN_INVENTORY = 6;

    /// <summary>
    /// Number of chest slots scanned by GetSlotForBuyInChest, indices 0 to 14.
    /// </summary>
    public const int MAX_ITEMS_IN_CHEST = 15;

    /// <summary>
    /// A bag slot is reused for the same item only while its count is below this cap, so with 1
    /// only an entry whose count has dropped to 0 can be reused.
    /// </summary>
    public const int MAX_ITEM_IN_INVENTORY_SLOT = 1;

    /// <summary>
    /// The same per-slot cap, applied by the chest search.
    /// </summary>
    public const int MAX_ITEM_IN_CHEST_SLOT = 1;

    #endregion

    #region members

    /// <summary>
    /// Путь к префабам всевозможных item'ов
    /// </summary>
    public string resourcePath;

    /// <summary>
    /// Префаб вещи "золото"
    /// </summary>
    public ItemBehaviour GoldAsGood;

    /// <summary>
    /// Panel whose elements are indexed by bag slot; Load and UnBlockInventorySlot push lock states
    /// into elements[i], and Load, Start and DeleteMasterKey call into it directly.
    /// </summary>
    public ItemPanelController itemPanelController;

    /// <summary>
    /// Список вещей, которые есть в инвентаре
    /// </summary>
    public Dictionary<int, ItemData> inventoryItems;

    /// <summary>
    /// Список вещей, которые есть в сундуке
    /// </summary>
    public Dictionary<int, ItemData> chestItems;

    /// <summary>
    /// Written by the slot search and read right after by SetItemToSlot. It is true when
    /// GetSlotForBuy returned a bag slot and false once it fell through to GetSlotForBuyInChest, so
    /// the returned index is applied to the right dictionary.
    /// </summary>
    private bool changeInventory;

    /// <summary>
    /// Вещи, которые игрок получает при первом запуске игры
    /// </summary>
    public ItemData[] defaultItemsInventory;

    /// <summary>
    /// Items seeded into the chest on first launch; each unit of a count gets its own chest slot.
    /// </summary>
    public ItemData[] defaultItemsChest;

    /// <summary>
    /// Placeholder compared by reference in the first-launch chest seeding; each unit equal to it
    /// is swapped for a random entry of RandomReplaceDefaultItems.
    /// </summary>
    public AbstractItem RandomDefaultItem;

    /// <summary>
    /// Pool for that swap; integer Random.Range excludes its upper bound, so indices 0 to Length-1
    /// can be picked. It must not be empty when the placeholder is listed.
    /// </summary>
    public AbstractItem[] RandomReplaceDefaultItems;

    /// <summary>
    /// True, если список вещей в инвентаре изменился
    /// </summary>
    public bool inventoryChanged;

    /// <summary>
    /// True, если список вещей в сундуке изменился
    /// </summary>
    public bool chestChanged;

    /// <summary>
    /// True, если список ключей изменился
    /// </summary>
    public bool keysChanged;

    /// <summary>
    /// Список создаваемых инвентарных вещей
    /// </summary>
    public Dictionary<string, AbstractItem> items;

    /// <summary>
    /// Filled once by GetListofGoldasGoods and returned unchanged on every later call.
    /// </summary>
    private List<GoldAsGoods> cachedGoldGoods;

    /// <summary>
    /// Список ключей на сцене игрока (В мире).
    /// </summary>
    public Dictionary<string, int> keyItems = new Dictionary<string, int>();

    /// <summary>
    /// Категория ключей на сцене игрока (В мире).
    /// </summary>
    public KeysSticker keySticker;

    /// <summary>
    /// Префаб кристалла (Как вещи!)
    /// </summary>
    public ItemBehaviour crystalAsGood;

    /// <summary>
    /// Префабы ключей
    /// </summary>
    public List<KeyBehaviour> keysPrefabs = new List<KeyBehaviour>();

    /// <summary>
    /// True - если игрок когда-либо покупал ключ
    /// </summary>
    private bool masterKeyBought;

    /// <summary>
    /// Обновлять информацию о разблокированных слотах при следущем сохранении?
    /// </summary>
    private bool saveBlockData;

    /// <summary>
    /// Доступны ли ячейки для покупки вещей/падения вещей
    /// </summary>
    private bool[] blockedSlots;

    /// <summary>
    /// За какой кристал открывается какая ячейка
    /// </summary>
    public int[] crystalsForUnlockBlock;

    /// <summary>
    ///  информация о разблокированных ячейках
    /// </summary>
    private DBParametrData blockData;

    #endregion

    #region events

    /// <summary>
    /// Вызывается, когда изменяется состояние инвентаря. <seealso cref="ItemData"/> может иметь null значение для int = 1|2|3|4|5 и item.count равным 0
    /// </summary>
    public event Action<int, ItemData> OnInventoryItemsChange;

    /// <summary>
    /// Вызывается, когда изменяется состояние сундука
    /// </summary>
    public event Action<int, ItemData> OnChestItemsChange;

    /// <summary>
    /// Вызывается при разблокировке ячейки инвентаря. int - слот, bool - разблокировнна ли она?
    /// </summary>
    public event Action<int, bool> OnChangeBlockOfInventorySlot;

    #endregion

    #region methods

    /// <summary>
    /// Assigns the shared instance as soon as the object is constructed; Awake assigns it again
    /// before loading.
    /// </summary>
    public InventoryItemsController()
    {
        Instance = this;
    }

    /// <summary>
    /// Узнать, открыто ли окно с вещным инвентарем в инвентаре справа
    /// </summary>
    public static bool IsOpenedOnRightSideNow()
    {
        // Needs Instance and its itemPanelController to be set; the static flag says on which side
        // the panel was opened.
        return Instance.itemPanelController.IsOpened() && ItemPanelController.openedOnRightSide;
    }


    /// <summary>
    /// The order matters: the catalogue in items must exist before Load, because Load resolves
    /// every saved GUID through items[...] and throws on an unknown one.
    /// </summary>
    private void Awake()
    {
        items = new Dictionary<string, AbstractItem>();
        Instance = this;
        RegisterAllItemsAssets(resourcePath);
        Load();
    }

    /// <summary>
    /// This subscription happens after Awake, so the events raised while Load seeds first-launch
    /// items do not reach OnOnInventoryItemsChange.
    /// </summary>
    private void Start()
    {
        if (itemPanelController != null)
        {
            itemPanelController.UpdatePanel();
        }

        OnInventoryItemsChange += OnOnInventoryItemsChange;
    }

    /// <summary>
    /// Refreshes pickup triggers only when a bag slot was emptied: null data, a missing item, or a
    /// count of 0 or less. A filled slot does nothing.
    /// </summary>
    private void OnOnInventoryItemsChange(int i, ItemData itemData)
    {
        if (ItemPickupTrigger.refreshTriggeredItems != null)
        {
            if (itemData == null || itemData.count <= 0 || itemData.item == null)
            {
                ItemPickupTrigger.refreshTriggeredItems();
            }
        }
    }

    private void StartTest()
    {
        OnInventoryItemsChange += delegate(int i, ItemData data)
        {
            Debug.Log("OnInventoryItemsChange " + i + " " + data);
        };

        OnChestItemsChange += delegate(int i, ItemData data)
        {
            Debug.Log("OnInventoryItemsChange " + i + " " + data);
        };
    }

    #region buy

    /// <summary>
    /// Обработать информацию, что игрок купил вещь
    /// </summary>
    /// <param name="item">Купленная вещь</param>
    public void BuyItem(AbstractItem item)
    {
        // Items without buy parameters are ignored and cost nothing.
        BuyAbleItem itemParams = item.GetBuyAbleParams();
        if (itemParams == null)
        {
            return;
        }

        ICurrencyController controller = null;
        // Gold and crystals select the wallet to charge. Real-money items skip pricing and the
        // slot check and go straight to OnBuy.
        switch (itemParams.Currency)
        {
            case BuyAbleItem.CurrencyType.Gold:
                controller = MoneyController.Instance;
                break;
            case BuyAbleItem.CurrencyType.Crystal:
                controller = CrystalController.Instance;
                break;
            case BuyAbleItem.CurrencyType.Real:
                (item as IBuyAble).OnBuy(true);
                return;
        }

        int currencyCost = itemParams.Cost;

        //--- уменьшение цены ТНТ баффом ------
        if (item is TNTBehaviour)
        {
            // The TNT buff multiplier is rounded up: a cost of 15 with a 0.5 modifier gives 7.5,
            // which is charged as 8.
            currencyCost = Mathf.CeilToInt(currencyCost * BuffController.Instance.GetTNTPriceModify());
        }
        //-------------------------------------

        if (controller == null)
        {
            // An unlisted currency leaves controller null, and the purchase ends without a charge.
            return;
        }

        if (itemParams.puttingInSlot)
        {
            // The returned slot is discarded; the call is made so that a full bag throws
            // NotEnoughEmptySlotsException before any currency is taken.
            GetSlotForBuy(item.ItemGUID);
        }

        // Insufficient funds throw before anything changes, and the exception carries the currency
        // and the post-buff price.
        if (!controller.CanBuy(currencyCost))
        {
            throw new NotEnoughMoneyException() { currency = itemParams.Currency, price = currencyCost };
        }

        // Payment comes before OnBuy, so the item's own handler runs only after the charge
        // succeeded.
        controller.Buy(currencyCost);

        inventoryChanged = true;
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.BUY_ITEM_SHOP, 1);

        if (item is IBuyAble)
        {
            (item as IBuyAble).OnBuy(true);
        }

        // --------------- ОТПРАВКА СОБЫТИЙ ПОКУПОК В МАГАЗИНЕ
        Hashtable par = new Hashtable();
        // The analytics event reports the base Cost from the buy parameters, not the TNT-adjusted
        // price that was charged.
        par.Add("Name", item.gameObject.name);
        par.Add("Type", "Shop");
        par.Add("Price", item.GetBuyAbleParams().Cost);
        par.Add("Currency", item.GetBuyAbleParams().Currency);

        GameCenterController.ReportEvent("BUY_ITEM", par);
    }

    /// <summary>
    /// Adds count (negative to take away) to an existing slot entry, and the slot must already hold
    /// one or the indexer throws. In the bag, a total of 0 or less removes the slot: count 1 plus
    /// -1 gives 0, so ClearSlot drops it. The chest path only adjusts the count and notifies, and
    /// removes nothing.
    /// </summary>
    public void AddToSlot(bool inventory, int slot, int count)
    {
        if (inventory)
        {
            inventoryChanged = true;

            inventoryItems[slot].count += count;

            if (inventoryItems[slot].count <= 0)
            {
                ClearSlot(true, slot);
                if (OnInventoryItemsChange != null)
                {
                    OnInventoryItemsChange(slot, null);
                }
            }
            else if (OnInventoryItemsChange != null)
            {
                OnInventoryItemsChange(slot, inventoryItems[slot]);
            }
        }
        else
        {
            chestChanged = true;

            chestItems[slot].count += count;

            if (OnChestItemsChange != null)
            {
                OnChestItemsChange(slot, chestItems[slot]);
            }
        }
    }

    /// <summary>
    /// Получить номер ячейки для покупки (или выдачи?)
    /// </summary>
    /// <param name="guid">Для того вида предмета</param>
    public int GetSlotForBuy(Guid guid, bool onlyInventory = true)
    {
        // Marks this as a bag search for SetItemToSlot; GetSlotForBuyInChest flips the flag to
        // false if the fallback runs.
        changeInventory = true;
        int emptySlot = -1;
        int usedSlot = -1;
        // Keeps the first free unlocked slot and the first slot of the same GUID with room.
        // Example: slot 0 holds another item, 1 is free, and 2 holds the same item at count 0;
        // this gives emptySlot 1 and usedSlot 2, and 2 is returned because a matching slot wins
        // over an empty one.
        for (int i = 0; i < MAX_ITEMS_IN_INVENTORY; i++)
        {
            // Locked slots count neither as free nor as reusable.
            if (IsBlocked(i))
            {
                continue;
            }

            if (!inventoryItems.ContainsKey(i))
            {
                if (emptySlot == -1)
                {
                    emptySlot = i;
                }
            }
            else
            {
                if (inventoryItems[i].item.ItemGUID == guid && usedSlot == -1 && inventoryItems[i].count < MAX_ITEM_IN_INVENTORY_SLOT)
                {
                    usedSlot = i;
                }

                // The early exit is checked only on occupied slots, so a scan that ends on an
                // empty slot simply runs to the end.
                if (usedSlot != -1 && emptySlot != -1)
                {
                    break;
                }
            }
        }

        // When no slot is found, a bag-only request throws; otherwise the search moves on to the
        // chest, which may throw as well.
        if (usedSlot == -1 && emptySlot == -1)
        {
            if (onlyInventory)
            {
                throw new NotEnoughEmptySlotsException();
            }
            else
            {
                return GetSlotForBuyInChest(guid);
            }
        }

        return usedSlot == -1 ? emptySlot : usedSlot;
    }

    #endregion

    #region updaters

    /// <summary>
    /// Runs the same search as GetSlotForBuy over all 15 chest slots, without a lock check. It also
    /// sets changeInventory to false so that SetItemToSlot writes into the chest.
    /// </summary>
    public int GetSlotForBuyInChest(Guid guid)
    {
        int emptySlot = -1;
        int usedSlot = -1;

        changeInventory = false;
        for (int i = 0; i < MAX_ITEMS_IN_CHEST; i++)
        {
            if (!chestItems.ContainsKey(i))
            {
                if (emptySlot == -1)
                {
                    emptySlot = i;
                }
            }
            else
            {
                if (chestItems[i].item.ItemGUID == guid && usedSlot == -1 && chestItems[i].count < MAX_ITEM_IN_CHEST_SLOT)
                {
                    usedSlot = i;
                }

                if (usedSlot != -1 && emptySlot != -1)
                {
                    break;
                }
            }
        }

        if (usedSlot == -1 && emptySlot == -1)
        {
            // A full chest throws NotEnoughEmptySlotsException.
            throw new NotEnoughEmptySlotsException();
        }

        return usedSlot == -1 ? emptySlot : usedSlot;
    }

    /// <summary>
    ///  Поменять местами ячейки инвентаря и сундука
    /// </summary>
    /// <param name="chestSlot">Номер ячейки в сундуке</param>
    /// <param name="bagSlot">Номер ячейки в инвентаре</param>
    public void ReplaceBagSlotAndChestSlot(int chestSlot, int bagSlot)
    {
        // Both sides are marked dirty even when both slots are empty.
        inventoryChanged = true;
        chestChanged = true;

        // Each item moves to the other side.
        ItemData bagItemData = inventoryItems.ContainsKey(bagSlot) ? inventoryItems[bagSlot] : null;
        ItemData chestItemData = chestItems.ContainsKey(chestSlot) ? chestItems[chestSlot] : null;

        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG);

        // Assigning and then removing on null keeps an invariant: the dictionaries never store a
        // null ItemData, and an empty slot is simply absent.
        inventoryItems[bagSlot] = chestItemData;
        if (chestItemData == null)
        {
            inventoryItems.Remove(bagSlot);
        }

        chestItems[chestSlot] = bagItemData;
        if (bagItemData == null)
        {
            chestItems.Remove(chestSlot);
        }

        // Each side gets one event carrying what now sits in its slot, or null for an emptied
        // slot.
        if (OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange(bagSlot, chestItemData);
        }

        if (OnChestItemsChange != null)
        {
            OnChestItemsChange(chestSlot, bagItemData);
        }
    }

    /// <summary>
    /// Поменять местами ячейки сундука
    /// </summary>
    /// <param name="chestSlot">Номер первой ячейки в сундуке</param>
    /// <param name="chestSlotTo">Номер второй ячейки в сундуке</param>
    public void ReplaceChestSlotAndChestSlot(int chestSlot, int chestSlotTo)
    {
        chestChanged = true;

        ItemData toSlotData = chestItems.ContainsKey(chestSlotTo) ? chestItems[chestSlotTo] : null;
        ItemData fromSlotData = chestItems.ContainsKey(chestSlot) ? chestItems[chestSlot] : null;

        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG);

        // The destination is written first. If both indices are equal, the second write puts back
        // the same data, so a self-swap leaves the slot unchanged but still raises two events.
        chestItems[chestSlotTo] = fromSlotData;
        if (fromSlotData == null)
        {
            chestItems.Remove(chestSlotTo);
        }

        chestItems[chestSlot] = toSlotData;
        if (toSlotData == null)
        {
            chestItems.Remove(chestSlot);
        }

        if (OnChestItemsChange != null)
        {
            OnChestItemsChange(chestSlotTo, fromSlotData);
        }

        if (OnChestItemsChange != null)
        {
            OnChestItemsChange(chestSlot, toSlotData);
        }
    }

    /// <summary>
    /// Поменять местами ячейки инвентаря
    /// </summary>
    /// <param name="bagSlot">Номер первой ячейки в инвентаре</param>
    /// <param name="bagSlotTo">Номер второй ячейки в инвентаре</param>
    public void ReplaceBagSlotAndBagSlot(int bagSlot, int bagSlotTo)
    {
        // The bag is marked dirty before the equal-slot check, so even a no-op swap causes the bag
        // to be written on the next Save.
        inventoryChanged = true;

        if (bagSlot == bagSlotTo)
        {
            return;
        }

        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG);

        ItemData toSlotData = inventoryItems.ContainsKey(bagSlotTo) ? inventoryItems[bagSlotTo] : null;
        ItemData fromSlotData = inventoryItems.ContainsKey(bagSlot) ? inventoryItems[bagSlot] : null;

        inventoryItems[bagSlotTo] = fromSlotData;
        if (fromSlotData == null)
        {
            inventoryItems.Remove(bagSlotTo);
        }

        inventoryItems[bagSlot] = toSlotData;
        if (toSlotData == null)
        {
            inventoryItems.Remove(bagSlot);
        }

        if (OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange(bagSlotTo, fromSlotData);
        }

        if (OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange(bagSlot, toSlotData);
        }
    }

    /// <summary>
    /// A missing slot reads as 0, which lets SetItemToSlot add the first unit to an empty slot.
    /// </summary>
    private int GetItemsCount(int slot)
    {
        if (inventoryItems.ContainsKey(slot))
        {
            return inventoryItems[slot].count;
        }

        return 0;
    }

    /// <summary>
    /// Установить item в слот
    /// </summary>
    public void SetItemToSlot(AbstractItem item, bool onlyInventory, int count = -1)
    {
        // Picks the slot, and through changeInventory the side; with onlyInventory true a full bag
        // throws before anything changes.
        int slot = GetSlotForBuy(item.ItemGUID, onlyInventory);

        if (changeInventory)
        {
            inventoryChanged = true;
        }
        else
        {
            chestChanged = true;
        }

        int newCount = 0;
        if (changeInventory)
        {
            // A count of -1 means adding one unit to what the slot holds, and any other value
            // replaces the count. With a slot at 0, count -1 gives newCount 1 and count 3 gives
            // newCount 3.
            newCount = count == -1 ? GetItemsCount(slot) + 1 : count;
        }
        else
        {
            newCount = count == -1 ? GetItemsCountInChest(slot, true) + 1 : count;
        }

        if (changeInventory)
        {
            // A result of zero or less removes the slot without raising an event.
            if (item == null || newCount <= 0)
            {
                if (inventoryItems.ContainsKey(slot))
                {
                    inventoryItems.Remove(slot);
                }

                return;
            }

            if (inventoryItems.ContainsKey(slot))
            {
                inventoryItems[slot].count = newCount;
            }
            else
            {
                // A new entry gets 1 for count -1 and the given count otherwise, which equals
                // newCount because an empty slot counted as 0.
                inventoryItems.Add(slot, new ItemData(item, count == -1 ? 1 : count));
            }

            if (OnInventoryItemsChange != null)
            {
                OnInventoryItemsChange(slot, inventoryItems[slot]);
            }
        }
        else
        {
            if (item == null || newCount <= 0)
            {
                if (chestItems.ContainsKey(slot))
                {
                    chestItems.Remove(slot);
                }

                return;
            }

            if (chestItems.ContainsKey(slot))
            {
                chestItems[slot].count = newCount;
            }
            else
            {
                chestItems.Add(slot, new ItemData(item, count == -1 ? 1 : count));
            }

            if (OnChestItemsChange != null)
            {
                Debug.Log(slot + " " + inventoryItems.Count);
                OnChestItemsChange(slot, chestItems[slot]);
            }
        }
    }

    /// <summary>
    /// Установить Item в конкретный слот. Нужно убедиться, что такого итема ранее в этом слоте не было.
    /// </summary>
    /// <param name="item">Item</param>
    /// <param name="slot">Слот</param>
    public void SetItemToChestSlot(AbstractItem item, int slot)
    {
        // Writes one unit to a known chest slot without a search. An existing entry only has its
        // count reset to 1 and keeps its stored item.
        chestChanged = true;

        // A null item removes the slot silently, with no event.
        if (item == null)
        {
            if (chestItems.ContainsKey(slot))
            {
                chestItems.Remove(slot);
            }

            return;
        }

        if (chestItems.ContainsKey(slot))
        {
            chestItems[slot].count = 1;
        }
        else
        {
            chestItems.Add(slot, new ItemData(item, 1));
        }

        if (OnChestItemsChange != null)
        {
            Debug.Log(slot + " " + inventoryItems.Count);
            OnChestItemsChange(slot, chestItems[slot]);
        }
    }

    /// <summary>
    /// Очистить указанный слот
    /// </summary>
    public void ClearSlot(bool inventory, int slot)
    {
        // The bag is marked dirty on every call, including chest clears, which mark the chest too.
        inventoryChanged = true;

        Dictionary<int, ItemData> dictionary;
        if (inventory)
        {
            dictionary = inventoryItems;
        }
        else
        {
            chestChanged = true;
            dictionary = chestItems;
        }

        // Clearing an absent slot is allowed and still raises the null event.
        if (dictionary.ContainsKey(slot))
        {
            dictionary.Remove(slot);
        }

        if (inventory && OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange(slot, null);
        }

        if (!inventory && OnChestItemsChange != null)
        {
            OnChestItemsChange(slot, null);
        }
    }

    /// <summary>
    /// Получить количество предметов в ячейке инвентаря
    /// </summary>
    public int GetItemsCountInInventory(int slot)
    {
        // Throws KeyNotFoundException when the slot holds nothing.
        return inventoryItems[slot].count;
    }


    /// <summary>
    /// With checkNull an absent slot reads as 0; without it, an absent slot throws.
    /// </summary>
    public int GetItemsCountInChest(int slot, bool checkNull = false)
    {
        if (checkNull)
        {
            if (chestItems.ContainsKey(slot))
            {
                return chestItems[slot].count;
            }

            return 0;
        }

        return chestItems[slot].count;
    }

    /// <summary>
    /// Returns the count of the first entry with the given GUID whose count is below 10, or 0 when
    /// there is none.
    /// </summary>
    private int GetCountOfItemsinDictionary(Dictionary<int, ItemData> dict, Guid guid)
    {
        // entry.Value is read before its null check, so a null ItemData throws here; a
        // default pair (no match) gives 0.
        var valuePair = dict.FirstOrDefault(
            entry => entry.Value.item.ItemGUID == guid && (entry.Value == null || entry.Value.count < 10));


        if (valuePair.Value == null)
        {
            return 0;
        }
        return valuePair.Value.count;
    }

    #endregion

    #region get items

    /// <summary>
    /// Returns null for a GUID string that was never registered.
    /// </summary>
    public AbstractItem GetItemPrefab(string guid)
    {
        AbstractItem item = null;
        items.TryGetValue(guid, out item);
        return item;
    }

    /// <summary>
    /// Returns catalogue items that are buyable with any currency other than Real, that is gold or
    /// crystals.
    /// </summary>
    public List<AbstractItem> GetBuyableItems()
    {
        return items.Values
                          .Where(i => i.IsBuyable() && !(i.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Real))
                          .ToList();
    }

    /// <summary>
    /// Returns only the buyable items priced in real money.
    /// </summary>
    public List<AbstractItem> GetDonatItems()
    {
        return items.Values
            .Where(i => i.IsBuyable() && i.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Real)
            .ToList();
    }

    #endregion

    #region save load

    /// <summary>
    /// Each collection is written to its own record only when its dirty flag is set or full is
    /// true. Every flag is cleared at the end, whether or not anything was written.
    /// </summary>
    public void Save(bool full)
    {
        if (inventoryChanged || full)
        {
            List<SaveItemData> invData = new List<SaveItemData>();
            // Each entry is stored as GUID string, count and slot index, which Load uses to
            // rebuild the same slot layout.
            inventoryItems.ToList()
                .ForEach(pair => invData.Add(new SaveItemData(pair.Value.item.ItemGUID.ToString(), pair.Value.count, pair.Key)));

            // Reuses the existing record when there is one; otherwise it creates one with the same
            // id.
            DBParametrData data = Singleton<DBController>.Instance.GetParamData(1400);
            if (data == null)
            {
                data = new DBParametrData(1400);
            }

            data.StringValue = DBController.SerializeObject(invData);

            Singleton<DBController>.Instance.AddObject(data);

            data = Singleton<DBController>.Instance.GetParamData(1400);
        }

        if (chestChanged || full)
        {
            List<SaveItemData> chestData = new List<SaveItemData>();
            chestItems.ToList()
                .ForEach(pair => chestData.Add(new SaveItemData(pair.Value.item.ItemGUID.ToString(), pair.Value.count, pair.Key)));

            DBParametrData data = Singleton<DBController>.Instance.GetParamData(1300);
            if (data == null)
            {
                data = new DBParametrData(1300);
            }

            data.StringValue = DBController.SerializeObject(chestData);

            Singleton<DBController>.Instance.AddObject(data);
        }

        if (keysChanged || full)
        {
            List<SaveItemData> keysData = new List<SaveItemData>();
            // Keys are stored as GUID string and count without a slot, and the record's BoolValue
            // also carries whether a master key was ever bought.
            keyItems.ToList().ForEach(pair => keysData.Add(new SaveItemData(pair.Key, pair.Value)));

            DBParametrData data = Singleton<DBController>.Instance.GetParamData(1500);
            if (data == null)
            {
                data = new DBParametrData(1500);
            }

            data.StringValue = DBController.SerializeObject(keysData);
            data.BoolValue = IsMasterKeyWasBought();
            Singleton<DBController>.Instance.AddObject(data);
        }

        // Lock states become one character per bag slot, with '1' for locked: the first-launch
        // array {false,false,false,true,true,true} saves as "000111". blockData must have been set
        // by Load before this runs.
        if (saveBlockData || full)
        {
            string s = string.Empty;
            for (var i = 0; i < blockedSlots.Length; i++)
            {
                s += blockedSlots[i] ? '1' : '0';
            }

            blockData.StringValue = s;

            Singleton<DBController>.Instance.AddObject(blockData);
        }

        saveBlockData = false;
        inventoryChanged = false;
        chestChanged = false;
        keysChanged = false;
    }

    


    public void NewSave(bool full)
    {
        Save(full);
    }

    /// <summary>
    /// Resets all three collections, then either seeds first-launch contents or rebuilds them from
    /// saved records.
    /// </summary>
    public void Load()
    {
        inventoryItems = new Dictionary<int, ItemData>();
        keyItems = new Dictionary<string, int>();
        chestItems = new Dictionary<int, ItemData>();

        DBParametrData inventoryData = Singleton<DBController>.Instance.GetParamData(1400);
        blockData = Singleton<DBController>.Instance.GetParamData(1450);
        // A missing bag record is taken as first launch, whatever the other records hold.
        if (inventoryData == null)
        {
            // On first launch slots 0–2 are open and 3–5 are locked; a true value in blockedSlots
            // means the slot is blocked, so IsBlocked returns the stored flag as is.
            blockedSlots = new[] {false, false, false, true, true, true};

            saveBlockData = true;
            blockData = new DBParametrData(1450);

            // Each default unit is placed separately. The bare GetSlotForBuy throws when the bag
            // has no room, which sends that unit to the chest path instead. SetItemToSlot with
            // count 1 then sets the slot count to 1.
            if (defaultItemsInventory != null && defaultItemsInventory.Any())
            {
                defaultItemsInventory.ToList().ForEach(
                    defaultItem =>
                    {
                        for (int i = 0; i < defaultItem.count; i++)
                        {
                            try
                            {
                                Singleton<InventoryItemsController>.Instance.GetSlotForBuy(defaultItem.item.ItemGUID);
                                Singleton<InventoryItemsController>.Instance.SetItemToSlot(defaultItem.item, true, 1);
                            }
                            catch (Exception)
                            {
                                Singleton<InventoryItemsController>.Instance.GetSlotForBuy(defaultItem.item.ItemGUID, false);
                                Singleton<InventoryItemsController>.Instance.SetItemToSlot(defaultItem.item, false, 1);
                            }
                        }
                    });
            }

            // Chest defaults go in one unit per slot, through the chest search and
            // SetItemToChestSlot; a full chest throws out of Load.
            if (defaultItemsChest != null && defaultItemsChest.Any())
            {
                AbstractItem chestItem = null;
                defaultItemsChest.ToList().ForEach(
                    defaultItem =>
                    {
                        for (int i = 0; i < defaultItem.count; i++)
                        {
                            chestItem = defaultItem.item;
                            if (chestItem == RandomDefaultItem)
                            {
                                chestItem = RandomReplaceDefaultItems[UnityEngine.Random.Range(0, RandomReplaceDefaultItems.Length)];
                            }

                            var slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuyInChest(chestItem.ItemGUID);
                            Singleton<InventoryItemsController>.Instance.SetItemToChestSlot(chestItem, slot);
                        }
                    });
            }

            // First launch returns here, so the panel lock states, the master-key flag and the key
            // list below are applied only when a bag record exists.
            return;
        }

        if (blockData == null)
        {
            // With no slot-lock record, every bag slot starts unlocked, since a false entry in
            // blockedSlots means the slot is open.
            blockedSlots = new bool[MAX_ITEMS_IN_INVENTORY];

            saveBlockData = true;
            blockData = new DBParametrData(1450);
        }
        else
        {
            // Reads one character per slot, with '1' meaning locked, so the stored string must be
            // at least six characters long; "000111" locks slots 3 to 5.
            blockedSlots = new bool[MAX_ITEMS_IN_INVENTORY];
            for (int i = 0; i < blockedSlots.Length; i++)
            {
                blockedSlots[i] = blockData.StringValue[i] == '1';
            }
        }

        for (int i = 0; i < blockedSlots.Length; i++)
        {
            // Needs itemPanelController with at least MAX_ITEMS_IN_INVENTORY elements.
            itemPanelController.elements[i].SetBlocked(blockedSlots[i]);
        }

        //--- загружаем данные, о покупке ломика --
        DBParametrData ownMasterKeyData = Singleton<DBController>.Instance.GetParamData(1500);
        if (ownMasterKeyData != null)
        {
            // Without a key record, masterKeyBought keeps its default of false.
            masterKeyBought = ownMasterKeyData.BoolValue;
        }
        //------------------------------------------

        DBParametrData chestData = Singleton<DBController>.Instance.GetParamData(1300);
        // A missing chest (1300) or key (1500) record loads as empty.
        List<SaveItemData> dataInventory = DBController.DeserializeObject<List<SaveItemData>>(inventoryData.StringValue);

        List<SaveItemData> dataChest = chestData == null ? new List<SaveItemData>() : DBController.DeserializeObject<List<SaveItemData>>(chestData.StringValue);
        List<SaveItemData> keyList = ownMasterKeyData == null ? new List<SaveItemData>() : DBController.DeserializeObject<List<SaveItemData>>(ownMasterKeyData.StringValue);

        chestItems = new Dictionary<int, ItemData>();
        // Each saved entry goes back to its saved slot. A GUID missing from the catalogue throws
        // KeyNotFoundException, and a duplicate slot makes Add throw.
        dataChest.ForEach(pair => chestItems.Add(pair.pairKey, new ItemData(items[pair.item.ToString()], pair.count)));

        keyItems = new Dictionary<string, int>();
        keyList.ToList().ForEach(pair => keyItems.Add(pair.item, pair.count));

        keyList.ForEach
            (savedKey =>
                keySticker.AddKey(keysPrefabs.FirstOrDefault(pair => pair.ItemGUIDString.Equals(savedKey.item)), false)
                );

        inventoryItems = new Dictionary<int, ItemData>();
        dataInventory.ForEach(pair => inventoryItems.Add(pair.pairKey, new ItemData(items[pair.item.ToString()], pair.count)));

        // The key sticker is shown only when at least one recorded key has a count above 0.
        if (keyItems.Any(pair => pair.Value > 0))
        {
            foreach (var keyItem in keyItems)
            {
                keySticker.AddKey(keysPrefabs.FirstOrDefault(behaviour => behaviour.ItemGUIDString.Equals(keyItem.Key)), false);
            }

            keySticker.gameObject.SetActive(true);
        }

        if (itemPanelController != null)
        {
            itemPanelController.UpdatePanel();
        }
    }

    /// <summary>
    /// Forwards to ChestController, which decides the next key.
    /// </summary>
    public KeyBehaviour GetNextKey()
    {
        return ChestController.Instance.GetNextKey();
    }

    /// <summary>
    /// Функция собирает все префабы выдаваемых игроку предметов, тем самым создаётся своеобразная база
    /// </summary>
    private void RegisterAllItemsAssets(string path)
    {
        // Loads every asset under the path inside a Resources folder and keeps only GameObjects
        // that carry an AbstractItem component.
        UnityEngine.Object[] allObjects = Resources.LoadAll(path);
        foreach (var item in allObjects)
        {
            if (item is GameObject)
            {
                AbstractItem realItem = (item as GameObject).GetComponent<AbstractItem>();
                if (realItem != null)
                {
                    RegisterPrefab(realItem);
                }
            }
        }

        //sort items by name
        var cache = items;
        items = new Dictionary<string, AbstractItem>();

        // Rebuilds the catalogue by inserting the entries in ascending Name order.
        foreach (var pair in cache.OrderBy(entry => { return entry.Value.Name; }))
        {
            items.Add(pair.Key, pair.Value);
        }
    }

    protected void RegisterPrefab(AbstractItem item)
    {
        if (item != null)
        {
            // Prefabs without a GuidForObject are only logged. When two prefabs share a GUID, the
            // first one registered is kept.
            GuidForObject guid = item.GuidForObject;
            if (guid == null)
            {
                Debug.LogWarning("GUID of " + item.name + " is empty");
            }
            else
            {
                if (!items.ContainsKey(guid.ItemGUID.ToString()))
                {
                    items.Add(guid.ItemGUID.ToString(), item);
                }
            }
        }
    }

    public List<GoldAsGoods> GetListofGoldasGoods()
    {
        // Once built, the list comes from the cache, so later changes to the catalogue are not
        // reflected.
        if (cachedGoldGoods != null)
        {
            return cachedGoldGoods;
        }

        var itemsList = items.Values.Where(i => i is GoldAsGoods).ToList();

        cachedGoldGoods = new List<GoldAsGoods>();
        itemsList.ForEach(item => cachedGoldGoods.Add(item as GoldAsGoods));
        return cachedGoldGoods;
    }

    #endregion

    #region keys

    /// <summary>
    /// Вызывается при добавлении ключа в сумку.
    /// </summary>
    public event Action<KeyBehaviour> OnAddKey;

    /// <summary>
    /// Положить ключ в сумку. Может вернуть false, если такой ключ уже был добавлен.
    /// </summary>
    /// <param name="key">Ключ</param>
    public void AddKeyInBag(KeyBehaviour key)
    {
        // Null keys and keys whose GUID is already recorded are ignored, so each key is stored
        // once with count 1; the sticker gets it with no delay.
        if (key == null)
        {
            return;
        }

        if (keyItems.ContainsKey(key.ItemGUID.ToString()))
        {
            Debug.Log("contains");
            return;
        }

        keyItems.Add(key.ItemGUID.ToString(), 1);
        keySticker.AddKey(key, false);
        keysChanged = true;
        DBController.Instance.AddToDeletableList(key.data);

        if (!keySticker.gameObject.activeInHierarchy)
        {
            keySticker.gameObject.SetActive(true);
        }

        if (OnAddKey != null)
        {
            OnAddKey(key);
        }
    }

    /// <summary>
    /// Положить ключ в сумку. Может вернуть false, если такой ключ уже был добавлен.
    /// </summary>
    /// <param name="key">Ключ</param>
    /// <param name="delay">True, если нужна задержка на открытие сумки</param>
    public void AddKeyInBag(KeyBehaviour key, bool delay)
    {
        // Works like the one-argument overload but passes delay on to the sticker.
        if (key == null)
        {
            return;
        }

        if (keyItems.ContainsKey(key.ItemGUID.ToString()))
        {
            Debug.Log("contains");
            return;
        }

        keyItems.Add(key.ItemGUID.ToString(), 1);
        keysChanged = true;
        DBController.Instance.AddToDeletableList(key.data);

        keySticker.AddKey(key, delay);

        if (!keySticker.gameObject.activeInHierarchy)
        {
            keySticker.gameObject.SetActive(true);
        }

        if (OnAddKey != null)
        {
            OnAddKey(key);
        }
    }

    /// <summary>
    /// Проверить, были ли этот ключ собран ранее
    /// </summary>
    /// <param name="key">Ключ для проверки</param>
    /// <returns>True, если ключ был собран</returns>
    public bool CheckKey(KeyBehaviour key)
    {
        // Matches on the GUID string, the same key format that AddKeyInBag stores.
        return keyItems.ContainsKey(key.ItemGUID.ToString());
    }

    private int GetIndexOfMasterKey()
    {
        // Returns the slot of the first bag entry holding a MasterKey, or -1 when there is none.
        // The dictionary is copied to a list only for indexed access.
        var allItems = inventoryItems.ToList();
        for (var i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].Value != null)
            {
                if (allItems[i].Value.item != null)
                {
                    if (allItems[i].Value.item is MasterKey)
                    {
                        return allItems[i].Key;
                    }
                }
            }
        }

        return -1;
    }

    public bool IsHaveMasterKey()
    {
        return GetIndexOfMasterKey() != -1;
    }

    public void DeleteMasterKey()
    {
        // Removal goes through the panel rather than the dictionary directly.
        itemPanelController.RemoveItem(GetIndexOfMasterKey());
    }

    /// <summary>
    /// Удалить ключ
    /// </summary>
    /// <param name="key">Ключ для удаления</param>
    public void RemoveKey(KeyBehaviour key)
    {
        // Removes the key from the sticker and marks keys dirty even when the key was not
        // recorded.
        Debug.Log("Removekey");
        keySticker.RemoveKey(key);
        keysChanged = true;
        if (keyItems.ContainsKey(key.ItemGUIDString))
        {
            keyItems.Remove(key.ItemGUIDString);
        }
    }

    /// <summary>
    /// Сохранить информацию о том, что игрок когда-либо покупал ключ
    /// </summary>
    public void SaveBuyInfoMasterKey()
    {
        // The flag is saved with the key record, so keysChanged is set to have it written on the
        // next Save.
        masterKeyBought = true;
        keysChanged = true;
    }

    /// <summary>
    /// Получить информацию о том, покупал ли игрок когда-либо ключ
    /// </summary>
    /// <returns>True, если он когда-либо был куплен</returns>
    public bool IsMasterKeyWasBought()
    {
        return masterKeyBought;
    }
    #endregion

    #region random item

    /// <summary>
    /// Получить случайный item. Может вернуть золото или, что нибудь еще.
    /// </summary>
    public AbstractItem GetRandomItem()
    {
        // Picks uniformly among registered items buyable with gold. With none, Random.Range(0, 0)
        // returns 0 and indexing the empty array throws.
        var itemsList = items.Values.Where(
                item => item != null && item.IsBuyable() && item.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Gold)
            .ToArray();

        return itemsList[UnityEngine.Random.Range(0, itemsList.Count())];
    }

    /// <summary>
    ///  Разблокирована ли ячейка
    /// </summary>
    /// <param name="i">Номер ячейки</param>
    public bool IsBlocked(int i)
    {
        // True means locked. The index must lie within 0 to 5, and Load must already have built
        // blockedSlots.
        return blockedSlots[i];
    }

    public void UnBlockInventorySlot(int i)
    {
        // Needs at least the price in crystals, else shows the purchase window instead.
        if (crystalsForUnlockBlock[i] <= CrystalController.Instance.Crystals)
        {
            CrystalController.Instance.AddCrystals(-crystalsForUnlockBlock[i]);

            blockedSlots[i] = false;
            // The new lock state is written on the next Save.
            saveBlockData = true;

            itemPanelController.elements[i].SetBlocked(false);

            if (OnChangeBlockOfInventorySlot != null)
            {
                OnChangeBlockOfInventorySlot(i, false);
            }

            SoundsController.instance.PlaySoundUI(AudioTypes.BUY);
        }
        else
        {
            itemPanelController.Close(true);
            InterfaceController.instance.UniversalAlertWindow.donatWindow.Show(DonatType.DONAT);
        }
    }

    #endregion

    #region serialization

    /// <summary>
    /// Serializable form of the three collections as SaveItemData, with a NAME constant.
    /// </summary>
    [Serializable]
    public class SerializedItems
    {
        public const string NAME = "InventoryItemsController";

        //--------------------------------
        [SerializeField]
        public Dictionary<int, SaveItemData> inventoryItems;

        [SerializeField]
        public Dictionary<int, SaveItemData> chestItems;

        [SerializeField]
        public List<SaveItemData> keyItems;
    }

    #endregion

    #endregion
}
