/*
 * Snapshots the raid battle's state after a turn into one request and posts it to the turn result
 * API. On success, the reply and the complete callback go to OnSuccessTurnResult. On failure,
 * ApiUtil.OnFail gets a callback that calls SendTurnResult again with the same complete and
 * isContinue.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Raid;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public partial class RaidTurn
    {
        /// <summary>
        /// ターン結果をサーバへ送り、返ってきた敵の状態を反映してから complete を呼ぶ
        /// </summary>
        public override void SendTurnResult(Action complete, bool isContinue = false)
        {
            // Read once; supplies the battle id, the user id and the quest master fields below.
            var holder = SingletonMonoBehaviour<BattleDataHolder>.Instance;
            // Both turn count fields carry Count.Value. The two enemy dictionaries are keyed by
            // DeckPosition, and ToDictionary throws if two enemies share a position. EnemyRevives
            // is true for an enemy whose RevivalCount is above zero. LimitGimmickCurrentCastTurn
            // falls back to 0 when no limit gimmick is activating. The display counters are read
            // from the UI controllers, so they hold whatever is shown at send time.
            var parameter = new RaidTurnResultParameter
            {
                RaidId = holder.BattleId,
                HostUserId = SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Room.HostUid,
                UserId = holder.Uid,
                CommonTurnCount = Count.Value,
                TurnCount = Count.Value,
                StageId = holder.QuestMaster.StageId,
                TypeId = holder.QuestMaster.TypeId,
                AreaId = holder.QuestMaster.AreaId,
                IsContinued = isContinue,
                // This turn's hit point change is negative for damage, so the loss is its negation.
                EnemyMinusHitPoints = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, x => -x.Character.CurrentAddHitPoint),
                EnemyRevives = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, x => x.Character.RevivalCount > 0),
                Players = BattleManager.Players.Select(x => x.Character.ConvertToShared()).ToArray(),
                Enemies = BattleManager.Enemies.Select(x => x.Character.ConvertToShared()).ToArray(),
                MaxComboCount = BattleManager.Combo.MaxCount,
                MaxBurstAttackContinueCount = BattleManager.BurstAttackState.MaxContinueCount,
                MaxBurstChainRollCount = BattleManager.BurstChainState.MaxRollCount,
                TotalBurstChainCount = BattleManager.BurstChainState.TotalCount,
                TotalFullBurstChainCount = BattleManager.BurstChainState.TotalFullChainCount,
                TotalPerfectChaseActionCount = BattleManager.ChaseAction.TotalPerfectCount,
                AuraEffectCount = BattleManager.AuraGimmick.AuraEffectCounts,
                DisplayGold = SingletonMonoBehaviour<UIRootManager>.Instance.UiGoldCountController.Gold,
                DisplaySoul = SingletonMonoBehaviour<UIRootManager>.Instance.UiDropRewardCountController.SoulCount,
                DisplayTreasure = SingletonMonoBehaviour<UIRootManager>.Instance.UiDropRewardCountController.TresureCount,
                AuraGimmickCurrentCastTurn = BattleManager.AuraGimmick.CurrentCastTurn,
                LimitGimmickCurrentCastTurn = BattleManager.Battle.LimitGimmick.ActivatingLimitGimmick != null
                    ? BattleManager.Battle.LimitGimmick.ActivatingLimitGimmick.CurrentCastTurn.Value
                    : 0,
                AddTotalDamage = BattleManager.Battle.LimitGimmick.AddTotalDamageForTurn
            };
            // A retry rebuilds the whole parameter, so it sends the battle state as it stands when
            // the retry runs, not as it was on the first attempt.
            ObservableAPI.PostApiAsync<RaidTurnResultParameter, RaidTurnResultDto>("api/RaidBattleApi/RaidTurnResult", parameter)
                .Subscribe(
                    result => OnSuccessTurnResult(result, complete),
                    ex => ApiUtil.OnFail(ex, () => SendTurnResult(complete, isContinue), true));
        }
    }
}
