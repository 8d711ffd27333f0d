/*
 * Uses one legacy Animation clip: played backwards it shows the sticker, played forwards it hides
 * it, optionally after a delay. Depending on that direction, the canvas moves between the "UI"
 * layer at order 36 and the "Player" layer at order -2. A hide ends with the object deactivated in
 * OnEndTrigger. StopAndDisable restores fixed sorting for the kennel, dog and eating-dog
 * renderers.
 */
using UnityEngine;
using UnityEngine.UI;

public class KennelSticker : MonoBehaviour {
    public float delay;
    public string animationName;
    public Animation animation;
    public bool hideOnStart;
    private bool hiding = false;
    public bool KennelUp;
    public MeshRenderer KennelRenderer;
    public MeshRenderer DogRenderer;
    public MeshRenderer DogEatRenderer;
    public Canvas canvas;

    public int setCanvasvalue;
    public bool setValue;
    public int kennelSortionOrder=10;
    public bool KennelUpEnd = true;
	void Start () {
		if (hideOnStart) {
			Hide ();
		}
	}

    public void Show() {
        if (delay == 0) {
            ContinueShow();
        } else {
            // Invoke by name; a later Hide does not cancel a pending delayed show.
            Invoke("ContinueShow", delay);    
        }
    }

    void ContinueShow() {
        this.gameObject.SetActive(true);
        hiding = false;
        // Plays the clip reversed from its end. For example, a 0.5 s clip starts at time 0.5 with
        // speed -1 and runs down to 0.
        animation[animationName].speed = -1f;
        animation[animationName].time = animation[animationName].length;
        animation.Play(animationName);

        // Called at once with hiding false, so the canvas moves to "UI" order 36 as the show
        // starts.
        OnEndTrigger();
    }

    public void Hide () {
        if (delay == 0) {
            ContinueHide();
        } else {
            Invoke("ContinueHide", delay);
        }
    }

    void ContinueHide () {
        hiding = true;
        this.gameObject.SetActive(true);
        animation[animationName].speed = 1f;
        animation[animationName].time = 0;
        animation.Play(animationName);
    }

    public void OnStartTrigger()
    {
        if (hiding)
        {
            if (KennelUp && canvas != null)
            {
                canvas.sortingOrder = 36;
                canvas.sortingLayerName = "UI";
            }
        }
        else
        {
            if (KennelUp && canvas != null)
            {
                canvas.sortingOrder = -2;
                canvas.sortingLayerName = "Player";

            }
        }
    }
    public void StartHouseAnimation()
    {
      
    }
    public void OnEndTrigger()
    {
        if (!hiding)
        {
            if (KennelUp && canvas != null)
            {
                canvas.sortingOrder = 36;
                canvas.sortingLayerName = "UI";
            }
        }
        else
        {
            // After a hide, the canvas returns to "Player" only when KennelUpEnd is set, and then
            // the object is deactivated.
            if (KennelUpEnd && canvas != null)
            {
                canvas.sortingOrder = -2;
                canvas.sortingLayerName = "Player";
            }
            gameObject.SetActive(false);
        }
    }
    void Update()
    {
        // One-shot switch: setting setValue applies setCanvasvalue to the canvas on the next frame
        // and clears the flag.
        if (setValue)
        {
            setValue = false;
            canvas.sortingOrder = setCanvasvalue;
        }

    }

    public void StopAndDisable()
    {
        hiding = true;
        animation.Stop();
        if (KennelUpEnd)
        {
            KennelRenderer.sortingLayerName = "Buildings";
            KennelRenderer.sortingOrder = 285;
            DogRenderer.sortingLayerName = "Player";
            DogRenderer.sortingOrder = 10;
            DogEatRenderer.sortingLayerName = "Player";
            DogEatRenderer.sortingOrder = 10;
        }
        gameObject.SetActive(false);
    }
}
