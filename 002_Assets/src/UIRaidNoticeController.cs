/*
 * Shows a raid notice banner sprite loaded from an asset bundle. Loading images stay visible until
 * the sprite arrives, failed loads are retried up to 5 times, and a final error is ignored.
 * OnDestroy unloads the bundle.
 */
using System;
using Assets.Scripts.AssetBundles;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIRaidNoticeController : MonoBehaviour
{
    private AssetBundleStruct _assetBundleStruct;

    public GameObject LoadingImages;
    public Image HeaderImage;

    private void Start()
    {
        LoadingImages.SetActive(true);

        AssetBundlePath.GetRaidNoticeBannerObservable(out _assetBundleStruct, null)
            .OnErrorRetry((Exception ex) => { }, 5)
            .Subscribe(
            sprite =>
            {
                HeaderImage.sprite = sprite;
                HeaderImage.enabled = true;

                LoadingImages.SetActive(false);
            },
            (Exception ex) => { });
    }

    private void OnDestroy()
    {
        // Unloads only when Start recorded a non-empty bundle path.
        if (!string.IsNullOrEmpty(_assetBundleStruct.AssetBundlePath))
        {
            AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
        }
    }
}
