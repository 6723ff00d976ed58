/*
 * Answers a join request by posting _data.Uid to the approve or reject endpoint. Approve passes
 * its typed result to OnSuccessApprove, while reject ignores the response. On failure, each method
 * passes itself to ApiUtil.OnFail as the retry.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class CandidatePrefabController
{
    /// <summary>
    /// 加入申請を承認する
    /// </summary>
    private void ExecuteApprove()
    {
        ObservableAPI.PostApiAsync<RecruitmentBoardRequestJoinAnswerParameter, RecruitmentBoardApproveResult>("api/RecruitmentBoardApi/Approve", new RecruitmentBoardRequestJoinAnswerParameter { TargetUid = _data.Uid })
            .Subscribe(OnSuccessApprove, ex => ApiUtil.OnFail(ex, ExecuteApprove));
    }

    /// <summary>
    /// 加入申請を拒否する
    /// </summary>
    private void ExecuteReject()
    {
        ObservableAPI.PostApiAsync("api/RecruitmentBoardApi/Reject", new RecruitmentBoardRequestJoinAnswerParameter { TargetUid = _data.Uid })
            .Subscribe(_ => OnSuccessReject(), ex => ApiUtil.OnFail(ex, ExecuteReject));
    }
}
