/*
 * Shows the GvG header banner, loaded from an asset bundle behind loading images, and unloads that
 * bundle when destroyed.
 */
using Assets.Scripts.AssetBundles;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GvGTopController : MonoBehaviour
{
    public GameObject LoadingImages;
    public Image HeaderImage;
    AssetBundleStruct _assetBundleStruct;

    void Start()
    {
        LoadingImages.SetActive(true);

        // Retries up to 5 times; a final error is swallowed and the loading images stay on.
        AssetBundlePath.GetGvGHeaderBannerObservable(out _assetBundleStruct)
            .OnErrorRetry<Sprite, Exception>(ex =>
            {
            }, 5)
            .Subscribe(x =>
            {
                HeaderImage.sprite = x;
                HeaderImage.enabled = true;
                LoadingImages.SetActive(false);
            }, ex =>
            {
            });
    }

    void OnDestroy()
    {
        // Skips unloading when no path was recorded.
        if (!string.IsNullOrEmpty(_assetBundleStruct.AssetBundlePath))
        {
            AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
        }
    }
}
