/*
 * Requests one page of comments on the target entry, bounded by the newest comment id already
 * known, from the team or personal endpoint depending on IsTeam.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Timeline;
using UniRx;

public partial class TimelineCommentListPrefabController
{
    /// <summary>
    /// 表示中のページのコメントを取得する（取得済みの最新コメントまで）
    /// </summary>
    private void RequestApi()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        var parameter = new GetCommentListParameter
        {
            TargetEntryId = _targetEntryController.Entry.Id,
            Page = _currentPage,
            LatestId = _targetEntryController.LatestCommentId
        };
        // On failure ApiUtil.OnFail gets RequestApi itself, so a retry rebuilds the parameter from
        // the current page and latest id.
        ObservableAPI.PostApiAsync<GetCommentListParameter, CommentsDto>(
                _targetEntryController.IsTeam ? "api/TimelineApi/GetTeamCommentList" : "api/TimelineApi/GetCommentList", parameter)
            .Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }
}
