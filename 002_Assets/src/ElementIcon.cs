/*
 * Switches the attached Image between sprites for element types and between a white (enabled) and
 * gray (disabled) tint; every method also makes the Image visible.
 */
using System.Collections;
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ElementIcon : MonoBehaviour
{
    public Sprite ElementSpriteNone;
    public Sprite ElementSprite1;
    public Sprite ElementSprite2;
    public Sprite ElementSprite3;
    public Sprite ElementSprite4;
    public Sprite ElementSprite5;
    public Sprite ElementSprite6;

    public Image ElementImage;

    public void ChangeElementIcon(ElementType element)
    {
        // Runs as a coroutine so the change can wait for ElementImage; StartCoroutine needs the
        // GameObject to be active.
        StartCoroutine(ChangeElementIconCoroutine(element));
    }

    private IEnumerator ChangeElementIconCoroutine(ElementType element)
    {
        // Waits one frame at a time until ElementImage is assigned.
        while (ElementImage == null)
        {
            yield return null;
        }
        ElementImage.color = Color.white;
        // An element with no matching case keeps the current sprite but is still tinted white and
        // shown.
        switch (element)
        {
            case ElementType.火:
                ElementImage.sprite = ElementSprite1;
                break;
            case ElementType.水:
                ElementImage.sprite = ElementSprite2;
                break;
            case ElementType.木:
                ElementImage.sprite = ElementSprite3;
                break;
            case ElementType.闇:
                ElementImage.sprite = ElementSprite4;
                break;
            case ElementType.光:
                ElementImage.sprite = ElementSprite5;
                break;
            case ElementType.無:
                ElementImage.sprite = ElementSprite6;
                break;
        }

        ElementImage.enabled = true;
    }

    public void ChangeNone()
    {
        // Returns quietly when the image is unassigned or destroyed, unlike ChangeEnabled and
        // ChangeDisabled, which require ElementImage.
        if (!ElementImage)
        {
            return;
        }
        ElementImage.sprite = ElementSpriteNone;
        ElementImage.color = Color.white;
        ElementImage.enabled = true;
    }

    public void ChangeEnabled()
    {
        ElementImage.color = Color.white;
        ElementImage.enabled = true;
    }

    public void ChangeDisabled()
    {
        ElementImage.color = Color.gray;
        ElementImage.enabled = true;
    }

}
