using Assets.Scripts.AssetBundles;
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
        // Runs even if no image was loaded, with whatever path the struct holds.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false, false);
    }

    #endregion

    #region Private Method

    /// <summary>
    /// 画像読み込み完了.
    /// </summary>
    private void OnSpriteLoaded(Sprite sprite)
    {
        // The load can finish after the Image has been destroyed; skip it in that case.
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
