using UnityEngine;

/// <summary>
/// Shows comic number index from its prefab and stops game time while it runs. Comic i is marked
/// seen with the PlayerPrefs key "comics_" + (i + 1) when it is destroyed. The first comic starts
/// by itself when the FIRST_COMICS tutorial starts.
/// </summary>
public class ComicsController : MonoBehaviour {
    public static ComicsController instance;

    public AbstractComics[] comicsPrefabs;
    public Transform comicsParent;
    public AbstractComics comics;

    private int currentIndex = -1;

    void Awake() {
        instance = this;
    }

    void Update() {
        if (this.comics == null && !PlayerPrefs.HasKey("comics_1")
            && IngameTutorial.GetKey(IngameTutorialTypes.FIRST_COMICS) == IngameTutorialState.STARTED) {
            ShowComics(0);
        }
    }

    public bool IsComicsActive() {
        return this.comics != null;
    }

    public void ShowComics(int index) {
        if (this.comics != null) {
            DestroyCurrentComics();
        }
        GameObject go = Instantiate<GameObject>(this.comicsPrefabs[index].gameObject, this.comicsParent);
        AbstractComics created = go.GetComponent<AbstractComics>();
        if (!created.IsEnable()) {
            Destroy(go);
            return;
        }
        this.comics = created;
        this.currentIndex = index;
        Time.timeScale = 0;
        this.comics.StartComics();
    }

    public void DestroyCurrentComics() {
        if (this.comics == null) {
            return;
        }
        PlayerPrefs.SetInt("comics_" + (this.currentIndex + 1), 1);
        PlayerPrefs.Save();
        Destroy(this.comics.gameObject);
        this.comics = null;
        this.currentIndex = -1;
        Time.timeScale = 1;
    }
}
