/*
 * Holds the player's money as an integer, shows it in every listed Text and stores it under
 * parameter id 200, starting at 500 when nothing is saved. AddMoney and AddMoneyWithoutSound set
 * the new total at once and raise MoneyChanged, while a one-second counting coroutine updates the
 * texts and raises MoneyCoroutineChanged for each value in between. SetMoney writes the value
 * straight away. Buy spends only when CanBuy allows it, and CreateMoneyAnimation reuses floating
 * text objects placed over the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MoneyController : Singleton<MoneyController>, ICurrencyController {
    public List<Text> MoneyText;
    public Transform FlyGoldTarget;
    public Sprite Icon;
    private int DefaultValue = 500;
    private DBParametrData data;
    public GameObject moneyAnimation;
    private List<TextMesh> moneyAnimationObjects = new List<TextMesh>();
    public Transform UiCamera;
    public Canvas canvas;

    public MoneyController() {
        Singleton<MoneyController>.Instance = this;
        return;
    }

    public int Money { get; private set; }

    /// <summary>
    /// Raised once per change with the final total.
    /// </summary>
    public event EventHandler<MoneyChangedArgs> MoneyChanged;

    /// <summary>
    /// Raised for each value shown while the count runs, ending with the total.
    /// </summary>
    public event EventHandler<MoneyChangedArgs> MoneyCoroutineChanged;

    private void WriteValue(string value) {
        this.MoneyText.ForEach(t => t.text = value);
    }

    private void Start() {
        this.WriteValue(this.Money.ToString());
        return;
    }

    /// <summary>
    /// Public, because Load calls it again to reload the saved value.
    /// </summary>
    public void Awake() {
        this.data = Singleton<DBController>.Instance.GetParamData(200);
        if (this.data != null) {
            this.SetMoney(this.data.IntValue);
        } else {
            this.SetMoney(this.DefaultValue);
        }
    }

    public void Save() {
        if (this.data == null) {
            this.data = Singleton<DBController>.Instance.GetParamData(200);
        }
        if (this.data == null) {
            this.data = new DBParametrData(200);
        }
        // Nothing is written when the stored value already matches; otherwise AddObject is used
        // for both new and existing records.
        if (this.data.IntValue == this.Money) {
            return;
        }
        this.data.IntValue = this.Money;
        Singleton<DBController>.Instance.AddObject<DBParametrData>(this.data, false);
    }

    public void SetMoney(int value) {
        this.Money = value;
        this.WriteValue(this.Money.ToString());
        this.RaiseEvent(this.MoneyChanged, this.Money.ToString());
        return;
    }

    public void AddMoney(int value) {
        if (value > 0) {
            // Only gains count toward the money achievement.
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_MONEY, value);
        }
        // Stops a running count so two coroutines do not write the texts; the new one starts from
        // Money, which already holds the previous target.
        base.StopAllCoroutines();
        // Never below zero; 30 minus 50 gives 0.
        int newMoney = ((this.Money + value) > 0) ? (this.Money + value) : 0;
        base.StartCoroutine(CurrencyControllerEnumerator.Coroutine(this.Money, newMoney, s => this.WriteValue(s), delegate (int m) {
            this.RaiseEvent(this.MoneyCoroutineChanged, m.ToString());
            return;
        }));
        this.Money = newMoney;
        this.RaiseEvent(this.MoneyChanged, this.Money.ToString());
        if (value > 0) {
            SoundsController.instance.PlaySoundUI(AudioTypes.GOLD_GET);
        }
    }

    public void AddMoneyWithoutSound(int value) {
        base.StopAllCoroutines();
        int newMoney = ((this.Money + value) > 0) ? (this.Money + value) : 0;
        if (value > 0) {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_MONEY, value);
        }
        base.StartCoroutine(CurrencyControllerEnumerator.Coroutine(this.Money, newMoney, s => this.WriteValue(s), delegate (int m) {
            this.RaiseEvent(this.MoneyCoroutineChanged, m.ToString());
            return;
        }));
        this.Money = newMoney;
        this.RaiseEvent(this.MoneyChanged, this.Money.ToString());
        return;
    }

    private void RaiseEvent(EventHandler<MoneyChangedArgs> handler, string value) {
        if (handler != null) {
            handler(this, new MoneyChangedArgs { Value = value });
        }
    }

    public void CreateMoneyAnimation(string s) {
        // Reuses an inactive text; a new object is made under UiCamera only when every pooled one
        // is in use.
        TextMesh textMesh = this.moneyAnimationObjects.FirstOrDefault<TextMesh>(mesh => !mesh.gameObject.activeInHierarchy);
        if (textMesh == null) {
            GameObject animationObject = UnityEngine.Object.Instantiate<GameObject>(this.moneyAnimation);
            animationObject.transform.SetParent(this.UiCamera);
            animationObject.transform.localScale = new Vector3(1f, 1f, 1f);
            // The TextMesh sits on the first child, and its parent is the root that gets activated
            // and moved.
            textMesh = animationObject.transform.GetChild(0).GetComponent<TextMesh>();
            this.moneyAnimationObjects.Add(textMesh);
        }
        textMesh.transform.parent.gameObject.SetActive(true);
        Vector3 viewportPos = Camera.main.WorldToViewportPoint(Singleton<PlayerController>.Instance.transform.position);
        RectTransform canvasRect = this.canvas.GetComponent<RectTransform>();
        Vector3 localPos;
        // Viewport to canvas-centred position; viewport x 0.75 across a width of 800 gives 600
        // minus 400, which is 200.
        localPos.x = (canvasRect.rect.width*viewportPos.x) - (canvasRect.rect.width/2f);
        localPos.y = (canvasRect.rect.height*viewportPos.y) - (canvasRect.rect.height/2f);
        localPos.z = 0f;
        textMesh.transform.parent.localPosition = localPos;
        textMesh.text = s;
    }

    public bool CanBuy(int value) {
        return this.Money >= value;
    }

    public void Buy(int value) {
        // Does nothing when money is short; an exact balance can still buy.
        if (this.CanBuy(value)) {
            this.AddMoney(-value);
        }
    }

    public void NewSave() {
        this.Save();
        return;
    }

    public void Load() {
        this.Awake();
    }

    [Serializable]
    private class SerializedMoney {
        public const string NAME = "MoneyController";
        [SerializeField]
        public int Money;

        public SerializedMoney() {
        }
    }

    /// <summary>
    /// Event payload carrying the money as a string.
    /// </summary>
    public class MoneyChangedArgs : EventArgs {
        public string Value;

        public MoneyChangedArgs() {
        }
    }
}
