/*
 * Requests the recruitment list in the given order, filtered by the member count and average rank
 * held in RecruitmentBoardManager. A failure retries through ApiUtil with the same order, and the
 * retry reads the filters again.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;
using static Burst.Shared.Common.AppCode;

public partial class RecruitmentBoardController
{
    /// <summary>
    /// 検索条件（メンバー数、平均Rank）と並び順で募集一覧を取得する
    /// </summary>
    public void GetRecruitmentBoard(OrderType orderType)
    {
        var parameter = new RecruitmentBoardGetParameter
        {
            MemberCount = RecruitmentBoardManager.Instance.MemberCount.Value,
            AverageRankCondition = RecruitmentBoardManager.Instance.AverageRankCondition.Value,
            OrderType = orderType
        };
        ObservableAPI.PostApiAsync<RecruitmentBoardGetParameter, RecruitmentBoardGetRecruitmentBoardResult>("api/RecruitmentBoardApi/GetRecruitmentBoard", parameter)
            .Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, () => GetRecruitmentBoard(orderType)));
    }
}
