using System.Globalization;
using UnityEngine;

/// <summary>
/// The dog's body on the map: its saved position, hiding after death and spawning at the kennel.
/// </summary>
public class PlayerController : Singleton<PlayerController> {
    private const int POSITION_PARAM_ID = 5310;

    // The kennel, where the dog spawns and is put after death.
    public Transform spawnPoint;
    // The visible part of the dog.
    public GameObject body;
    // Multiplier of a falling stone's hit; negative, because AddHealth takes damage as a negative value.
    public float StoneHpDegree = -5f;

    private DBParametrData data;

    void Start() {
        this.data = Singleton<DBController>.Instance.GetParamData(POSITION_PARAM_ID);
        if (this.data != null) {
            string[] xy = this.data.StringValue.Split(' ');
            transform.position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }
    }

    public void NewSave() {
        if (this.data == null) {
            this.data = new DBParametrData(POSITION_PARAM_ID);
        }
        Vector3 p = transform.position;
        string value = p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
        // Nothing is written while the dog stays put.
        if (value == this.data.StringValue) {
            return;
        }
        this.data.StringValue = value;
        Singleton<DBController>.Instance.AddObject(this.data);
    }

    public void Hide() {
        this.body.SetActive(false);
    }

    public void Spawn() {
        transform.position = this.spawnPoint.position;
        this.body.SetActive(true);
        DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
    }

    /// <summary>
    /// Puts the dog in the kennel; FinishDie hides it, or DogBehaviour.Start after a restart, once the
    /// body's skeletons have woken. Spawn shows it again on revival.
    /// </summary>
    public void Die() {
        transform.position = this.spawnPoint.position;
    }

    // The dog sells its bag when it comes to the sell place.
    void OnTriggerEnter2D(Collider2D other) {
        if (other.GetComponent<ItemSellCloudBehaviour>() != null) {
            Singleton<BagController>.Instance.SellBag();
        }
    }
}
