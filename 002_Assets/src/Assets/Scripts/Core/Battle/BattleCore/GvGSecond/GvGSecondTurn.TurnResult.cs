/*
 * Reports a second-round GvG turn as changes since per-side snapshots taken earlier, then applies
 * the server's reply. Hit points, burst and skill cast turns and revival counts are read from the
 * _before fields, indexed first by player or enemy side and then by deck position, so every
 * character now on the field needs an entry there. On success, AddSendTurnResult records the turn
 * count, and then UpdateEnemyStatus runs as a coroutine on BattleManager and receives complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.GvG;
using UniRx;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public partial class GvGSecondTurn
    {
        /// <summary>
        /// ターンの結果を、前のターンの終わりからの差分でサーバへ送り、返ってきた敵の状態を反映する
        /// </summary>
        public override void SendTurnResult(Action complete, bool isContinue = false)
        {
            var model = _battleData.BattleApiModel.GvGSecondApiModel;
            // Both snapshot maps are looked up per character below, once for the hit point deltas
            // and again for the damage totals.
            var players = _beforeHitPoints[BattleConstBase.PlayerType.Player];
            var enemies = _beforeHitPoints[BattleConstBase.PlayerType.Enemy];
            // Each delta is the current value minus the snapshot. Going from 500 hit points to 380
            // sends -120 and adds 120 to that side's damage. A heal from 500 to 550 sends +50 and
            // adds 0, because of Math.Max. A character with no BurstAttack or Skill counts as cast
            // turn 0, so a snapshot of 3 against nothing now sends -3.
            var parameter = new GvGSecondRoundBattleTurnResultParameter
            {
                GvGId = model.GvGId,
                TargetUid = model.TargetUid,
                TurnCount = Count.Value,
                TimeStamp = _timeStamp,
                LastAttackTimeStatmp = _lastAttackTimeStatmp,
                LoseCountsBeforeBattleStart = model.LoseCountsBeforeBattleStart,
                PlayerAddHitPoints = BattleManager.Players.ToDictionary(x => x.Character.DeckPosition, x => x.Character.HitPoint - players[x.Character.DeckPosition]),
                EnemyAddHitPoints = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, x => x.Character.HitPoint - enemies[x.Character.DeckPosition]),
                PlayerRevives = Revives(BattleConstBase.PlayerType.Player, BattleManager.Players),
                EnemyRevives = Revives(BattleConstBase.PlayerType.Enemy, BattleManager.Enemies),
                PlayerAddBurstCastTurns = BattleManager.Players.ToDictionary(x => x.Character.DeckPosition,
                    x => (x.BurstAttack?.CastTurn.Value ?? 0) - _beforeBurstCastTurns[BattleConstBase.PlayerType.Player][x.Character.DeckPosition]),
                EnemyAddBurstCastTurns = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition,
                    x => (x.BurstAttack?.CastTurn.Value ?? 0) - _beforeBurstCastTurns[BattleConstBase.PlayerType.Enemy][x.Character.DeckPosition]),
                PlayerAddSkillCastTurns = BattleManager.Players.ToDictionary(x => x.Character.DeckPosition,
                    x => (x.Skill?.CastTurn.Value ?? 0) - _beforeSkillCastTurns[BattleConstBase.PlayerType.Player][x.Character.DeckPosition]),
                EnemyAddSkillCastTurns = BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition,
                    x => (x.Skill?.CastTurn.Value ?? 0) - _beforeSkillCastTurns[BattleConstBase.PlayerType.Enemy][x.Character.DeckPosition]),
                // Damage dealt to each side this turn: the hit points each of its characters lost.
                AddDamagesForTurn = new Dictionary<BattleConstBase.PlayerType, int>
                {
                    { BattleConstBase.PlayerType.Player, BattleManager.Players.Sum(x => Math.Max(0, players[x.Character.DeckPosition] - x.Character.HitPoint)) },
                    { BattleConstBase.PlayerType.Enemy, BattleManager.Enemies.Sum(x => Math.Max(0, enemies[x.Character.DeckPosition] - x.Character.HitPoint)) },
                },
                Players = BattleManager.Players.Select(x => x.Character.ConvertToShared()).ToArray(),
                Enemies = BattleManager.Enemies.Select(x => x.Character.ConvertToShared()).ToArray(),
            };
            // A retry calls this method again, so the deltas are computed again against the same
            // snapshots, which this method does not change.
            ObservableAPI.PostApiAsync<GvGSecondRoundBattleTurnResultParameter, GvGSecondRoundBattleTurnResultDto>("api/GvGSecondRoundBattleApi/TurnResult", parameter)
                .Subscribe(
                    result =>
                    {
                        AddSendTurnResult(Count.Value);
                        BattleManager.StartCoroutine(UpdateEnemyStatus(result, complete));
                    },
                    ex => ApiUtil.OnFail(ex, () => SendTurnResult(complete, isContinue), true));
        }

        /// <summary>
        /// 前のターンの終わりから復活回数が増えたキャラクター
        /// </summary>
        private Dictionary<DeckPosition, bool> Revives(BattleConstBase.PlayerType playerType, AbstractCharacterController[] controllers)
        {
            // True only when the count rose since the snapshot: 1 then 2 gives true, 1 then 1
            // gives false. Unlike the first round, this ignores revivals from earlier turns.
            return controllers.ToDictionary(x => x.Character.DeckPosition,
                x => x.Character.RevivalCount > _beforeRevivalCounts[playerType][x.Character.DeckPosition]);
        }
    }
}
