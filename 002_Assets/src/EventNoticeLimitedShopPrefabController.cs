/*
 * Fills one limited-shop entry of the event notice with its title, end time and item names, then
 * loads the shop image asynchronously. The load call writes an asset bundle struct, which is kept
 * so OnDestroy can unload it.
 */
using Assets.Scripts.AssetBundles;
using Burst.Shared.Dto.Home;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>  
/// Event Limited Shop Notice Prefab Controller.  
/// </summary>  
public class EventNoticeLimitedShopPrefabController : MonoBehaviour
{
    #region Exposed to Inspector

    public GameObject LoadingImageSetterParent;

    public Image Image;

    public Text TitleText;

    public Text DateText;

    public Text DetailText;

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
    /// Shows the shop's title, end date and items, and loads its image.
    /// </summary>
    public void Set(EventNoticeLimitedShopDto data)
    {
        TitleText.text = data.Title;
        DateText.text = string.Format("～ {0}", data.EndDate.ToString("MM/dd HH:mm"));
        // Each item name goes on its own line, and a null ItemNames array gives an empty text.
        DetailText.text = string.Join(System.Environment.NewLine, data.ItemNames ?? new string[0]);
        // A load error hides the image and leaves the loading placeholder showing.
        AssetBundlePath.GetLimitedShopImageObservable(data.ImageId, out _assetBundleStruct)
            .Subscribe(OnSpriteLoaded, ex => Image.enabled = false);
    }

    #endregion

    #region Private Method

    /// <summary>
    /// 画像読み込み完了.
    /// </summary>
    private void OnSpriteLoaded(Sprite sprite)
    {
        // Skips the update when the Image has been destroyed before the load completes.
        if (!Image)
        {
            return;
        }

        LoadingImageSetterParent.SetActive(false);
        Image.sprite = sprite;
        Image.enabled = true;
    }

    #endregion
}
