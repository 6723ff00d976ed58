/*
 * Spends diamonds to refill AP. The button, when one is assigned, calls RequestApi, which checks
 * the cached diamond count, pauses ActionPointHealer and asks for confirmation. OK sends the
 * RecoverAp request, and OnSuccess writes the returned diamond counts into the cached user info.
 * ActionPointHealer is turned back on as soon as the confirmation closes, before the request
 * returns.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using Burst.Shared.Dto.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ExecuteRecoveryApResult = Burst.Shared.Common.AppCode.ExecuteRecoveryApResult;

public partial class RecoverApController : MonoBehaviour
{
    public Button Button;

    /// <summary>
    /// The quest screen may create this at run time, with no button of its own.
    /// </summary>
    private void Start()
    {
        if (Button != null)
        {
            Button.onClick.AddListener(RequestApi);
        }
    }

    /// <summary>
    /// Asks before spending diamonds; closing the notice either way ends the confirmation, and OK
    /// goes on to ExecuteRecoveryAp.
    /// </summary>
    public void ConfirmRecoveryAp()
    {
        NoticeManager.Instance.CreateNoticeShort("AP回復",
            string.Join(Environment.NewLine, $"ダイヤを<color=yellow>{AppCode.RecoveryApDiamond}個</color>消費して", "APを全回復しますか？"),
            "OK",
            () =>
                {
                    // Runs before ExecuteRecoveryAp, so ActionPointHealer is already on again
                    // while the request is in flight.
                    ConfirmAgent_OnCompleteAction(UniRx.Unit.Default);
                    ExecuteRecoveryAp();
                },
            "キャンセル",
            () => ConfirmAgent_OnCompleteAction(UniRx.Unit.Default));
    }

    private void ExecuteRecoveryAp()
    {
        // A GET with no timeout; failures go to ApiAgent_OnError, which passes ExecuteRecoveryAp
        // to ApiUtil.OnFail as the retry.
        ObservableAPI.GetApiAsync<ShopRecoverApDto>("api/ShopApi/RecoverAp").Subscribe(OnSuccess, ApiAgent_OnError);
    }

    public bool CheckDiamond()
    {
        // Compares the cached diamond total against 3; e.g. with 2 diamonds the notice offers the
        // shop and RequestApi stops before touching ActionPointHealer.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond < 3)
        {
            NoticeManager.Instance.CreateNoticeShort("ダイヤ不足",
               string.Join(Environment.NewLine, "ダイヤが不足しています。", "ダイヤ購入ショップへ移動しますか？", $"（ダイヤ所持数：<color=yellow>{SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond}</color>個）"),
               "OK",
               () =>
                   {
                       SingletonMonoBehaviour<GlobalNavigatorOverlayManager>.Instance.SetActiveAgeVerificationPanel(true, "ShopScene");
                   },
                "キャンセル", null);

            return false;
        }
        return true;
    }

    private static void OnSuccess(ShopRecoverApDto data)
    {
        // Results other than 成功 and Ap満タン show nothing and leave the cached user info unchanged.
        switch (data.Result)
        {
            case ExecuteRecoveryApResult.成功:
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.ActionPoint += SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxActionPoint;
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.FreeDiamond = data.Diamond.FreeDiamond;
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond = data.Diamond.PaidDiamond;
                NoticeManager.Instance.CreateNoticeShort("AP全回復完了！",
                    string.Join(Environment.NewLine, $"ダイヤを<color=yellow>{3}個</color>消費して", "<color=yellow>APを全回復</color>させました。"), "OK", NoticeManager.Instance.OnClickCancel);
                break;
            case ExecuteRecoveryApResult.Ap満タン:
                NoticeManager.Instance.CreateNoticeShort("AP満タン",
String.Join(Environment.NewLine, "APが<color=yellow>全回復状態</color>ですので", "回復しませんでした。"), "OK", NoticeManager.Instance.OnClickCancel);
                break;
        }
    }

    /// <summary>
    /// ActionPointHealer is disabled once the diamonds suffice and the confirmation opens;
    /// ConfirmAgent_OnCompleteAction re-enables it when the confirmation closes.
    /// </summary>
    private void RequestApi()
    {
        if (!CheckDiamond()) return;
        ActionPointHealer.Enable = false;
        ConfirmRecoveryAp();
    }

    /// <summary>
    /// Takes a Unit only to match the callback shape; ConfirmRecoveryAp passes Unit.Default from
    /// both buttons.
    /// </summary>
    private static void ConfirmAgent_OnCompleteAction(UniRx.Unit data)
    {
        ActionPointHealer.Enable = true;
    }
    
    private void ApiAgent_OnError(Exception ex)
    {
        ApiUtil.OnFail(ex, ExecuteRecoveryAp);
    }
}
