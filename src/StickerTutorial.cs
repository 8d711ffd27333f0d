/*
 * Handles the arrows for the sticker tutorial. The static currentFirstTutorialSticker lets only
 * one sticker claim the shared UI arrow, and only while the FIRST_STICKER key is 0. Opening that
 * sticker finishes the tutorial and hides the arrow. Every OnOpen shows this sticker's world and
 * UI arrows tinted arrowColors, and OnClose hides them.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickerTutorial : MonoBehaviour {
	public GameObject arrow;
    private static StickerTutorial currentFirstTutorialSticker;
    public BeaconFlagBehaviour uiArrow;
    public Color arrowColors;

    private Image arrowRenderer;
    private Image uiArrowRenderer;
    
    void Start()
    {
        StartFirstStickerTutorial();
        // The renderers are the first child of each arrow and are cached after the tutorial check,
        // so OnOpen works only once Start has run.
        arrowRenderer = arrow.transform.GetChild(0).GetComponent<Image>();
        uiArrowRenderer = uiArrow.transform.GetChild(0).GetComponent<Image>();
    }

    /// <summary>
    /// Only the sticker that claimed the shared arrow hides it.
    /// </summary>
    private void OnDisable()
    {
        if (currentFirstTutorialSticker == this)
        {
            InterfaceController.instance.stickerTutorialArrow.gameObject.SetActive(false);
        }
    }
    
    void StartFirstStickerTutorial()
    {
        if (IngameTutorial.GetKey(IngameTutorialTypes.FIRST_STICKER) != 0)
        {
            return;
        }
        if (currentFirstTutorialSticker != null)
        {
            return;
        }
        
        // Forces a canvas layout pass so positions are current before this sticker is handed to
        // ShowTutorialArrow.
        Canvas.ForceUpdateCanvases();
        InterfaceController.instance.ShowTutorialArrow(this);

        currentFirstTutorialSticker = this;
    }

    public void OnClose()
    {
        if (arrow != null && arrow.activeInHierarchy)
        {
        	arrow.SetActive(false);
            uiArrow.gameObject.SetActive(false);
        }
    }

    public void OnOpen()
    {
        if (currentFirstTutorialSticker == this)
        {
            IngameTutorial.SetKey(IngameTutorialTypes.FIRST_STICKER, IngameTutorialState.FINISHED);
            InterfaceController.instance.stickerTutorialArrow.gameObject.SetActive(false);
        }
        
        StartWorldStickerTutorial();
    }
    
    void StartWorldStickerTutorial()
    {
        arrowRenderer.color = arrowColors;
        uiArrowRenderer.color = arrowColors;
        arrow.SetActive(true);
        
        uiArrow.gameObject.SetActive(true);
    }
}
