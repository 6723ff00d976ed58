/*
 * Loads one pickup sprite for a gacha type and image id from an asset bundle into Image. A loading
 * indicator shows until the load finishes or fails, and the bundle is unloaded when the object is
 * destroyed.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIGachaPickupPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;
    public Image Image;
    private AssetBundleStruct _assetBundleStruct;

    public void SetImage(Burst.Shared.Common.AppCode.GachaType gachaType, int imageId)
    {
        LoadingImages.SetActive(true);
        AssetBundlePath.GetGachaPickupObservable(gachaType, imageId, out _assetBundleStruct)
            .Subscribe(sprite =>
            {
                Image.sprite = sprite;
                LoadingImages.SetActive(false);
            }, ex => LoadingImages.SetActive(false));
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
