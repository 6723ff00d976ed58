/*
 * Posts the raid's lose and retire results for the battle id held in BattleDataHolder. On failure,
 * each request hands ApiUtil.OnFail a callback that issues the same request again from the start.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public sealed partial class RaidBattleResultMotion
    {
        /// <summary>
        /// 敗戦処理API。結果はOnSuccessLoseへ、サーバが扱ったエラーはOnHandledErrorLoseへ渡す
        /// </summary>
        private void OnLoadLose(Action succeedAction, UnityAction failedAction)
        {
            var parameter = new RaidBattleLoseParameter { RaidId = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleId };
            ObservableAPI.PostApiAsync<RaidBattleLoseParameter, RaidBattleLoseDto>("api/RaidBattleApi/RaidLoseExecuteResult", parameter)
                .Subscribe(
                    dto => OnSuccessLose(dto, succeedAction),
                    ex =>
                    {
                        // Errors the server already handled go to OnHandledErrorLose with their
                        // message. The return keeps them out of the generic OnFail path.
                        if (ex is ApiHandledErrorException)
                        {
                            OnHandledErrorLose(ex.Message, failedAction);
                            return;
                        }
                        ApiUtil.OnFail(ex, () => OnLoadLose(succeedAction, failedAction));
                    });
        }

        /// <summary>
        /// 撤退：サーバへリタイアを伝えてからホームへ戻る
        /// </summary>
        private void ExecuteRaidRetire()
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);
            var parameter = new RetireRaidBattleParameter { RaidId = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleId };
            // A reply slower than 10 seconds becomes an error and takes the OnFail path.
            // EndLoading is the completion handler, so it runs after success but not on error, and
            // a retry calls StartLoading again.
            ObservableAPI.PostApiAsync("api/RaidBattleApi/RaidRetireExecuteResult", parameter)
                .Timeout(TimeSpan.FromSeconds(10))
                .Subscribe(
                    _ => OnSuccessRetire(),
                    ex => ApiUtil.OnFail(ex, ExecuteRaidRetire),
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading);
        }
    }
}
