/*
 * Shows a recruiting team's members and sends a join request to that team. Set keeps the team's
 * id, name and members and fills each slot, passing null past the last member. The request posts
 * the kept id and retries through ApiUtil on failure.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class RecruitmentBoardTeamMemberController
{
    /// <summary>
    /// 募集しているチームのメンバーを表示する（空き枠は空表示）
    /// </summary>
    public void Set(long teamId, string teamName, TeamMemberDto[] teamMembers)
    {
        _teamId = teamId;
        _teamName = teamName;
        _teamMembers = teamMembers;
        for (var i = 0; i < TeamMemberPrefabControllers.Length; i++)
        {
            StartCoroutine(TeamMemberPrefabControllers[i].Set(i < teamMembers.Length ? teamMembers[i] : null));
        }
    }

    /// <summary>
    /// チームへ加入申請を送る
    /// </summary>
    private void ExecuteRequestJoin()
    {
        ObservableAPI.PostApiAsync("api/RecruitmentBoardApi/RequestJoin", new RecruitmentBoardRequestJoinParameter { TeamId = _teamId })
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, ExecuteRequestJoin));
    }
}
