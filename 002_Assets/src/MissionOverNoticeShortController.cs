using Assets.Scripts.AssetBundles;
using Assets.Scripts.Common.Util;
using Burst.Shared.Dto.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionOverNoticeShortController : NoticeShortController
{
  private const string ItemName = "Diamond";

  public GameObject LoadingImages;
  public Transform DiamondParent;
  public Image ItemImage;

  private AssetBundleStruct _assetBundleStruct;
  private GameObject _diamondPrefab;

  private void OnDestroy()
  {
    // Releases the bundle loaded for the item when the popup is destroyed.
    AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
  }

  private void SetDiamond(GameObject asset)
  {
    _diamondPrefab = Instantiate(asset);
    _diamondPrefab.name = ItemName;

    // Without a parent the instantiated prefab stays at the scene root, and the loading images
    // stay visible.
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

  private void ErrorHandling(Exception ex)
  {
    // On a load failure the image is hidden, but the loading images are left as they are.
    ItemImage.enabled = false;
  }
}
