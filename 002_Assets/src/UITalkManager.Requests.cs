/*
 * Loads a conversation with TargetTalk, polls for newer messages and sends new ones. The first
 * load asks from LatestId 0. Polling asks from _latestId and ignores failures. A successful send
 * clears the input and adds the returned message as a balloon.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.TalkList;
using UniRx;

public partial class UITalkManager
{
    private void Start()
    {
        RequestApi();
    }

    /// <summary>
    /// 相手とのトークを取得する
    /// </summary>
    private void RequestApi()
    {
        // The first load passes 0 as the latest id. Polling passes _latestId instead.
        ObservableAPI.GetApiAsync<TalkListSpeechDto[]>(SpeechListPath(0))
            .Subscribe(x => StartCoroutine(OnSuccess(x)), ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// 最新メッセージより新しいメッセージを取得する（失敗しても次の周期で取り直す）
    /// </summary>
    private void Polling()
    {
        // Errors are dropped here, so a failed poll shows nothing. New messages go straight to
        // InstantiateNewChatBalloon.
        ObservableAPI.GetApiAsync<TalkListSpeechDto[]>(SpeechListPath(_latestId))
            .Subscribe(InstantiateNewChatBalloon, ex => { })
            .AddTo(this);
    }

    /// <summary>
    /// 入力したメッセージを送る
    /// </summary>
    private void OnClickSendRequestApi()
    {
        // A retry rebuilds the parameter, so it sends whatever text is in the field when the retry
        // runs.
        var parameter = new AddParameter { TargetUid = TargetTalk.Uid, SpeechText = InputField.text };
        ObservableAPI.PostApiAsync<AddParameter, TalkListSpeechDto>("api/TalkListApi/Add", parameter)
            .Subscribe(x =>
            {
                // The field is cleared only after the server accepts the message, so failed text
                // stays for the retry.
                InputField.text = string.Empty;
                InstantiateNewChatBalloon(x);
            }, ex => ApiUtil.OnFail(ex, OnClickSendRequestApi))
            .AddTo(this);
    }

    private static string SpeechListPath(long latestId)
    {
        // For example, with Uid 12 and latestId 0 this gives
        // "api/TalkListApi/GetSpeechList?TargetUid=12&LatestId=0".
        return string.Format("api/TalkListApi/GetSpeechList?TargetUid={0}&LatestId={1}", TargetTalk.Uid, latestId);
    }
}
