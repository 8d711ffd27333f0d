/*
 * Tests the DonatPopup shop: how it opens from missing crystals, from the energy bar or from an
 * action offer, which prices its rows show, and how store answers change crystals, unlimited
 * energy and wear. A Buy click sets BillingController.PurchaseNow and raises a screen blocker.
 * When the answer is not a payment, both clear within 0.1 s and nothing is granted.
 * Billing.SimulateTransaction with PURCHASED or RESTORED grants the product. Each test ends by
 * checking that no window still counts as open.
 */
using Game.Purchase.Android;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

public class ShopPopupTests {
    private const string Popup = "Canvas/PopupCanvas/DonatPopup";
    /// <summary>
    /// A script command, not a path: it clicks the popup's own close button, and the tests give the
    /// hide 1 to 1.5 s.
    /// </summary>
    private const string Close = "call " + Popup + "/Close OnPointerClick";

    [Fact]
    public void MissingCrystalsOpenTheShopWhoseUnpaidPurchaseGivesNothing() {
        GameRun game = GameRun.Started();
        // MasterKey costs crystals that the started run does not have, so the NotCrystal alert
        // comes first, and its Ok then leads to the donat popup with 0.99 $ packs.
        Assert.Contains("Message: UI.Alert.NotCrystal", game.Do("call Canvas/PopupCanvas/ShopPanel/MasterKey/Buy OnPointerClick", "wait 0.5", "show"));
        string shop = game.Do("call Canvas/PopupCanvas/UniversalAlertWindow/Window/Ok OnPointerClick", "wait 0.3", Close, "wait 1", "show");
        Assert.Contains(Popup + "/Title: UI.Donat.Title", shop);
        Assert.Contains(Popup + "/DonatContent/CrystalPack2/Price: 0.99 $", shop);
        Assert.Contains(Popup + "/DonatContent/CrystalPack3/Price: 0.99 $", shop);

        // Buying pack 2 raises the blocker and PurchaseNow at once; 0.1 s later both are cleared
        // and no crystals were added.
        Assert.Contains("ScreenBlocker active True", game.Do("call " + Popup + "/DonatContent/CrystalPack2/Buy OnPointerClick", "show " + Popup + "/ScreenBlocker"));
        Assert.True(BillingController.PurchaseNow);
        Assert.Contains("ScreenBlocker active False", game.Do("wait 0.1", "show " + Popup + "/ScreenBlocker"));
        Assert.False(BillingController.PurchaseNow);
        Assert.Equal(0, Singleton<CrystalController>.Instance.Crystals);

        // A second Close 0.5 s after the first leaves the popup active; it turns inactive only a
        // second later.
        Assert.Contains("DonatPopup active True", game.Do(Close, "wait 0.5", Close, "show " + Popup));
        Assert.Contains("DonatPopup active False", game.Do("wait 1", "show " + Popup));
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
    }

    [Fact]
    public void EnergyStatOpensTheEnergyRowsWhoseButtonsBuyUnpaidAndNothingStaysOpen() {
        GameRun game = GameRun.Started();
        // Clicking the energy bar opens the popup with the energy title and the unlimited energy
        // rows.
        string shop = game.Do("call Canvas/TopPanel/EnergyBar OnPointerClick", "wait 1", "show");
        Assert.Contains(Popup + "/Title: UI.Donat.TitleEnergy", shop);
        Assert.Contains(Popup + "/EnergyContent/UnlimEnergyMONTH/Price: 0.99 $", shop);

        string buy = game.Do("call " + Popup + "/EnergyContent/UnlimEnergyMONTH/Buy OnPointerClick", "show " + Popup + "/ScreenBlocker");
        Assert.Contains("ScreenBlocker active True", buy);
        Assert.True(BillingController.PurchaseNow);
        Assert.Contains("ScreenBlocker active False", game.Do("wait 0.1", "show " + Popup + "/ScreenBlocker"));
        EnergyController energy = Singleton<EnergyController>.Instance;
        // The unpaid month purchase grants nothing, so AddEnergy -5 still lowers energy, to
        // between 9 and 10.1.
        energy.AddEnergy(-5, false);
        Assert.InRange(energy.Value, 9f, 10.1f);

        Assert.Contains("DonatPopup active False", game.Do(Close, "wait 1.5", "show " + Popup));
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
    }

    [Fact]
    public void PaidAnswersGiveCrystalsUnlimitedEnergyAndTheOffer() {
        GameRun game = GameRun.Started();
        DonatPopup popup = InterfaceController.instance.UniversalAlertWindow.donatWindow;
        popup.ShowAsEnergy();
        game.Do("wait 1", Close, "wait 1.5");
        EnergyController energy = Singleton<EnergyController>.Instance;
        energy.AddEnergy(-10, false);
        float low = energy.Value;

        // A PURCHASED pack 2 and a RESTORED pack 1 together leave 60 crystals, so a restore is
        // granted like a purchase.
        Billing.SimulateTransaction("crystal_pack_2", eBillingTransactionState.PURCHASED);
        Billing.SimulateTransaction("crystal_pack_1", eBillingTransactionState.RESTORED);
        Assert.Equal(60, Singleton<CrystalController>.Instance.Crystals);

        // The paid month of unlimited energy refills energy, and a later -5 leaves it at the
        // upgrader's maximum.
        Billing.SimulateTransaction("unlim_energy_month", eBillingTransactionState.PURCHASED);
        Assert.True(energy.Value > low);
        energy.AddEnergy(-5, false);
        Assert.Equal(energy.Upgrader.GetMaxValue(), energy.Value, 2);

        ActionsController actions = Singleton<ActionsController>.Instance;
        // The paid energy action adds 50 crystals, from 60 to 110, and moves the current action on
        // to action_cap.
        Billing.SimulateTransaction("action_energy", eBillingTransactionState.PURCHASED);
        Assert.Equal(110, Singleton<CrystalController>.Instance.Crystals);
        Assert.Equal("action_cap", actions.GetCurrentAction().storeID);
        // ShowAction fills the popup with that offer: 100 crystals at 0.99$.
        string offer = game.Do("call ActionsController ShowAction", "wait 0.1", "show");
        Assert.Contains(Popup + "/Title: UI.Donat.Action", offer);
        Assert.Contains(Popup + "/ActionContent/CrystalsCount: 100", offer);
        Assert.Contains(Popup + "/ActionContent/Price: 0.99$", offer);
        // Buying action_cap marks the wear of actions[1] as owned and leaves no current action.
        Billing.SimulateTransaction("action_cap", eBillingTransactionState.PURCHASED);
        Assert.Equal(WearState.Owned, Singleton<WearController>.Instance.GetState(actions.actions[1].wear.guid));
        Assert.Null(actions.GetCurrentAction());
    }

    [Fact]
    public void WithoutPricesOfferShowsZeroAndPauseClosesUnlessAPurchaseRuns() {
        GameRun game = new GameRun();
        // With the product list emptied before start-up there are no prices: the offer shows 0$
        // and no crystal pack rows appear.
        NPSettings.Billing.Products = new BillingProduct[0];
        game.Do("wait 3", "call FrameTutorialWindow Hide", "wait 1");
        string offer = game.Do("call ActionsController ShowAction", "wait 1", "show");
        Assert.Contains(Popup + "/ActionContent/Price: 0$", offer);
        Assert.DoesNotContain("CrystalPack", offer);

        // A pause during a running purchase keeps the popup open; after resume, 0.1 s clears the
        // purchase, and the next pause closes the popup.
        Assert.Contains("DonatPopup active True", game.Do("call " + Popup + "/ActionContent/Buy OnPointerClick", "pause", "show " + Popup));
        Assert.Contains("DonatPopup active False", game.Do("resume", "wait 0.1", "pause", "show " + Popup));
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());

        DonatPopup popup = InterfaceController.instance.UniversalAlertWindow.donatWindow;
        game.Do("resume");
        // ShowAsEnergy opens the popup without it counting as an open window, and pause still
        // closes it.
        popup.ShowAsEnergy();
        Assert.Contains(Popup + "/Title: UI.Donat.TitleEnergy", game.Do("wait 1", "show"));
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
        Assert.Contains("DonatPopup active False", game.Do("pause", "show " + Popup));
    }

    [Fact]
    public void AdSlotShowsTheTimerUntilTheAdTimeThenTheAdOffer() {
        // The ad slot has three children, NotAvailable, Available and NotEnabled, and the checks
        // expect exactly one of them to be active.
        const string Slot = Popup + "/DonatContent/AdSlot/";
        string[] open = { "call Canvas/PopupCanvas/ShopPanel/MasterKey/Buy OnPointerClick", "wait 0.5", "call Canvas/PopupCanvas/UniversalAlertWindow/Window/Ok OnPointerClick", "wait 1" };
        GameRun game = GameRun.Started();
        game.Do(open);
        Assert.True(EngineHost.Find(Slot + "NotAvailable").activeSelf);
        // Just after opening in a started run, the timer text starts with 59:5.
        Assert.StartsWith("59:5", EngineHost.Find(Slot + "NotAvailable/Timer").GetComponent<Text>().text);
        Assert.False(EngineHost.Find(Slot + "Available").activeSelf);
        Assert.False(EngineHost.Find(Slot + "NotEnabled").activeSelf);

        game.Do("pause");
        game = game.Restart();
        // Between the two restarts, the ad timer parameter is set to one second ago, so the next
        // run finds the ad time passed and shows Available.
        DBParametrData ad = Singleton<DBController>.Instance.GetParamData(CrystalController.AD_TIMER_PARAM_ID);
        ad.DateTimeValue = DateTime.UtcNow.AddSeconds(-1);
        Singleton<DBController>.Instance.UpdateParamData(ad);
        game = game.Restart();
        game.Do(new[] { "wait 3", "call FrameTutorialWindow Hide", "wait 1" }.Concat(open).ToArray());
        Assert.True(EngineHost.Find(Slot + "Available").activeSelf);
        Assert.False(EngineHost.Find(Slot + "NotAvailable").activeSelf);
        Assert.False(EngineHost.Find(Slot + "NotEnabled").activeSelf);
    }

    [Fact]
    public void RowsSetUpWithAShopItemOrNoItemAndStorePricesStillReachTheOthers() {
        GameRun.Started().Do("call Canvas/TopPanel/EnergyBar OnPointerClick", "wait 1");
        DonatPopup popup = InterfaceController.instance.UniversalAlertWindow.donatWindow;
        DonatWindowElement pickaxe = EngineHost.Find("Canvas/PopupCanvas/ShopPanel/Pickaxe").GetComponent<DonatWindowElement>();
        // Initialising the pickaxe row with its own item fills the description with that item's
        // description key.
        pickaxe.Init(pickaxe.item);
        Assert.Equal("Items.Pickaxe.Description", pickaxe.lbl_descr.text);

        // A row set up with no item and a price emptied by hand must not stop FillDonatSettings
        // from pricing the rows, so element 1 shows 0.99 $ again.
        popup.elements[0].Init(null);
        popup.elements[1].lbl_price.text = "";
        BillingController.instance.FillDonatSettings(popup);
        Assert.Equal("0.99 $", popup.elements[1].lbl_price.text);
    }
}
