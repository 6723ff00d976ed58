/*
 * Fetches the team's share bingo. It applies the team members and then starts both the OnSuccess
 * display coroutine and the scene reveal. On failure, ApiUtil.OnFail gets this method to retry.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.ShareBingo;
using UniRx;

public partial class UIShareBingoManager
{
    /// <summary>
    /// チームのシェアビンゴを取得する
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<ShareBingoDto>("api/ShareBingoApi/Get")
            .Subscribe(data =>
            {
                // Members are set first, so OnSuccess can use them.
                SetMember(data.TeamMembers);
                StartCoroutine(OnSuccess(data));
                // ShowScene starts alongside OnSuccess rather than after it, so the scene may
                // appear before the display is built.
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
            }, ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }
}
