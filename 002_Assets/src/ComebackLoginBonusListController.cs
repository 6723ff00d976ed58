/*
 * On Start this requests the comeback login bonus reward list. On failure it passes RequestApi
 * itself to ApiUtil.OnFail as the second argument. On success, OnSuccess loads one reward asset
 * bundle per distinct item into _assetBundleList, waiting for each in turn. It then builds a
 * vertical scroll view whose rows SetDataToScrollView fills, and ends the global loading state.
 * Rows look up their bundle in the shared list, so the list must be filled before the scroll view
 * is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Login;
using UnityEngine;
using UniRx;

/// <summary>
/// 復帰ログインボーナスリスト用のコントローラー
/// </summary>
public class ComebackLoginBonusListController : MonoBehaviour
{
    public UIScrollViewController UIScrollViewController;
    public GameObject LoginBonusItemPrefab;
    /// <summary>
    /// Written by OnSuccess and read by SetDataToScrollView; nothing in this class clears it, and
    /// lookups take the first matching entry.
    /// </summary>
    readonly List<LoginBonusRewardItemAssetBundle> _assetBundleList = new List<LoginBonusRewardItemAssetBundle>();

    void Start()
    {
        RequestApi();
    }

    /// <summary>
    /// リストだからちょっと特殊ね
    /// </summary>
    public IEnumerator OnSuccess(List<LoginBonusRewardDto> itemList)
    {
        // Tuple equality compares by value, so three rewards of the same item in the same category
        // produce a single bundle request.
        foreach (var item in itemList
            .Select(x => Tuple.Create(x.Item.EquipCategory, x.Item.ItemId))
            .Distinct())
        {
            // Each yield waits for this bundle before the next is requested, so bundles load one
            // after another.
            yield return SingletonMonoBehaviour<LoginBonusManager>.Instance.GetLoginBonusRewardItemAssetBundleObservable(item)
                .StartAsCoroutine(
                    x =>
                    {
                        _assetBundleList.Add(x);
                    });
        }

        // 進行状況を格納したクラスリストを渡す
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(itemList, LoginBonusItemPrefab, SetDataToScrollView, ScrollViewType.Vertical));

        // ユーザー操作可能に
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }

    /// <summary>
    /// Called by the scroll view once per reward; the bundle found may be null when no loaded entry
    /// matches, and it is passed on as is.
    /// </summary>
    void SetDataToScrollView(GameObject targetObj, LoginBonusRewardDto reward, int index)
    {
        targetObj.SetActive(true);

        var controller = targetObj.GetComponentInChildren<LoginBonusItemPrefabController>();

        // 表示しているアイテムに対応する、アセットバンドルの情報を貰ってくる
        var assetBundle = _assetBundleList
            .FirstOrDefault(x => x.EquipCategory == reward.Item.EquipCategory && x.EquipId == reward.Item.ItemId);

        // 復帰用のセットをする
        controller.SetContinuous(reward.Count, reward.Item, reward.IsAlready, assetBundle);
    }

    void RequestApi()
    {
        SingletonMonoBehaviour<LoginBonusManager>.Instance.GetComebackObservable(onSuccess: x =>
        {
            StartCoroutine(OnSuccess(x));
        }, onError: ex => ApiUtil.OnFail(ex, RequestApi));
    }
}
