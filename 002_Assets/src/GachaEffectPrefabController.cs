using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Gacha;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The presentation of a newly got item over the gacha result. Closing it resumes the reveal of
/// the remaining icons.
/// </summary>
public class GachaEffectPrefabController : MonoBehaviour
{
    /// <summary>
    /// Animator trigger of each soul cover kind.
    /// </summary>
    public static readonly Dictionary<CoverItemType, string> SoulIconParameter = new Dictionary<CoverItemType, string>
    {
        { CoverItemType.通常ソウル, "IsNormal" },
        { CoverItemType.レアソウル, "IsRare" },
        { CoverItemType.ラックソウル, "IsLuck" },
        { CoverItemType.激レアソウル, "IsSuperRare" },
    };

    public Image ItemImage;
    public Text ItemNameText;
    public Button CloseButton;

    /// <summary>
    /// The new item to present; set before ShowNewItemEffect.
    /// </summary>
    public GachaGetItemDto Item { get; set; }

    private void Awake()
    {
        CloseButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            SingletonMonoBehaviour<UIGachaResultManager>.Instance.Continue();
        });
    }

    public void ShowNewItemEffect()
    {
        gameObject.SetActive(true);
        if (Item == null) return;
        ItemNameText.text = Item.ItemName;
        SingletonMonoBehaviour<UIGachaResultManager>.Instance.SetSprite(ItemImage, Item);
    }
}
