/*
 * Fetches the second-round GvG battle result from the server and hands the reply to
 * OnSuccessResult.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.GvG;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public partial class GvGSecondQuest
    {
        /// <summary>
        /// API(サーバ)から本戦バトルのリザルト結果を取得する
        /// </summary>
        public override void OnLoadGvGSecondResult(GvGSecondRoundBattleResultParameter parameter)
        {
            // On failure, the retry posts the same parameter object again, and ApiUtil.OnFail's
            // other options keep their defaults.
            ObservableAPI.PostApiAsync<GvGSecondRoundBattleResultParameter, GvGSecondRoundBattleResultDto>("api/GvGSecondRoundBattleApi/Result", parameter)
                .Subscribe(
                    OnSuccessResult,
                    ex => ApiUtil.OnFail(ex, retryAction: () => OnLoadGvGSecondResult(parameter)));
        }
    }
}
