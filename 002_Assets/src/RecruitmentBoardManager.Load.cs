/*
 * Fetches the board data and runs OnSuccess as a coroutine with the result. A failure retries
 * through ApiUtil.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class RecruitmentBoardManager
{
    /// <summary>
    /// 募集板の情報を取得する
    /// </summary>
    private void Get()
    {
        ObservableAPI.GetApiAsync<RecruitmentBoardGetResult>("api/RecruitmentBoardApi/Get")
            .Subscribe(result => StartCoroutine(OnSuccess(result)), ex => ApiUtil.OnFail(ex, Get));
    }
}
