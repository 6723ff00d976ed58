using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the cover icon for a drawn item, either an animated soul icon or a plain item box.
/// </summary>
public class GachaMaterialPrefabController : MonoBehaviour
{
    public Animator Animator;
    public Image SoulImage;
    public Image ItemBoxImage;
    public Sprite NormalSoul;
    public Sprite RareSoul;
    public Sprite SuperRareSoul;
    public Sprite LuckSoul;

    private CoverItemType _iconType;

    public void Set(EquipCategory equipCategory, CoverItemType iconType)
    {
        // Rebind resets the animator so a reused instance does not keep the state or trigger of
        // the previous item.
        Animator.Rebind();
        _iconType = iconType;

        gameObject.SetActive(true);
        if (equipCategory == EquipCategory.Soul)
        {
            ItemBoxImage.gameObject.SetActive(false);
            SetSoulIcon();
            // The indexer throws if the icon type has no entry in SoulIconParameter.
            Animator.SetTrigger(GachaEffectPrefabController.SoulIconParameter[_iconType]);
            SoulImage.gameObject.SetActive(true);
            Animator.enabled = true;
        }
        else
        {
            ItemBoxImage.gameObject.SetActive(true);
            SoulImage.gameObject.SetActive(false);
        }
    }

    public void SetSoul(CoverItemType iconType)
    {
        _iconType = iconType;
        gameObject.SetActive(true);
        SetSoulIcon();
        SoulImage.gameObject.SetActive(true);
        Animator.enabled = true;
        Animator.SetTrigger(GachaEffectPrefabController.SoulIconParameter[_iconType]);
    }

    /// <summary>
    /// Types outside these four cases leave the sprite that was last assigned.
    /// </summary>
    private void SetSoulIcon()
    {
        switch (_iconType)
        {
            case CoverItemType.ChoJyoMitsu:
                SoulImage.sprite = NormalSoul;
                break;
            case CoverItemType.SuperChoJyoMitsu:
                SoulImage.sprite = RareSoul;
                break;
            case CoverItemType.UltraSuperChoJyoMitsu:
                SoulImage.sprite = SuperRareSoul;
                break;
            case CoverItemType.LuckyJyoMitsu:
                SoulImage.sprite = LuckSoul;
                break;
        }
    }
}
