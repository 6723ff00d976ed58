/*
 * Posts the recruit message. Success goes to OnSuccess, and a failure offers a retry that sends
 * the same message again.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class RecruitmentBoardInputController
{
    /// <summary>
    /// 募集文で募集を出す
    /// </summary>
    private void ExecuteRecruit(string message)
    {
        ObservableAPI.PostApiAsync("api/RecruitmentBoardApi/Recruit", new RecruitmentBoardRecruitParameter { Message = message })
            .Subscribe(_ => OnSuccess(), ex => ApiUtil.OnFail(ex, () => ExecuteRecruit(message)));
    }
}
