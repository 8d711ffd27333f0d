/*
 * Drives shader light radii around the player. Each frame it eases the main light material's
 * radius toward a radius that depends on depth and the eye upgrade, and passes up to seven
 * on-screen torches to the shader through a small texture. A separate UI light material runs
 * closing and opening animations for death, the tutorial and collection windows as coroutines. A
 * sleep material shrinks toward a small radius while the player sleeps or is dead. Torches
 * register through AddLight and RemoveLight, and the same list answers the distance queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LightController : Singleton<LightController> {
    public Camera standartCanvas;
    public Camera popupAlertCamera;

    public Material LightMaterial;
    public Material LightMaterialUI;
    public Material lightSleepMaterial;

    public UpgradeWindowPanel Upgrader;

    private const int EYE_U_KEY_ID = 5;

    private float lighters = 1f;
    private bool sleepingLight;
    private float sleepingRad;
    private bool sleepingCoroutineIsWorking;

    public DeathContoller deathController;
    public SleepController sleepController;

    /// <summary>
    /// Seconds for each half of the death light animation.
    /// </summary>
    public float deathTime;
    public bool deathCoroutine;

    public GameObject uilightGO;

    public GameObject sleeplightGO;

    public float sleepRad;

    private bool sleep;

    private Vector2 updatePos;
    private float updateRad;
    /// <summary>
    /// Registered torches; their order decides which seven are sent to the shader when more are on
    /// screen.
    /// </summary>
    private List<LighterBehaviour> LightsWithR = new List<LighterBehaviour>();

    public const float SLEEP_RAD = 0.5f;
    /// <summary>
    /// Serves both as the margin around the camera view in UpdateLights and as the decimal base in
    /// GetNextByte.
    /// </summary>
    private const float THRESHOLD = 10f;

    private float windowAnimTime = 0.615f;

    public float maxUIRange = 17f;

    /// <summary>
    /// Radius the main light used last frame; Update eases it, and the window animations reset it.
    /// </summary>
    private float lastRad = 12f;
    private List<LighterBehaviour> visibleLights = new List<LighterBehaviour>(7);
    private IEnumerator deathLightRoutine;
    private Texture2D lightsTexture;

    public LightController() {
        Singleton<LightController>.Instance = this;
    }

    private void Awake() {
        this.sleepRad = this.maxUIRange;
        if (this.LightMaterial == null) {
            throw new NullReferenceException("LightMaterial");
        }
        // Gives each material the render queue of its Image's default material.
        this.LightMaterial.renderQueue = this.GetComponent<Image>().defaultMaterial.renderQueue;
        this.LightMaterialUI.renderQueue = this.uilightGO.GetComponent<Image>().defaultMaterial.renderQueue;
        if (this.Upgrader == null) {
            throw new NullReferenceException("Upgrader");
        }
        this.Upgrader.Load(EYE_U_KEY_ID);
    }

    public void Save() {
        this.Upgrader.Save();
        return;
    }

    /// <summary>
    /// Closes the UI light on the player over deathTime; if the player is still dead, moves them to
    /// the kennel and reopens it to the depth radius at the new position.
    /// </summary>
    private IEnumerator DeathCoroutine() {
        this.uilightGO.SetActive(true);
        Transform playerTransform = Singleton<PlayerController>.Instance.transform;
        float t = 0f;
        float startRad = this.maxUIRange;
        while (t < 1f) {
            // t grows by frame time over deathTime, so deathTime 2 takes about two seconds; an
            // overshoot past 1 on the last frame is clamped by Lerp.
            t += Time.deltaTime / this.deathTime;
            float rad = Mathf.Lerp(startRad, 0f, t);
            this.LightMaterialUI.SetVector("_Point", new Vector4(playerTransform.position.x, playerTransform.position.y, 0f, rad));
            yield return 0f;
        }
        if (!Singleton<DeathContoller>.Instance.IsAlive) {
            Singleton<DeathContoller>.Instance.DieToKennel();
            Singleton<DeathContoller>.Instance.StartDeathCoroutine();
            t = 0f;
            // Restarting from the full range makes the main light ease down again after the
            // reopen.
            this.lastRad = this.maxUIRange;
            while (t < 1f) {
                t += Time.deltaTime / this.deathTime;
                float rad = Mathf.Lerp(0f, this.GetRad(playerTransform.position.y), t);
                this.LightMaterialUI.SetVector("_Point", new Vector4(playerTransform.position.x, playerTransform.position.y, 0f, rad));
                yield return 0f;
            }
        }
        this.deathCoroutine = false;
        this.uilightGO.SetActive(false);
    }

    private void Start() {
        this.uilightGO.SetActive(false);
    }

    public void ShowCollectionWindow(Action onEndAction) {
        base.StartCoroutine(this.WindowShowCoroutine(onEndAction));
        return;
    }

    public void ShowTutorialLight() {
        base.StartCoroutine(this.TutorialFinalShowCoroutine());
        return;
    }

    private IEnumerator TutorialFinalShowCoroutine() {
        this.uilightGO.SetActive(true);
        // The position is read once, so the circle does not follow the player; at four times the
        // window time it ends fully closed with the UI light object left active.
        Vector2 pos = Singleton<PlayerController>.Instance.transform.position;
        float t = 0f;
        float startRad = this.maxUIRange;
        while (t < 1f) {
            t += Time.deltaTime / (this.windowAnimTime * 4f);
            float rad = Mathf.Lerp(startRad, 0f, t);
            this.LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0f, rad));
            yield return 0f;
        }
    }

    public void HideCollectionWindow(Action onEndAction) {
        // Stops every coroutine on this component, including a running show or death light
        // animation, before the hide starts.
        base.StopAllCoroutines();
        base.StartCoroutine(this.WindowHideCoroutine(onEndAction));
        return;
    }

    /// <summary>
    /// Closes over windowAnimTime, runs the action while fully closed, then reopens over twice that
    /// time around the position read at the start.
    /// </summary>
    private IEnumerator WindowShowCoroutine(Action onEndAction) {
        this.uilightGO.SetActive(true);
        Vector2 pos = Singleton<PlayerController>.Instance.transform.position;
        SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_APPEAR);
        float t = 0f;
        float startRad = this.maxUIRange;
        while (t < 1f) {
            t += Time.deltaTime / this.windowAnimTime;
            float rad = Mathf.Lerp(startRad, 0f, t);
            this.LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0f, rad));
            yield return 0f;
        }
        if (onEndAction != null) {
            onEndAction();
        }
        t = 0f;
        this.lastRad = this.maxUIRange;
        while (t < 1f) {
            t += Time.deltaTime / (this.windowAnimTime * 2f);
            float rad = Mathf.Lerp(0f, this.GetRad(pos.y), t);
            this.LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0f, rad));
            yield return 0f;
        }
        this.deathCoroutine = false;
        this.uilightGO.SetActive(false);
    }

    /// <summary>
    /// Closes from the current main radius, runs the action, tells the sound controller the window
    /// closed, then reopens while following the player.
    /// </summary>
    private IEnumerator WindowHideCoroutine(Action onEndAction) {
        this.uilightGO.SetActive(true);
        SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_DISAPPEAR);
        Transform playerTransform = Singleton<PlayerController>.Instance.transform;
        float t = 0f;
        float startRad = this.lastRad;
        while (t < 1f) {
            t += Time.deltaTime / this.windowAnimTime;
            float rad = Mathf.Lerp(startRad, 0f, t);
            this.LightMaterialUI.SetVector("_Point", new Vector4(playerTransform.position.x, playerTransform.position.y, 0f, rad));
            yield return 0f;
        }
        if (onEndAction != null) {
            onEndAction();
        }
        SoundsController.instance.OnWindoworPauseClose(false);
        t = 0f;
        // Setting lastRad to the target radius lets Update continue from there without a jump.
        this.lastRad = this.GetRad(playerTransform.position.y);
        while (t < 1f) {
            t += Time.deltaTime / this.windowAnimTime;
            float rad = Mathf.Lerp(0f, this.GetRad(playerTransform.position.y), t);
            this.LightMaterialUI.SetVector("_Point", new Vector4(playerTransform.position.x, playerTransform.position.y, 0f, rad));
            yield return 0f;
        }
        this.deathCoroutine = false;
        this.uilightGO.SetActive(false);
    }

    public void StartDieLight() {
        this.deathCoroutine = true;
        this.deathLightRoutine = this.DeathCoroutine();
        base.StartCoroutine(this.deathLightRoutine);
    }

    /// <summary>
    /// Cancels only the death light animation and hides the UI light.
    /// </summary>
    public void StopDieLight() {
        this.deathCoroutine = false;
        if (this.deathLightRoutine != null) {
            base.StopCoroutine(this.deathLightRoutine);
        }
        this.uilightGO.SetActive(false);
    }

    public void EnableSleepGO() {
        this.sleeplightGO.SetActive(true);
        this.SleepRad();
    }

    /// <summary>
    /// Targets radius 2 when dead, SLEEP_RAD while sleeping and maxUIRange otherwise. The Lerp
    /// factor is twice frame time over windowAnimTime, about 0.054 at 60 fps. The object turns off
    /// once an awake radius reaches 16, and the circle sits 0.25 below the player.
    /// </summary>
    private void SleepRad() {
        this.sleep = Singleton<SleepController>.Instance.IsSleeping || !Singleton<DeathContoller>.Instance.IsAlive;
        this.sleepRad = Mathf.Lerp(this.sleepRad, this.sleep ? (!Singleton<DeathContoller>.Instance.IsAlive ? 2f : SLEEP_RAD) : this.maxUIRange, ((Time.deltaTime/this.windowAnimTime)*2f));
        if (this.sleepRad >= 16f && !this.sleep) {
            this.sleeplightGO.SetActive(false);
        }
        this.lightSleepMaterial.SetVector("_Point", new Vector4(this.updatePos.x, (this.updatePos.y - 0.25f), 0f, this.sleepRad));
    }

    private void Update() {
        this.updatePos = Singleton<PlayerController>.Instance.transform.position;
        // Moves deltaTime times 5 of the remaining gap each frame, about 8 percent at 60 fps, so
        // depth changes fade in smoothly.
        this.updateRad = Mathf.Lerp(this.lastRad, this.GetRad(this.updatePos.y), (Time.deltaTime*5f));
        this.lastRad = this.updateRad;
        this.LightMaterial.SetVector("_Point", new Vector4(this.updatePos.x, this.updatePos.y, 0f, this.lastRad));
        this.UpdateLights();
        // The sleep radius only updates while its object is active.
        if (this.sleeplightGO.activeInHierarchy) {
            this.SleepRad();
        }
    }

    /// <summary>
    /// Unity calls this on pause; if the player is alive, on the ground and may sleep, both radii
    /// snap to the sleep radius at once.
    /// </summary>
    private void OnApplicationPause(bool value) {
        if (value) {
            if (!Singleton<DeathContoller>.Instance.IsAlive) {
                return;
            }
            if (DogBehaviour.instance.InAir()) {
                return;
            }
            if (!SleepController.CanSleepOnPause()) {
                return;
            }
            this.sleepRad = SLEEP_RAD;
            Vector2 playerPos = Singleton<PlayerController>.Instance.transform.position;
            this.lastRad = SLEEP_RAD;
            this.LightMaterial.SetVector("_Point", new Vector4(playerPos.x, playerPos.y, 0f, this.lastRad));
        }
    }

    private float GetRad(float yPos) {
        // Underground the radius is (15 minus twice the depth beyond the eye bonus) over 5, at
        // least 1 and at most 3; depth 10 with a bonus of 5 gives 1. Above y -1 it blends from 3
        // to 14.4, so y 0 gives 8.7 and y 1 or higher gives 14.4.
        float rad = Mathf.Max(1f, ((15f - (2f*(Mathf.Abs(yPos) - (this.Upgrader.GetMaxValue()*Singleton<BuffController>.Instance.GetDogLightModify()))))/5f));
        if (yPos > -1f) {
            rad = Mathf.Lerp(3f, 14.4f, ((yPos + 1f)/2f));
        } else if (rad > 3f) {
            rad = 3f;
        }
        return rad;
    }

    public bool IsActiveTorchNearPlayer(Vector2 pos) {
        // Uses each torch's Range, while IsNearEnemyLight uses maxRange.
        return this.LightsWithR.Any(light => Vector2.Distance((Vector2)light.transform.position, pos) <= light.Range);
    }

    public LighterBehaviour GetNearestFire() {
        return this.GetNearestFire(Singleton<PlayerController>.Instance.transform.position);
    }

    public LighterBehaviour GetNearestFire(Vector3 pos) {
        float nearestDistance = Single.MaxValue;
        float distance = Single.MaxValue;
        LighterBehaviour nearest = null;
        foreach (LighterBehaviour lighter in this.LightsWithR) {
            distance = Vector2.Distance((Vector2)lighter.transform.position, (Vector2)pos);
            // Only torches whose Range reaches the point count; the closest wins, and null comes
            // back when none reaches it.
            if (distance < nearestDistance && distance < lighter.Range) {
                nearest = lighter;
                nearestDistance = Vector2.Distance((Vector2)lighter.transform.position, (Vector2)pos);
            }
        }
        return nearest;
    }

    public void AddLight(LighterBehaviour r) {
        this.LightsWithR.Add(r);
        this.UpdateLights();
        return;
    }

    public void RemoveLight(LighterBehaviour r) {
        this.LightsWithR.Remove(r);
        this.UpdateLights();
        return;
    }

    public void UpdateLights() {
        if (this.LightsWithR.Count > 0) {
            float height = (2f*Camera.main.orthographicSize);
            float width = (height*Camera.main.aspect);
            // The visible camera area grown by 10 on each side, tested against a square of side
            // maxRange centred on each torch.
            Rect viewRect = new Rect((Camera.main.transform.position.x - (width*0.5f)) - THRESHOLD, (Camera.main.transform.position.y - (height*0.5f)) - THRESHOLD, width + 20f, height + 20f);
            this.visibleLights.Clear();
            for (int i = 0; i < this.LightsWithR.Count; i++) {
                if (viewRect.Overlaps(new Rect(this.LightsWithR[i].transform.position.x - (this.LightsWithR[i].maxRange/2f), this.LightsWithR[i].transform.position.y - (this.LightsWithR[i].maxRange/2f), this.LightsWithR[i].maxRange, this.LightsWithR[i].maxRange))) {
                    this.visibleLights.Add(this.LightsWithR[i]);
                    // At most seven torches are sent, the first seven in list order.
                    if (this.visibleLights.Count >= 7) {
                        break;
                    }
                }
            }
            int count = this.visibleLights.Count;
            if (count > 0) {
                // Each torch uses three texels, for x, y and range. A new texture is allocated on
                // every call, and the previous one is destroyed.
                if (this.lightsTexture != null) {
                    Destroy(this.lightsTexture);
                }
                Texture2D texture = this.lightsTexture = new Texture2D(1, (count*3), TextureFormat.RGBA32, false);
                for (int n = 0; n < count; n++) {
                    texture.SetPixel(0, n * 3, this.EncodeToColor(this.visibleLights[n].transform.position.x));
                    texture.SetPixel(0, n * 3 + 1, this.EncodeToColor(this.visibleLights[n].transform.position.y));
                    texture.SetPixel(0, n * 3 + 2, this.EncodeToColor(this.visibleLights[n].Range));
                }
                texture.Apply();
                this.LightMaterial.SetInt("_LightsSize", count);
                this.LightMaterial.SetTexture("_Lights", texture);
                return;
            }
        }
        // A size of zero tells the shader there are no torches to draw.
        this.LightMaterial.SetInt("_LightsSize", 0);
    }

    /// <summary>
    /// Packs a number under 256 into four bytes: a sign (0 for zero or positive, 255 for negative),
    /// the whole part, then two bytes of two decimal digits each. For example -3.25 becomes 255, 3,
    /// 25, 0. Larger numbers throw.
    /// </summary>
    private Color EncodeToColor(float f) {
        if (Mathf.Abs(f) > 255f) {
            throw new Exception("Encoded number > 255");
        }
        byte sign = (byte)(Mathf.Sign(f) == 1f ? 0 : 255);
        byte whole = (byte)Math.Abs((int)f);
        float rest;
        byte first = LightController.GetNextByte(f, out rest);
        byte second = LightController.GetNextByte(rest, out rest);
        return new Color32(sign, whole, first, second);
    }

    /// <summary>
    /// Returns the first two decimal digits of the fractional part as 0 to 99 and outputs the rest
    /// scaled up by 100 for the next call; 0.25 gives 25 with 0 left.
    /// </summary>
    public static byte GetNextByte(float floatIn, out float floatOut) {
        floatIn = Mathf.Abs(floatIn);
        floatIn -= (float) ((int) floatIn);
        byte result = 0;
        for (int i = 0; i < 2; i++) {
            floatIn *= THRESHOLD;
            int digit = (int)floatIn;
            floatIn -= digit;
            if (result != 0) {
                result *= 10;
            }
            result += (byte)digit;
        }
        floatOut = floatIn;
        return result;
    }

    public bool IsNearEnemyLight(Vector3 position) {
        // Uses each torch's maxRange rather than Range.
        return this.LightsWithR.Any(light => Vector2.Distance((Vector2)light.transform.position, (Vector2)position) <= light.maxRange);
    }
}
