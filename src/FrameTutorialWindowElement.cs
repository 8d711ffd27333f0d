/*
 * Fills one tutorial page with its title, body text and sprite, and sizes the image to the
 * sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameTutorialWindowElement : MonoBehaviour
{
    public Image image;
    public Text name;
    public Text text;

    public void Init(string name, string text, Sprite sprite)
    {
        this.text.text = text;
        this.name.text = name;
        image.sprite = sprite;
        image.SetNativeSize();
    }
}
