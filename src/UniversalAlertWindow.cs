using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one alert of the game: no free bag slot, not enough gold for an item or not enough
/// crystals. For crystals the OK button leads on to the shop.
/// </summary>
public class UniversalAlertWindow : AbstractWindow<UniversalAlertWindow> {
    private enum AlertType {
        NotSlot,
        NotGold,
        NotCrystal
    }

    public DonatPopup donatWindow;
    public GameObject window;
    public Text message;
    public Image icon;

    private AlertType type;

    protected override void Awake() {
        base.Awake();
        if (this.window != null) {
            this.window.SetActive(false);
        }
    }

    public void ShowAndInitAsNotSlot() {
        this.Init(AlertType.NotSlot, "UI.Alert.NotSlot", null);
    }

    public void ShowAndInitAsNotGold(AbstractItem item) {
        this.Init(AlertType.NotGold, "UI.Alert.NotGold", item != null ? item.GetIcon() : null);
    }

    public void ShowAndInitAsNotCrystal() {
        this.Init(AlertType.NotCrystal, "UI.Alert.NotCrystal", null);
    }

    private void Init(AlertType alertType, string textKey, Sprite sprite) {
        this.type = alertType;
        if (this.message != null) {
            this.message.text = LanguageManager.Instance.GetTextValue(textKey);
        }
        if (this.icon != null) {
            this.icon.gameObject.SetActive(sprite != null);
            this.icon.sprite = sprite;
        }
        Show();
    }

    private GameObject Panel {
        get {
            return this.window != null ? this.window : gameObject;
        }
    }

    protected override void ContinueShow() {
        gameObject.SetActive(true);
        this.Panel.SetActive(true);
    }

    public override void Hide() {
        base.Hide();
        this.Panel.SetActive(false);
        OnHide();
    }

    /// <summary>
    /// The OK button: closes the alert; for missing crystals it opens the shop.
    /// </summary>
    public void OnOk() {
        Hide();
        if (this.type == AlertType.NotCrystal && this.donatWindow != null) {
            this.donatWindow.Show(DonatType.DONAT);
        }
    }

    protected override void OnForceClose() {
        this.Panel.SetActive(false);
        OnHide();
    }

    public override void OnApplicationPause(bool pause) {
        if (pause && this.Panel.activeInHierarchy) {
            this.OnForceClose();
        }
    }
}
