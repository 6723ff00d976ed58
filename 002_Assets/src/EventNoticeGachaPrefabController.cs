/*
 * Fills one gacha entry of the event notice with its title and end time, then loads its pickup
 * image asynchronously and swaps it in when it is ready. The load call writes an asset bundle
 * struct, which is kept so OnDestroy can unload that bundle.
 */
using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Home;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>  
/// Event Gacha Notice Prefab Controller.  
/// </summary>  
public class EventNoticeGachaPrefabController : MonoBehaviour
{
    #region Exposed to Inspector

    public GameObject LoadingImageSetterParent;

    public Image Image;

    public Text TitleText;

    public Text DateText;

    #endregion

    #region Private Field

    private AssetBundleStruct _assetBundleStruct;

    #endregion

    #region Unity Method

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
    }

    #endregion

    #region Public Method

    /// <summary>
    /// Shows the gacha's title and end date, and loads its pickup image.
    /// </summary>
    public void Set(EventNoticeGachaDto data)
    {
        TitleText.text = data.Title;
        // The end time is shown as month/day and 24-hour time after a tilde prefix.
        DateText.text = string.Format("～ {0}", data.EndDate.ToString("MM/dd HH:mm"));
        AssetBundlePath.GetGachaPickupObservable(GachaType.Diamond, data.ImageId, out _assetBundleStruct)
            .Subscribe(OnSpriteLoaded, OnSpriteLoadError);
    }

    #endregion

    #region Private Method

    /// <summary>
    /// 画像読み込み完了.
    /// </summary>
    private void OnSpriteLoaded(Sprite sprite)
    {
        // A destroyed Image tests false, so a load that finishes after this object is gone does
        // nothing.
        if (!Image)
        {
            return;
        }

        LoadingImageSetterParent.SetActive(false);
        Image.sprite = sprite;
        Image.enabled = true;
    }

    /// <summary>
    /// 画像読み込み失敗.
    /// </summary>
    private void OnSpriteLoadError(Exception ex)
    {
        // On failure only the image is hidden; the loading placeholder stays active.
        Image.enabled = false;
    }

    #endregion
}
