using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveResumeTests {
    static string Dump() {
        var inv = Singleton<InventoryItemsController>.Instance;
        var map = Singleton<MapController>.Instance;
        string s = "money=" + Singleton<MoneyController>.Instance.Money + " cr=" + Singleton<CrystalController>.Instance.Crystals
            + " hp=" + Singleton<HealthController>.Instance.Bar.Value + " en=" + Singleton<EnergyController>.Instance.Bar.Value + " food=" + Singleton<FoodController>.Instance.Bar.Value
            + " dog=" + DogBehaviour.instance.transform.position
            + " bag=" + string.Join(",", Singleton<BagController>.Instance.Items.Select(i => i.name + ":" + i.state))
            + " items=" + string.Join(",", Singleton<ItemsController>.Instance.Items.Select(i => i.name + ":" + i.state + "@" + i.transform.position))
            + " inv=" + string.Join(",", inv.inventoryItems.Select(p => p.Key + ":" + p.Value?.item?.name + "x" + p.Value?.count))
            + " chest=" + string.Join(",", inv.chestItems.Select(p => p.Key + ":" + p.Value?.item?.name + "x" + p.Value?.count))
            + " keys=" + string.Join(",", inv.keyItems.Select(p => p.Key + ":" + p.Value))
            + " blocked=" + string.Join(",", inv.itemPanelController.elements.Select(e => e.IsBlocked))
            + " blocks=" + string.Join(",", new[] { new Vector2(6, 0), new Vector2(6, -1), new Vector2(7, -1), new Vector2(6, -2) }.Select(v => v + ":" + map.getBC(v)?.GetType().Name));
        return s;
    }

    [Fact]
    public void Explore() {
        GameRun game = new GameRun();
        string o = game.Do("wait 3", "call Controllers/MoneyController Buy 120", "call Controllers/CrystalController AddCrystals 7",
            "touch 6 0", "wait 3", "touch 6 -1", "wait 3", "touch 7 -1", "wait 3", "wait 11");
        string a = Dump();
        game = game.Restart();
        o += game.Do("wait 3");
        string b = Dump();
        File.WriteAllText("/tmp/explore5.txt", o + "\n" + a + "\n" + b + "\n");
    }

    static int Stored() { var d = Singleton<DBController>.Instance.GetParamData(200); return d == null ? -1 : d.IntValue; }

    [Fact]
    public void Explore2() {
        GameRun game = new GameRun();
        string o = game.Do("pause", "wait 0.1", "pause", "wait 3", "show Controllers/DBController");
        o += "\nstored=" + Stored() + " t=" + Time.time;
        game.Do("call Controllers/MoneyController Buy 120", "touch 6 0", "wait 3", "touch 6 -1", "wait 3", "touch 7 -1", "wait 3", "pause");
        o += "\nstored after pause=" + Stored() + " t=" + Time.time;
        string a = Dump();
        game = game.Restart();
        o += game.Do("wait 3");
        string b = Dump();
        o += "\nnow autosave timing";
        game.Do("call Controllers/MoneyController Buy 100");
        for (int k = 0; k < 14; k++) { game.Do("wait 1"); o += "\n t=" + Time.time + " stored=" + Stored() + " saving=" + Singleton<DBController>.Instance.autoSavingNow; }
        File.WriteAllText("/tmp/explore5b.txt", o + "\n" + a + "\n" + b + "\n");
    }

    [Fact]
    public void Explore3() {
        GameRun game = new GameRun();
        string o = "";
        game.Do("wait 3", "call Controllers/MoneyController Buy 120", "call Controllers/CrystalController AddCrystals 7",
            "touch 6 0", "wait 3", "touch 6 -1", "wait 3", "touch 7 -1", "wait 3", "touch 5 -1", "wait 3", "pause");
        string a = Dump();
        game = game.Restart();
        o += game.Do("pause", "wait 3");
        string b = Dump();
        game = game.Restart();
        o += game.Do("wait 0.1");
        string c = Dump();
        game = game.Restart();
        float t0 = -1;
        for (int k = 0; k < 400 && t0 < 0; k++) { game.Do("wait 0.03"); if (Singleton<DBController>.Instance.autoSavingNow && LoadingScreen.loadedMap) t0 = Time.time; }
        File.WriteAllText("/tmp/explore5c.txt", o + "\n" + a + "\n" + b + "\n" + c + "\nfirst autosave at " + t0 + "\n");
    }

    static string P(int id) { var d = Singleton<DBController>.Instance.GetParamData(id); return d == null ? "null" : d.IntValue + "/" + d.FloatValue + "/" + d.StringValue; }
    [Fact]
    public void Explore4() {
        GameRun game = new GameRun();
        string o = "";
        game.Do("wait 3", "touch 6 0", "wait 3", "touch 6 -1", "wait 3", "touch 7 -1", "wait 3", "pause");
        o += "a food=" + P(700) + " bag=" + P(1420) + "\n";
        game = game.Restart();
        o += "b0 food=" + P(700) + " bag=" + P(1420) + "\n";
        o += game.Do("pause");
        o += "b1 food=" + P(700) + " bag=" + P(1420) + "\n";
        game = game.Restart();
        o += "c food=" + P(700) + " bag=" + P(1420) + "\n";
        float t0 = -1;
        for (int k = 0; k < 400 && t0 < 0; k++) { game.Do("wait 0.04"); if (Singleton<DBController>.Instance.autoSavingNow && LoadingScreen.loadedMap) t0 = Time.time; }
        File.WriteAllText("/tmp/explore5d.txt", o + "\nfirst autosave at " + t0 + "\n");
    }
}
