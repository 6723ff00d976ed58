/*
 * Builds one limited-time shop entry. Start creates the inner item prefab under
 * LimitedShopItemParent and keeps its controller. Set then wires the detail button, stores the
 * shop detail and either hides the image or loads it from an asset bundle before passing the
 * detail and end date to that inner controller. Set relies on Start having run first, because the
 * inner controller is only assigned there. OnDestroy unloads the bundle path held in
 * _assetBundleStruct.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Shop;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 期間限定ショップ用のアイテムPrefabコントローラー
/// </summary>
public class LimitedShopPrefabController : MonoBehaviour
{
    /// <summary>
    /// スクロールビューで表示する分アイテムがあることを前提とする数量
    /// </summary>
    private const int NeedScrollViewItemCount = 16;

    /// <summary>
    /// 期間限定ショップアイテムのPrefab
    /// </summary>
    public GameObject LimitedShopItemPrefab;

    /// <summary>
    /// 期間限定ショップアイテム用のコントローラー
    /// </summary>
    private LimitedShopItemPrefabController _limitedShopItemPrefabController;

    /// <summary>
    /// 親
    /// </summary>
    public Transform LimitedShopItemParent;

    /// <summary>
    /// ローディングのsetter
    /// </summary>
    public GameObject LoadingImageSetterParent;

    /// <summary>
    /// 画像
    /// </summary>
    public Image Image;
    
    /// <summary>
    /// 詳細ボタン
    /// </summary>
    public Button DetailButton;

    /// <summary>
    /// 説明文
    /// </summary>
    public Text Description;
    
    /// <summary>
    /// ショップの詳細
    /// </summary>
    private ShopDetail _shopDetail;

    /// <summary>
    /// アセットバンドル情報
    /// </summary>
    private AssetBundleStruct _assetBundleStruct;

    private void Start()
    {
        var lLimitedShopItemObj = Instantiate(LimitedShopItemPrefab);
        lLimitedShopItemObj.transform.SetParent(LimitedShopItemParent, false);
        // Kept so that Set can hand the same detail on to the inner item at its last step.
        _limitedShopItemPrefabController = lLimitedShopItemObj.GetComponent<LimitedShopItemPrefabController>();
    }

    /// <summary>
    /// セット
    /// </summary>
    public IEnumerator Set(ShopDetail shopDetail, DateTime endDate)
    {
        // The notice lists every item set name on its own line. The last argument turns scrolling
        // on only above 16 names: 17 names give true, 16 give false.
        DetailButton.OnClickResistOverlapAction(() => 
        {
            NoticeManager.Instance.CreateNoticeLong(
                "内容詳細",
                string.Join(Environment.NewLine, shopDetail.ItemSetNames.ToArray()),
                "OK",
                null,
                string.Empty,
                null,
                NeedScrollViewItemCount < shopDetail.ItemSetNames.Count());
        });
        
        _shopDetail = shopDetail;

        // Both conditions must hold: for example, DropGachaNum 3 with DropGachaRarity 10. The
        // early exit skips both the image load and the inner item's Set.
        if (0 < _shopDetail.DropGachaNum && _shopDetail.DropGachaRarity == 10)
        {
            Image.gameObject.SetActive(false);
            yield break;
        }

        // 画像ファイルを取得
        yield return StartCoroutine(AssetBundlePath
            .ShopBattlePassImage(_shopDetail.LimitedImagePath, x =>
            {
                // Unity's overloaded bool is false once the Image is destroyed, so a sprite that
                // arrives after the entry is gone is dropped here.
                if (!Image)
                {
                    return;
                }

                // The loading placeholder is hidden only once a sprite has really arrived.
                LoadingImageSetterParent.SetActive(false);
                Image.sprite = x;
                Image.enabled = true;
            }));

        // Runs after the image coroutine has finished, so the inner item is filled last.
        yield return _limitedShopItemPrefabController.Set(_shopDetail, endDate);
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
