/*
 * Requests the recruiting raids that match the given filter and passes the result to
 * OnSuccessRaidJoin. A loading screen covers the request.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Raid;
using UniRx;

public partial class UIRaidJoinController
{
    /// <summary>
    /// 条件に合う募集中のレイドを取得する。ローディングは一覧を作り終えた後に閉じる
    /// </summary>
    private void GetRaidBattleList(RaidBattleRecruitParameter parameter)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        ObservableAPI.PostApiAsync<RaidBattleRecruitParameter, RaidBattleJoinDto>("api/RaidApi/GetRaidBattleList", parameter)
            .Subscribe(
                OnSuccessRaidJoin,
                ex =>
                {
                    // On failure, loading is closed before ApiUtil.OnFail runs. The retry sends
                    // the same parameter and opens loading again.
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    ApiUtil.OnFail(ex, () => GetRaidBattleList(parameter));
                });
    }
}
