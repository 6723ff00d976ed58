using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Common;
using Burst.Shared.Dto.Shop;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExecuteExtendBoxResult = Burst.Shared.Common.AppCode.ExecuteExtendBoxResult;

public partial class ExtendBoxController : MonoBehaviour
{
    public Button Button;

    /// <summary>
    /// Returns true when the player holds at least 3 diamonds, the cost of one box extension;
    /// otherwise it shows a prompt offering to go to the shop and returns false.
    /// </summary>
    public bool CheckDiamond()
    {
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond < 3)
        {
            NoticeManager.Instance.CreateNoticeShort("ダイヤ不足",
               string.Join(Environment.NewLine, "ダイヤが不足しています。", "ダイヤ購入ショップへ移動しますか？", $"（ダイヤ所持数：<color=yellow>{SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond}</color>個）"),
               "OK",
               () =>
                   {
                       // The shop is reached through the age verification panel rather than by
                       // loading ShopScene directly.
                       SingletonMonoBehaviour<GlobalNavigatorOverlayManager>.Instance.SetActiveAgeVerificationPanel(true, "ShopScene");
                   },
                "キャンセル", null);

            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the server result to the cached user info; result codes other than 成功 and Box最大の超過
    /// fall through with no notice and no change.
    /// </summary>
    private static void OnSuccess(ShopExtendBoxDto data)
    {
        switch (data.Result)
        {
            case ExecuteExtendBoxResult.成功:
                // The new limit and both diamond balances come from the server, so the client
                // never subtracts the cost itself.
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount = data.MaxCharacterCount;
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.FreeDiamond = data.Diamond.FreeDiamond;
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond = data.Diamond.PaidDiamond;
                // The "before" figure is the new limit minus 5, e.g. a limit of 105 shows as
                // 100→105; this holds only while each extension adds exactly 5.
                NoticeManager.Instance.CreateNoticeShort("キャラクターBOX拡張",
                  string.Join(Environment.NewLine,
                  $"ダイヤを<color=yellow>{3}</color>個消費して",
                  "キャラクターの最大所持可能枠を",
                  $"{5}枠拡張しました。",
                  "",
                  $"現在のキャラクターBOX：{SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount - 5}→<color=yellow>{SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount}</color>"),
                  "OK",
                  null);
                break;
            case ExecuteExtendBoxResult.Box最大の超過:
                NoticeManager.Instance.CreateNoticeShort("キャラクターBOX最大",
String.Join(Environment.NewLine, "キャラクターBOXが最大のため、", "これ以上増やすことはできません。"), "OK", null);
                break;
        }
    }


    /// <summary>
    /// Disables ActionPointHealer once the checks pass and the confirmation opens;
    /// ConfirmAgent_OnCompleteAction turns it back on when the confirmation closes.
    /// </summary>
    private void RequestApi()
    {
        if (!CheckDiamond()) return;
        // The cap check runs on the client before the request, e.g. a limit of 500 would become
        // 505 and is refused; the server can still answer Box最大の超過.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.MaxCharacterCount + AppCode.ExtendBoxNum > AppCode.MaxCharacterCount)
        {
            NoticeManager.Instance.CreateNoticeShort("キャラクターBOX最大",
String.Join(Environment.NewLine, "キャラクターBOXが最大のため、", "これ以上増やすことはできません。"), "OK", null);

            return;
        }
        ActionPointHealer.Enable = false;
        ConfirmExtendBox();
    }

    private static void ConfirmAgent_OnCompleteAction(UniRx.Unit data)
    {
        ActionPointHealer.Enable = true;
    }

    private static void PostAgent_OnSuccess(UniRx.Unit data)
    {
    }

    private static void ApiAgent_OnError(Exception ex)
    {

    }

    /// <summary>
    /// On failure, the retry handler is given ExecuteExtendBox.
    /// </summary>
    private void ApiAgent_OnError1(Exception ex)
    {
        ApiUtil.OnFail(ex, ExecuteExtendBox);
    }
}
