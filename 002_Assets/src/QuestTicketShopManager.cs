/*
 * Loads the quest ticket shop from the server and shows it. Start triggers the GET request. On
 * success, OnSuccess builds a vertical scroll view with one prefab per shop detail, and
 * SetDataToScrollView fills each one. The scene is revealed only after that. OnDestroy unloads
 * every bundle listed in AssetBundleStructs and then runs the singleton base cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Shop;
using UniRx;
using UnityEngine;

/// <summary>
/// チケットショップの管理クラス
/// </summary>
public partial class QuestTicketShopManager : SingletonMonoBehaviour<QuestTicketShopManager>
{
    /// <summary>
    /// アセットバンドル情報を格納するリスト
    /// </summary>
    public List<AssetBundleStruct> AssetBundleStructs = new List<AssetBundleStruct>();

    /// <summary>
    /// 画面でスクロールする枠
    /// </summary>
    public UIScrollViewController UIScrollViewController;

    /// <summary>
    /// スクロール内にいれるアイテム
    /// </summary>
    public GameObject QuestTicketItemPrefab;

    private void Start()
    {
        GetCurrent();
    }

    /// <summary>
    /// チケットショップの内容を取得する
    /// </summary>
    private void GetCurrent()
    {
        // On failure, GetCurrent itself is handed to ApiUtil.OnFail. AddTo ties the subscription
        // to this component, so it is disposed when the manager is destroyed.
        ObservableAPI.GetApiAsync<QuestTicketShopGetResultDtos>("api/ShopApi/GetQuestTicketShop")
            .Subscribe(result => StartCoroutine(OnSuccess(result)), ex => ApiUtil.OnFail(ex, GetCurrent))
            .AddTo(this);
    }

    /// <summary>
    /// このシーンのAPIのリクエストが成功した時
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    private IEnumerator OnSuccess(QuestTicketShopGetResultDtos result)
    {
        // ScrollViewを作って、アイテムを設定していく
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(
            result.QuestTicketShop.QuestTicketShopDetails,
            QuestTicketItemPrefab,
            SetDataToScrollView,
            ScrollViewType.Vertical,
            null,
            null
        ));

        // Waits until the scroll view has been built, so the scene never shows a half-filled list.
        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    /// <summary>
    /// スクロールビューの内容をアップデート
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="shopDetail"></param>
    /// <param name="index"></param>
    private void SetDataToScrollView(UnityEngine.GameObject targetObj,QuestTicketShopDetailDto shopDetail, int index)
    {
        // The controller is looked up in the children, so it may sit below the root of the scroll
        // item.
        var lQuestTicketShopItemPrefabController = targetObj.GetComponentInChildren<ShopQuestTicketItemPrefabController>();
        // The item's Set coroutine runs on this manager, so it follows the manager's lifetime
        // rather than the item's.
        StartCoroutine(lQuestTicketShopItemPrefabController.Set(shopDetail));
    }

    /// <summary>
    /// アセットバンドルを解放
    /// </summary>
    private void OnDestroy()
    {
        AssetBundleStructs.ForEach(x => AssetBundleManager.UnloadAssetBundle(x.AssetBundlePath, true,true));
        
        // Keeps the SingletonMonoBehaviour base's own OnDestroy running as well.
        base.OnDestroy();
    }
}
