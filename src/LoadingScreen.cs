using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Covers the first load. Once every controller has loaded in Awake and Start, it steps through
/// DBController.SaveFull to its end, one step a frame, then hides itself and lets the in-game
/// tutorial begin.
/// </summary>
public class LoadingScreen : MonoBehaviour {
    public static bool IS_LOADING_NOW;
    /// <summary>
    /// Set by DBController.SaveFull once the map and every controller are stored.
    /// </summary>
    public static bool loadedMap;

    public Image progressBar;

    private void Awake() {
        IS_LOADING_NOW = true;
        loadedMap = false;
    }

    private void Start() {
        this.StartCoroutine(this.LoadCoroutine());
    }

    private IEnumerator LoadCoroutine() {
        // Start of every other component runs before the first Update, so one frame later they
        // have all loaded.
        yield return null;
        IEnumerator<int> save = Singleton<DBController>.Instance.SaveFull();
        while (save.MoveNext()) {
            if (this.progressBar != null) {
                this.progressBar.fillAmount = save.Current / 100f;
            }
            yield return null;
        }
        IS_LOADING_NOW = false;
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnLoadFinish();
        }
        this.gameObject.SetActive(false);
    }
}
