/*
 * Fetches the talk list for the current tab and passes it to the OnSuccess coroutine. On failure,
 * ApiUtil.OnFail gets this method to retry.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.TalkList;
using UniRx;

public partial class UITalkListManager
{
    /// <summary>
    /// 表示中のタブのトーク一覧（フレンドか履歴）を取得する
    /// </summary>
    private void RequestApi()
    {
        // The friend list path is used only when CurrentType is TalkType.フレンドがいません. Every other
        // value gets the history list.
        var path = CurrentType == TalkType.フレンドがいません ? "api/TalkListApi/GetFriendList" : "api/TalkListApi/GetHistoryList";
        ObservableAPI.GetApiAsync<TalkDto[]>(path)
            .Subscribe(x => StartCoroutine(OnSuccess(x)), ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }
}
