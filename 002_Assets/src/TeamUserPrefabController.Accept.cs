/*
 * Approves an applicant by posting the current team's id with the applicant's uid; on failure
 * ApiUtil.OnFail receives Accept itself, so a retry resends the same request.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class TeamUserPrefabController
{
  /// <summary>
  /// 申請者をチームメンバーとして承認する
  /// </summary>
  private void Accept()
  {
    ObservableAPI.PostApiAsync("api/TeamApi/AddMember", new TeamParameter
      {
        TeamId = SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamId,
        Uid = _user.Uid
      })
      .Subscribe(_ => OnSuccessAccept(), ex => ApiUtil.OnFail(ex, Accept));
  }
}
