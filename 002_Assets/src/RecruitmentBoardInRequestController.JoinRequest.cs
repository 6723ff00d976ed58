/*
 * Shows the team the player has asked to join, and cancels that request. Set stores the team id
 * and fills each member slot, giving null to slots past the team's member count. Cancelling posts
 * the stored id and retries through ApiUtil on failure.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class RecruitmentBoardInRequestController
{
    /// <summary>
    /// 加入申請中のチームのメンバーを表示する（空き枠は空表示）
    /// </summary>
    public void Set(TeamDto team)
    {
        _teamId = team.TeamId;
        for (var i = 0; i < TeamMemberPrefabControllers.Length; i++)
        {
            StartCoroutine(TeamMemberPrefabControllers[i].Set(i < team.TeamMembers.Length ? team.TeamMembers[i] : null));
        }
    }

    /// <summary>
    /// 加入申請を取り下げる
    /// </summary>
    private void ExecuteCancelJoinRequest()
    {
        ObservableAPI.PostApiAsync("api/RecruitmentBoardApi/CancelRequestJoin", new RecruitmentBoardRequestJoinParameter { TeamId = _teamId })
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, ExecuteCancelJoinRequest));
    }
}
