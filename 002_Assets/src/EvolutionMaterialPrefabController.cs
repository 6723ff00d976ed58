/*
 * Shows one evolution material slot: an item image loaded from an asset bundle and, through Set, a
 * required count against an owned count. SetWithoutCount shows the image alone, and SetNone, also
 * reached through Reset, clears the slot. The bundle last recorded in _assetBundleStruct is
 * unloaded when the object is destroyed.
 */
using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionMaterialPrefabController : MonoBehaviour
{
    public GameObject LoadingImageSetter;
    public Image MaterialImage;
    public CanvasGroup CanvasGroup;
    public Text CountText;

    private AssetBundleStruct _assetBundleStruct;

    private void Start()
    {
        // Unloads on destroy only if a load has recorded a non-empty path. A later load replaces
        // the earlier record.
        this.OnDestroyAsObservable()
            .Where(_ => !string.IsNullOrEmpty(_assetBundleStruct.AssetBundlePath))
            .Subscribe(_ =>
            {
                AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
            }, _ => { })
            .AddTo(gameObject);
    }

    public void Set(int? itemId, int currentCount, int needCount)
    {
        // A null item clears the slot and skips the load.
        if (itemId == null)
        {
            SetNone();
            return;
        }

        LoadingImageSetter.SetActive(true);

        // Retries up to 3 times, 2 seconds apart. After a final failure the loading image stays
        // shown.
        AssetBundlePath.GetEvolutionItemObservable(itemId.Value, out _assetBundleStruct)
                       .OnErrorRetry((Exception ex) => { }, 3, TimeSpan.FromSeconds(2))
                       .Subscribe(x =>
                       {
                           LoadingImageSetter.SetActive(false);
                           MaterialImage.sprite = x;
                           MaterialImage.enabled = true;
                       }, _ => { })
                       .AddTo(this);

        // With needCount 3 and currentCount 1, this shows "x3 (1)" in red at half opacity.
        if (currentCount < needCount)
        {
            CountText.text = string.Format("<color=red>x{0} ({1})</color>", needCount, currentCount);
            CanvasGroup.alpha = 0.5f;
        }
        else
        {
            CountText.text = string.Format("x{0} ({1})", needCount, currentCount);
            CanvasGroup.alpha = 1f;
        }
    }

    public void SetWithoutCount(int itemId)
    {
        // Hides the count text and loads the image without retry.
        CountText.enabled = false;

        AssetBundlePath.GetEvolutionItemObservable(itemId, out _assetBundleStruct)
                       .Subscribe(x =>
                       {
                           MaterialImage.sprite = x;
                           MaterialImage.enabled = true;
                       }, _ => { })
                       .AddTo(this);
    }

    private void SetNone()
    {
        LoadingImageSetter.SetActive(false);
        MaterialImage.sprite = null;
        MaterialImage.enabled = false;
        CountText.text = string.Empty;
        CanvasGroup.alpha = 1f;
    }

    public void Reset()
    {
        SetNone();
    }

    public void Destroy()
    {
        // The single argument selects Object.Destroy(Object) rather than this parameterless
        // method, so the call destroys the whole GameObject.
        Destroy(gameObject);
    }
}
