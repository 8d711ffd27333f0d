using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the roll balls the dog has found. A ball flies to the sticker, which shows the count and
/// hides again stickerShowTime seconds after the last ball.
/// </summary>
public class RollController : MonoBehaviour {
    private const int BALLS_PARAM_ID = 5320;

    public static RollController instance;

    public Transform sticker;
    public Text countText;
    public float stickerShowTime = 2f;

    public int Balls { get; private set; }

    private DBParametrData data;

    void Awake() {
        instance = this;
        this.data = Singleton<DBController>.Instance.GetParamData(BALLS_PARAM_ID);
        if (this.data != null) {
            this.Balls = this.data.IntValue;
        }
        this.countText.text = this.Balls.ToString();
    }

    public void OnGetBall() {
        this.Balls++;
        this.countText.text = this.Balls.ToString();
        CancelInvoke("HideSticker");
        Invoke("HideSticker", this.stickerShowTime);
    }

    private void HideSticker() {
        this.sticker.gameObject.SetActive(false);
    }

    public void NewSave() {
        if (this.data == null) {
            this.data = new DBParametrData(BALLS_PARAM_ID);
        }
        // Nothing is written when the stored count already matches.
        if (this.data.IntValue == this.Balls) {
            return;
        }
        this.data.IntValue = this.Balls;
        Singleton<DBController>.Instance.AddObject(this.data);
    }
}
