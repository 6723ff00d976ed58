/*
 * Reports the end of a first-round GvG turn. It snapshots the battle and the on-screen reward
 * counters into one parameter and posts it to the turn-result API. The reply, together with the
 * completion callback, goes to OnSuccessTurnResult.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.GvG;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public partial class GvGFirstTurn
    {
        /// <summary>
        /// ターンの結果をサーバへ送り、返ってきた敵の状態をOnSuccessTurnResultで反映する
        /// </summary>
        public override void SendTurnResult(Action complete, bool isContinue = false)
        {
            // Every per-character map is keyed by DeckPosition, and LINQ's ToDictionary throws on
            // a repeated key. EnemyRevives is true for any enemy that has revived at least once
            // during the battle, not only this turn. LimitGimmickCurrentCastTurn falls back to 0
            // when no limit gimmick is active.
            var parameter = new GvGFirstRoundBattleTurnResultParameter
            {
                FirstBattleId = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleId,
                TurnCount = Count.Value,
                IsContinued = isContinue,
                // This turn's hit point change is negative for damage, so the loss is its negation.
                EnemyMinusHitPoints = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, x => -x.Character.CurrentAddHitPoint),
                EnemyRevives = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, x => x.Character.RevivalCount > 0),
                Players = BattleManager.Players.Select(x => x.Character.ConvertToShared()).ToArray(),
                Enemies = BattleManager.Enemies.Select(x => x.Character.ConvertToShared()).ToArray(),
                DisplayGold = SingletonMonoBehaviour<UIRootManager>.Instance.UiGoldCountController.Gold,
                DisplaySoul = SingletonMonoBehaviour<UIRootManager>.Instance.UiDropRewardCountController.SoulCount,
                DisplayTreasure = SingletonMonoBehaviour<UIRootManager>.Instance.UiDropRewardCountController.TresureCount,
                AuraGimmickCurrentCastTurn = BattleManager.AuraGimmick.CurrentCastTurn,
                LimitGimmickCurrentCastTurn = BattleManager.Battle.LimitGimmick.ActivatingLimitGimmick != null
                    ? BattleManager.Battle.LimitGimmick.ActivatingLimitGimmick.CurrentCastTurn.Value
                    : 0,
                AddTotalDamage = BattleManager.Battle.LimitGimmick.AddTotalDamageForTurn
            };
            // A failed post retries by calling this method again, which rebuilds the parameter
            // from the battle state at that moment. complete is passed only to
            // OnSuccessTurnResult.
            ObservableAPI.PostApiAsync<GvGFirstRoundBattleTurnResultParameter, GvGFirstRoundBattleTurnResultDto>("api/GvGFirstRoundBattleApi/TurnResult", parameter)
                .Subscribe(
                    result => OnSuccessTurnResult(result, complete),
                    ex => ApiUtil.OnFail(ex, () => SendTurnResult(complete, isContinue), true));
        }
    }
}
