/*
 * Fills a short notice with the reward's text, then loads its image asynchronously through
 * AssetBundlePath. Diamond categories get an instantiated animated prefab under DiamondParent, and
 * other items get a sprite in ItemImage. The loading images show until the asset arrives, and the
 * bundle recorded in _assetBundleStruct is unloaded when this object is destroyed.
 */
using Assets.Scripts.AssetBundles;
using Burst.Shared.Dto.Common;
using System;
using UniRx;
using UnityEngine;
using static Burst.Shared.Common.AppCode;
using UnityEngine.UI;

public class MissionOverNoticeShortController : NoticeShortController
{
  private const string ItemName = "Diamond";

  public GameObject LoadingImages;
  public Transform DiamondParent;
  public Image ItemImage;

  private AssetBundleStruct _assetBundleStruct;
  private GameObject _diamondPrefab;

  /// <summary>
  /// Shows the reward with its name and count under the title and detail, and its image: the
  /// animated diamond for diamonds, the item's icon otherwise. OK closes the popup.
  /// </summary>
  public void Create(string title, string detail, ItemDto itemDto, bool isDisplayConnect)
  {
    // For example, name "Potion" with ItemNum 3 gives "Potion x3". A non-null detail goes on the
    // line above it.
    var itemText = string.Format("{0} x{1}", itemDto.Name, itemDto.ItemNum);
    Create(title, detail == null ? itemText : string.Join(Environment.NewLine, detail, itemText), "OK", null, string.Empty, null, string.Empty, null, false);

    LoadingImages.SetActive(true);
    ItemImage.enabled = false;
    if (itemDto.EquipCategory == EquipCategory.無料ダイヤ || itemDto.EquipCategory == EquipCategory.有料ダイヤ || itemDto.EquipCategory == EquipCategory.ダイヤ区別無し)
    {
      // AddTo ties the subscription to this component, so it is disposed when the component is
      // destroyed.
      AssetBundlePath.GetDiamondWithAnimationObservable(out _assetBundleStruct).Subscribe(SetDiamond, ErrorHandling).AddTo(this);
    }
    else
    {
      AssetBundlePath.GetAssetBundleObservable(itemDto.EquipCategory, itemDto.ItemId, out _assetBundleStruct).Subscribe(SetImage, ErrorHandling).AddTo(this);
    }
  }

  private void OnDestroy()
  {
    AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
  }

  private void SetDiamond(GameObject asset)
  {
    _diamondPrefab = Instantiate(asset);
    _diamondPrefab.name = ItemName;

    // Without a parent, the diamond stays unparented and the loading images stay visible.
    if (!DiamondParent)
    {
      return;
    }
    LoadingImages.SetActive(false);
    _diamondPrefab.transform.SetParent(DiamondParent, false);
  }

  private void SetImage(Sprite asset)
  {
    ItemImage.sprite = asset;
    ItemImage.enabled = true;
    LoadingImages.SetActive(false);
  }

  /// <summary>
  /// After a failed load the image stays hidden and the loading images remain active.
  /// </summary>
  private void ErrorHandling(Exception ex)
  {
    ItemImage.enabled = false;
  }
}
