using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>Keep in mind: this script could currently be better optimized by caching values and only updating when necesary, but for Development and Prototyping purposes it's okay :)</para>
/// </summary>

[RequireComponent(typeof(Image))]
public class ImageAutoScaler : MonoBehaviour
{
    private Image image;
    private RectTransform rectTransform;
    private Vector2 originalDimensions;

    private void Awake()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();

        // Captured once here so every later Scale call works from the untouched size rather than
        // compounding a previously applied resize.
        originalDimensions = rectTransform.sizeDelta;
    }

    private void Start()
    {
        Scale();
    }

    public void Scale()
    {
        Sprite sprite = image.sprite;

        Vector2 rectDimensions = originalDimensions;                    // 600x800     => 0.75
        Vector2 imageDimensions = sprite.textureRect.size;              // 2000x2000   => 1

        float rectAspect = (rectDimensions.x / rectDimensions.y);
        float imageAspect = (imageDimensions.x / imageDimensions.y);

        // Only one axis shrinks so the picture fits inside the original box, e.g. 600x800 (0.75)
        // with a 2000x2000 sprite (1) becomes 600x600. Equal aspects leave sizeDelta unchanged.
        if (rectAspect > imageAspect)
        {
            // Rect is "wider" than the Image

            rectTransform.sizeDelta = new Vector2(rectDimensions.y * imageAspect, rectDimensions.y);
        }
        else if (rectAspect < imageAspect)
        {
            // Rect is "taller" than the image

            rectTransform.sizeDelta = new Vector2(rectDimensions.x, rectDimensions.x / imageAspect);
        }
    }
}
