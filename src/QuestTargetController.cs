/*
 * One quest target row that shows an item sprite found by GUID and a text. It switches between a
 * completed marker and a count background. Start throws if Text or Image is unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestTargetController : MonoBehaviour
{
    #region publicObjects
    public Text Text;
    public GameObject CountBg;
    public Image Image;
    public GameObject Completed;
    #endregion

    void Start()
    {
        if(Text == null)
        {
            throw new NullReferenceException("Text");
        }
        if(Image == null)
        {
            throw new NullReferenceException("Image");
        }
    }

    public void SetSprite(Guid type)
    {
        // The sprite comes from the SpriteRenderer of the ItemBehaviour on the prefab that
        // ItemsController finds by GUID.
        Image.sprite = Singleton<ItemsController>.Instance.SearchByGUID(type).GetComponent<ItemBehaviour>().SpriteRenderer.sprite;
        var fitter = Image.GetComponent<AspectRatioFitter>();
        if (fitter != null)
        {
            // The ratio is the sprite's bounds width over height; a 2 by 1 sprite gives 2.
            fitter.aspectRatio = Image.sprite.bounds.size.x / Image.sprite.bounds.size.y;
        }
    }

    public void SetText(string str)
    {
        Text.text = str;
    }

    public void SetToCompleted()
    {
        // Completed and CountBg are toggled as opposite states, here and in SetToUncompleted.
        Completed.SetActive(true);
        CountBg.SetActive(false);
    }

    public void SetToUncompleted()
    {
        Completed.SetActive(false);
        CountBg.SetActive(true);
    }
}
