/*
 * Shows one cover item from a gacha draw. For character draws it picks the soul sprite that
 * matches the cover item type, shows it and fires the animator trigger found in
 * GachaEffectPrefabController.SoulIconParameter for that type. For any other category it shows the
 * item box image and hides the soul. SetSoul is the soul-only path, for callers that already know
 * the item is a soul.
 */
using static Burst.Shared.Common.AppCode;
using UnityEngine;
using UnityEngine.UI;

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
        // Rebind resets the animator's bindings and state, so a reused object starts from its
        // default pose before the new trigger fires.
        Animator.Rebind();
        _iconType = iconType;

        gameObject.SetActive(true);
        if (equipCategory == EquipCategory.キャラクター)
        {
            ItemBoxImage.gameObject.SetActive(false);
            SetSoulIcon();
            Animator.enabled = true;
            Animator.SetTrigger(GachaEffectPrefabController.SoulIconParameter[_iconType]);
            SoulImage.gameObject.SetActive(true);
        }
        else
        {
            ItemBoxImage.gameObject.SetActive(true);
            SoulImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike Set, this skips Rebind and leaves the item box image alone, so any earlier animator
    /// state carries over.
    /// </summary>
    public void SetSoul(CoverItemType iconType)
    {
        _iconType = iconType;
        gameObject.SetActive(true);
        SetSoulIcon();
        SoulImage.gameObject.SetActive(true);
        Animator.enabled = true;
        Animator.SetTrigger(GachaEffectPrefabController.SoulIconParameter[_iconType]);
    }

    private void SetSoulIcon()
    {
        // A type outside these four soul cases keeps whatever sprite SoulImage already had.
        switch (_iconType)
        {
            case CoverItemType.通常ソウル:
                SoulImage.sprite = NormalSoul;
                break;
            case CoverItemType.レアソウル:
                SoulImage.sprite = RareSoul;
                break;
            case CoverItemType.激レアソウル:
                SoulImage.sprite = SuperRareSoul;
                break;
            case CoverItemType.ラックソウル:
                SoulImage.sprite = LuckSoul;
                break;
        }
    }
}
