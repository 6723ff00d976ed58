/*
 * Sends a team box gacha draw paid with gold, using _count draws under _executeId. The result goes
 * to GachaResultData.OnSuccess, and on failure ApiUtil.OnFail gets this method to retry.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Gacha;
using Burst.Shared.Dto.TeamBoxGacha;
using UniRx;

public partial class UITeamBoxGachaBuyGoldController
{
    /// <summary>
    /// ゴルドを使ってガチャを引く（結果はガチャ結果画面へ）
    /// </summary>
    private void ExecuteGacha()
    {
        // The parameter is built on each call, so a retry uses the current _count and _executeId.
        var parameter = new TeamBoxGachaParameter { ExecuteCount = _count, ExecuteId = _executeId };
        ObservableAPI.PostApiAsync<TeamBoxGachaParameter, GachaResultDto>("api/TeamBoxGachaApi/Execute", parameter)
            .Subscribe(GachaResultData.OnSuccess, ex => ApiUtil.OnFail(ex, ExecuteGacha))
            .AddTo(this);
    }
}
