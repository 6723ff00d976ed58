/*
 * Runs burst attacks in multiplayer so that one client picks the targets and only the host
 * computes damage. SendExecute checks who owns the turn, picks targets and sends their deck
 * positions. ReceiveExecute marks input as done on the other clients and prepares the attack. Each
 * animation hit raises CurrentHitCount and asks the host to calculate, either directly for
 * original motions or after the spawned damage effect calls back. ReceiveCalculate then applies
 * the host's results.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBurstAttack : BurstAttack
    {
        public MultiBurstAttack(AbstractCharacterController characterController, CharacterAnimation characterAnimation, BurstAttackMotion burstAttackMotion) : base(characterController, characterAnimation, burstAttackMotion)
        {
        }

        protected bool IsHost => SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost;

        public override void OnExecuteAnimationEvent()
        {
            if (Motion == null)
            {
                return;
            }

            // オリジナルだったらダメージ計算を送る
            // そうじゃなかったらダメージ表示
            if (_burstAttackMotion.IsOriginal)
            {
                ++CurrentHitCount;
                SendCalculate();
            }
            else
            {
                // The effect lands at Position5 of the opposing side: enemy attackers aim at the
                // player side, and player attackers aim at the enemy side.
                var targetPosition = (Character.PlayerType != BattleConstBase.PlayerType.Player)
                    ? BattleConst.PlayerSidePositions[DeckPosition.Position5]
                    : BattleConst.EnemySidePositions[DeckPosition.Position5];

                // OnBurstDamageAnimationEvent is the callback, so the hit is counted and the
                // calculation sent once the effect reports.
                SingletonMonoBehaviour<DamageEffectSpawner>.Instance
                    .SpawnBurstDamageEffect(CharacterController, _burstAttackMotion.DamageEffectId, _burstAttackMotion.SoundEffectId, targetPosition, OnBurstDamageAnimationEvent);
            }
        }

        public override void OnBurstDamageAnimationEvent()
        {
            ++CurrentHitCount;

            SendCalculate();
        }

        public override bool SendExecute(bool isForced = false)
        {
            // バーストアタックが封印中だったり、リザルト時は実行しない
            if (BattleManager.BurstAttackState.IsCancelBurstAttack.Value || CharacterController.IsDied)
            {
                return false;
            }

            // On player turns only the client whose turn it is may send; on enemy turns only the
            // host sends, and it marks the enemy burst as sending.
            if (BattleManager.Turn.IsPlayer.Value)
            {
                // 自分のターンじゃない場合は処理しない
                if (!BattleManager.Turn.IsMine)
                {
                    return false;
                }
            }
            else 
            {
                // ホストじゃない場合は処理しない
                if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
                {
                    return false;
                }
                BattleManager.EnemyBurstAttack.SetSendingState(true);
            }

            // CASTがターンの時は処理しない
            if (0 < CastTurn.Value)
            {
                // The sending state set for enemy turns is undone here, because no execute message
                // follows to clear it in ReceiveExecute.
                if (!BattleManager.Turn.IsPlayer.Value)
                {
                    BattleManager.EnemyBurstAttack.SetSendingState(false);
                }
                return false;
            }

            // ターゲットを決めてから実行
            var targetCharacters = (isForced) 
                ? BattleManager.GetTargetCharacterController().Where(x => !x.IsCompletedDead).ToArray() 
                : _burstAttackMotion.IsAllTarget
                    ? BattleManager.GetTargetCharacterController().Where(x => x.Character.IsAlive.Value && !x.IsDeadAction && !x.IsCompletedDead).ToArray()
                    : BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), true)
                        .Where(x => x.Character.DeckPosition == BattleManager.TargetDeckPosition.Value).ToArray();

            // Only deck positions are sent. Forced runs take every target not completely dead,
            // all-target motions take those alive and not in a death action, and otherwise the
            // selector's list is narrowed to the chosen deck position.
            var targetDeckPositions = targetCharacters.Select(x => x.Character.DeckPosition).ToArray();

            // Set before sending so the sender already counts as having input; other clients set
            // it when the message arrives.
            IsInputCommand = true;

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events
                .SendExecuteBurstAttack(Character.DeckPosition, targetDeckPositions);

            return true;
        }

        public override void ReceiveExecute(AbstractCharacterController[] targetCharacters)
        {
            // Clears the sending flag that the host raised in SendExecute on enemy turns.
            if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost && !BattleManager.Turn.IsPlayer.Value)
            {
                BattleManager.EnemyBurstAttack.SetSendingState(false);
            }

            if (BattleManager.Turn.IsPlayer.Value)
            {
                // 自分のターンじゃない場合は入力済みにする
                if (!BattleManager.Turn.IsMine)
                {
                    IsInputCommand = true;
                }
            }
            else
            {
                // ホストじゃない場合は入力済みにする
                if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
                {
                    IsInputCommand = true;
                }
            }

            // HPの表示に引っかかるので、演出前に1にしておく
            targetCharacters.ForEach(x =>
            {
                x.AddReserveTarget(true, Character.DeckPosition, 1);
            });

            PrepareExecute(targetCharacters, false);
        }

        public override void SendCalculate()
        {
            // ホストじゃない場合は処理しない
            if (!IsHost)
            {
                return;
            }

            // Damage is computed on the host only; other clients return above and wait for the
            // results message.
            var attackResults = Calculate();
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events
                .SendCalculateBurstAttack(attackResults);
        }

        public override void ReceiveCalculate(AttackResultDto[] attackResults)
        {
            if (!IsHost)
            {
                // Non-hosts copy the host's shield break rates so that their characters match the
                // host.
                attackResults.ForEach((x) =>
                {
                    var targetCharacterController = BattleManager.GetTargetCharacterController(x.TargetDeckPosition);
                    targetCharacterController.Character.SetShieldBreakRate(x.ShieldBreakRate);
                });
            }

            // Results are recorded on each client that handles this message.
            AddResult(attackResults);

            // ダメージを受けたキャラクターのDeckPositionとアニメーション修了時間を保持
            LastTargetDeckPositions = attackResults.Select(x => x.TargetDeckPosition).ToList();
            // First requires at least one result; the first entry's frame count is kept as the
            // attack time.
            LastAttackTime = attackResults.First().AttackFrameCount;
        }
    }
}
