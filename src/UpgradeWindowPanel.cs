using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The upgrade level of one stat (keys: 2 energy, 3 food, 4 health, 5 light). Each level has its
/// maximum in maxValues and its gold price in prices; saved under param 6120 + key.
/// </summary>
public class UpgradeWindowPanel : MonoBehaviour {
    private const int UPGRADE_PARAM_BASE = 6120;

    public float[] maxValues = new float[] { 100f };
    public int[] prices = new int[0];
    public Text levelText;
    public Text priceText;

    public event Action OnUpgrade;

    private static readonly List<UpgradeWindowPanel> loaded = new List<UpgradeWindowPanel>();

    private int key;
    private int level;
    private bool changed;
    private DBParametrData data;

    public void Load(int key) {
        this.key = key;
        this.data = Singleton<DBController>.Instance.GetParamData(UPGRADE_PARAM_BASE + key);
        this.level = this.data != null ? Mathf.Clamp(this.data.IntValue, 0, this.maxValues.Length - 1) : 0;
        this.changed = this.data == null;
        loaded.RemoveAll(panel => panel == null);
        if (!loaded.Contains(this)) {
            loaded.Add(this);
        }
        this.UpdateView();
    }

    public float GetMaxValue() {
        return this.maxValues[Mathf.Clamp(this.level, 0, this.maxValues.Length - 1)];
    }

    public bool CanUpgrade() {
        return this.level < this.maxValues.Length - 1;
    }

    public int GetPrice() {
        return this.level < this.prices.Length ? this.prices[this.level] : 0;
    }

    /// <summary>
    /// The upgrade button: buys the next level for gold, or shows the no-gold cloud.
    /// </summary>
    public void Upgrade() {
        if (!this.CanUpgrade()) {
            return;
        }
        int price = this.GetPrice();
        if (!MoneyController.Instance.CanBuy(price)) {
            if (InterfaceController.instance != null && InterfaceController.instance.noGoldCloud != null) {
                InterfaceController.instance.noGoldCloud.gameObject.SetActive(true);
            }
            return;
        }
        MoneyController.Instance.Buy(price);
        this.level++;
        this.changed = true;
        this.UpdateView();
        if (this.OnUpgrade != null) {
            this.OnUpgrade();
        }
    }

    public void Save() {
        if (!this.changed) {
            return;
        }
        if (this.data == null) {
            this.data = new DBParametrData(UPGRADE_PARAM_BASE + this.key);
        }
        this.data.IntValue = this.level;
        Singleton<DBController>.Instance.AddObject(this.data);
        this.changed = false;
    }

    /// <summary>
    /// The dog's level is the lowest level among the loaded stat upgrades.
    /// </summary>
    public static int GetDogLevel() {
        loaded.RemoveAll(panel => panel == null);
        return loaded.Count == 0 ? 0 : loaded.Min(panel => panel.level);
    }

    private void UpdateView() {
        if (this.levelText != null) {
            this.levelText.text = (this.level + 1).ToString();
        }
        if (this.priceText != null) {
            this.priceText.text = this.CanUpgrade() ? this.GetPrice().ToString() : "-";
        }
    }
}
