/*
 * Asks for confirmation before spending AppCode.ExtendBoxDiamond diamonds on AppCode.ExtendBoxNum
 * box slots. Both buttons report completion through ConfirmAgent_OnCompleteAction. OK then calls
 * ExecuteExtendBox, which passes the GET result to OnSuccess and errors to ApiAgent_OnError1.
 */
using System;
using Burst.Shared.Common;
using Burst.Shared.Dto.Shop;
using UniRx;

public partial class ExtendBoxController
{
    /// <summary>
    /// ダイヤを消費する前に確認する。閉じればどちらでも確認は終わり、OKならExecuteExtendBoxへ進む
    /// </summary>
    public void ConfirmExtendBox()
    {
        NoticeManager.Instance.CreateNoticeShort("キャラクターBOX拡張",
            string.Join(Environment.NewLine, $"ダイヤを<color=yellow>{AppCode.ExtendBoxDiamond}個</color>消費して", $"キャラクターBOXを{AppCode.ExtendBoxNum}枠拡張しますか？"),
            "OK",
            () =>
                {
                    // Completion is reported before the request starts, so it happens whatever the
                    // request's outcome.
                    ConfirmAgent_OnCompleteAction(Unit.Default);
                    ExecuteExtendBox();
                },
            "キャンセル",
            () => ConfirmAgent_OnCompleteAction(Unit.Default));
    }

    private void ExecuteExtendBox()
    {
        ObservableAPI.GetApiAsync<ShopExtendBoxDto>("api/ShopApi/ExtendBox").Subscribe(OnSuccess, ApiAgent_OnError1);
    }
}
