/*
 * Auto-sell settings screen. A fetched AutoSellSettingsDto is turned into one on/off state per
 * entry of _autoSellFlags. These states build a vertical scroll view, and each row gets a toggle
 * controller set to its flag. Request and update results are routed to Set, a completion notice or
 * ApiUtil.OnFail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.AutoSell;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一括自動売却画面
/// </summary>
public partial class UIAutoSellSettingsManager : MonoBehaviour
{
    public Button Button;

    public UIScrollViewController UIScrollViewController;

    public GameObject SettingsTogglePrefab;

    private readonly List<AutoSellSettingsTogglePrefabController> _controllerList =
        new List<AutoSellSettingsTogglePrefabController>();

    private AutoSellFlags[] _autoSellFlags;

    private void OnSuccess(AutoSellSettingsDto data)
    {
        if (data == null)
        {
            return;
        }

        // A flag counts as enabled only if all its bits are set. With data 0b0101, flag 0b0100
        // gives true, while flag 0b0011 masks to 0b0001 and gives false.
        var enableRequests = _autoSellFlags.Select(x => (data.AutoSellFlags & x) == x);

        StartCoroutine(UIScrollViewController.CreateScrollView(enableRequests, SettingsTogglePrefab, SetDataToScrollView, ScrollViewType.Vertical));
    }

    private void SetDataToScrollView(GameObject targetObj, bool isEnabled, int index)
    {
        // Rows beyond the number of flags are left unconfigured.
        if (_autoSellFlags.Length <= index)
        {
            return;
        }

        var controller = targetObj.GetOrAddComponent<AutoSellSettingsTogglePrefabController>();
        _controllerList.Add(controller);
        // The row's flag is found by matching its index with the position in _autoSellFlags.
        controller.Set(_autoSellFlags[index], isEnabled);
    }

    private void OnSuccessUpdate()
    {
        NoticeManager.Instance.CreateNoticeShort(
            "設定完了",
            string.Join(Environment.NewLine, new[] { "設定しました。" }),
            "OK");
    }

    private void OnCompleteRequest(Unit unit)
    {
        // A finished request rebuilds the screen through Set.
        Set();
    }

    private void OnFailRequest(Exception ex)
    {
        ApiUtil.OnFail(ex, RequestApi, false, false, null, null);
    }

    private void OnCompleteUpdate(Unit unit)
    {
        OnSuccessUpdate();
    }

    private void OnFailUpdate(Exception ex)
    {
        // On update failure, ApiUtil.OnFail receives Set rather than RequestApi.
        ApiUtil.OnFail(ex, Set, false, false, null, null);
    }
}
