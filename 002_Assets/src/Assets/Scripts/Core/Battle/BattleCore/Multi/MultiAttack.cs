/*
 * Runs one character's attacks in a multiplayer battle, where one client issues each attack and
 * every client replays it. SendExecute, or ExecuteAuto for the host on player turns, checks that
 * this client may act and picks a target. It re-picks when damage already booked would take the
 * current target to zero HP. It then records the predicted remaining HP on the target and
 * broadcasts the attacker and target positions. ReceiveExecute moves waiting motions into the
 * execution queue with the received targets. Animation hits call SendCalculate, which only the
 * host runs, and ReceiveCalculate stores the broadcast results, with non-hosts also applying
 * shield-break rates.
 */
using Photon;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Common;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle;
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    /// <summary>
    /// 攻撃クラス
    /// </summary>
    public class MultiAttack : Attack
    {
        /// <summary>
        /// 予測攻撃回数
        /// 1回ごとに攻撃できる相手を選択するため、
        /// 回数の残りではなく、今回の攻撃でどこまで攻撃するかを判断する
        /// </summary>
        private int _predictAttackCount = 1;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="characterController"></param>
        /// <param name="characterAnimation"></param>
        /// <param name="attackMotions"></param>
        public MultiAttack(AbstractCharacterController characterController, CharacterAnimation characterAnimation, AttackMotion[] attackMotions)
            : base(characterController, characterAnimation, attackMotions)
        {
        }


        /// <summary>
        /// ホストかどうか
        /// </summary>
        private bool IsHost => SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost;

        /// <summary>
        /// 攻撃を実行する
        /// </summary>
        /// <returns>実行できたかどうか</returns>
        public override bool Execute()
        {
            // Only the request is broadcast here; motions are queued later, when the attack comes
            // back through ReceiveExecute.
            return SendExecute();
        }

        /// <summary>
        /// 攻撃アニメーションによって呼び出される処理
        /// </summary>
        public override void OnExecuteAnimationEvent()
        {
            // With no current motion there is no hit to count, and SendCalculate reads Motion's
            // HitCount and AttackCount.
            if (Motion == null)
            {
                return;
            }

            // The counter is raised before sending, so the first hit of a motion is checked and
            // keyed as hit 1.
            CurrentHitCount++;
            SendCalculate();
        }

        /// <summary>
        /// カウントを初期化する
        /// </summary>
        public override void InitializeCount()
        {
            // Reset to 1 because the next send looks up the motion whose AttackCount is 1.
            _predictAttackCount = 1;
            base.InitializeCount();
        }


        /// <summary>
        /// 攻撃を送信する
        /// Q0107 【対象選択】敵が死んだ際、対象を再選する。（同期なし）
        /// B0087 【対象選択】敵が死んだ際、目標ぬり絵の末尾を攻撃する(同期処理なし)
        /// </summary>
        /// <returns>攻撃を送信できたかどうか</returns>
        public override bool SendExecute(bool isForced = false)
        {

            // _predictAttackCount rises on every successful send, so the MaxCount cap holds even
            // before any ReceiveExecute arrives. For example, with MaxCount 3 a fourth send
            // returns false.
            if ( RestCount.Value <= 0 || !Character.IsAlive.Value || _predictAttackCount > MaxCount )
            {
                return false;
            }

            // On player turns only the client whose turn it is sends. On enemy turns only the host
            // sends, so enemy attacks come from a single client.
            if ( BattleManager.Turn.IsPlayer.Value )
            {
                if (!BattleManager.Turn.IsMine )
                {
                    return false;
                }
            }
            else
            {
                if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost)
                {
                    return false;
                }
            }
            
            // With no selectable target there is nothing to book or broadcast.
            bool targetable = BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false).Any();

            if (!targetable)
            {
                return false;
            }

            // The target is captured before any reselection below; the position finally sent to the
            // other players is that of the character the predicted damage is booked on.
            DeckPosition confirmedTargetDeckPosition = BattleManager.TargetDeckPosition.Value;

            // A dead current target is replaced through TrySetTargetDeckPosition, and the attack
            // is dropped when no replacement can be set.
            if (!BattleManager.GetTargetCharacterController(confirmedTargetDeckPosition).Character.IsAlive.Value && !this.BattleManager.TrySetTargetDeckPosition())
            {
                return false;
            }
            // Re-read because the call above may have moved the target.
            confirmedTargetDeckPosition = BattleManager.TargetDeckPosition.Value;

            AbstractCharacterController targetCharacterController = BattleManager.GetTargetCharacterController(confirmedTargetDeckPosition);
            // Entries here mean earlier sends this turn already booked predicted damage on the
            // target.
            if (targetCharacterController.PredictRestHitPoints.Any())
            {
                AbstractCharacterController[] characterControllers = BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false).ToArray();

                // Re-picking needs another candidate; with only one selectable character the
                // attack stays on it even if it is predicted dead.
                if (characterControllers.Count() > 1)
                {
                    //残り予測HPが存在する場合、対象を選択しなおす
                    PredictRestHitPoint predictRestHitPoint = targetCharacterController.PredictRestHitPoints.LastOrDefault();

                    // Only the latest booked prediction counts; at zero or below, the target is
                    // expected to be dead before this attack lands.
                    if (predictRestHitPoint.RestHitPoint <= 0)
                    {
                        if (BattleManager.Turn.IsPlayer.Value)
                        {
                            //プレイヤーの攻撃はコマンドが固定されているため、残りキャラから選択しなおす
                            AbstractCharacterController newTargetCharacterController
                                = characterControllers.FirstOrDefault(x => x.Character.DeckPosition != confirmedTargetDeckPosition);
                            // Moving the shared target position makes later sends start from the
                            // new target too.
                            this.BattleManager.TrySetTargetDeckPosition(newTargetCharacterController.Character.DeckPosition);
                            targetCharacterController = BattleManager.GetTargetCharacterController(newTargetCharacterController.Character.DeckPosition);
                        }
                        else
                        {
                            //敵の攻撃は再抽選する
                            var newTargets = characterControllers
                                .Where(x => x.Character.DeckPosition != confirmedTargetDeckPosition)
                                .Select(x => x.Character.DeckPosition);

                            // Enemy attacks draw among the other candidates, weighted by
                            // EnemyTargetingRate, so a position missing from that table can't be
                            // drawn.
                            KeyValuePair<DeckPosition, int> target = BattleConst.EnemyTargetingRate
                                .Where(x => newTargets.Contains(x.Key))
                                .WeightedSample(x => x.Value)
                                .First();

                            // Unlike the player branch, the shared target position is left
                            // unchanged.
                            targetCharacterController = characterControllers.First(x => x.Character.DeckPosition == target.Key);
                        }
                    }
                }
            }

            // The motion is chosen by the predicted count; for example, the second send uses the
            // motion with AttackCount 2. First throws if no motion has that count.
            AttackMotion motion = AttackMotions.First(x => x.AttackCount == _predictAttackCount);

            int predictRestTargetHitPoint = PredictRestTargetHitPoint(motion, targetCharacterController);
            // The prediction is keyed by attacker position and attack count, so the next send sees
            // it through PredictRestHitPoints.
            targetCharacterController.AddPredictRestHitPoint(Character.DeckPosition, _predictAttackCount, predictRestTargetHitPoint);

            // Only positions are sent; each receiver resolves them to its own controllers.
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExecuteAttack(Character.DeckPosition, targetCharacterController.Character.DeckPosition);

            // Incremented only after a successful send, so a rejected call does not use up a
            // motion.
            _predictAttackCount++;

            return true;
        }
        
        /// <summary>
        /// 攻撃を実行する
        /// </summary>
        /// <param name="targetCharacters">対象キャラクター</param>
        public override void ReceiveExecute(AbstractCharacterController[] targetCharacters)
        {
            // Attacks that arrive while the next battle is being prepared are dropped.
            if (this.BattleManager.Battle.IsPreparingNextBattle.Value)
            {
                return;
            }

            // On player turns each received event queues a single motion. On enemy turns one event
            // queues every remaining motion.
            if (BattleManager.Turn.IsPlayer.Value)
            {
                if (this.MotionQueue.Count == 0)
                {
                    return;
                }


                //カットイン演出を行う
                if (!this.BattleManager.Turn.IsAttackStart)
                {
                    // IsAttackStart is set only by the first received attack of the turn, so the
                    // menu is disabled once.
                    this.BattleManager.Turn.IsShow = false;
                    this.BattleManager.Turn.IsAttackStart = true;
                    SingletonMonoBehaviour<UIRootManager>.Instance.OnMenuDisable(false);

                }

                // Motions leave the queue in order, so their AttackCount follows the order of the
                // received events.
                AttackMotion attackMotion = MotionQueue.Dequeue();
                attackMotion.TargetCharacters = targetCharacters;

                MotionExecuteQueue.Enqueue(attackMotion);

                this.Count.Value += 1;

                // Only the first received target is reserved, with this motion's attack count.
                targetCharacters.First().AddReserveTarget(false, Character.DeckPosition, attackMotion.AttackCount);

                BattleManager.Turn.IsShow = false;
            }
            else
            {
                // All remaining motions get the same targets, because enemy attacks arrive as a
                // single event.
                while (this.MotionQueue.Count > 0)
                {
                    AttackMotion attackMotion = this.MotionQueue.Dequeue();
                    attackMotion.TargetCharacters = targetCharacters;
                    this.MotionExecuteQueue.Enqueue(attackMotion);

                    this.Count.Value += 1;

                    targetCharacters.First().AddReserveTarget(false, Character.DeckPosition, attackMotion.AttackCount);
                }
            }
        }

        /// <summary>
        /// 計算処理を送信する
        /// </summary>
        public override void SendCalculate()
        {
            // Hits beyond the motion's HitCount are ignored; with HitCount 2, a third animation
            // event sends nothing.
            if (Motion.HitCount < CurrentHitCount)
            {
                return;
            }

            // Only the host calculates, and the others get its results through ReceiveCalculate.
            if (!IsHost)
            {
                return;
            }

            // Result only gains entries in ReceiveCalculate, so this skips a hit whose result,
            // keyed by AttackCount and CurrentHitCount, has already come back.
            if (Result.Any(x => x.AttackCount == Motion.AttackCount && x.CurrentHitCount == CurrentHitCount))
            {
                return;
            }

            AttackResultDto[] attackResults = Calculate();
            LastTargetDeckPositions = attackResults.Select(x => x.TargetDeckPosition).ToList();
            // The frame count is taken from the first result, so Calculate must return at least
            // one.
            LastAttackFrameCount = attackResults.First().AttackFrameCount;

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendCalculateAttack(attackResults);
        }

        /// <summary>
        /// 計算処理を受信する
        /// </summary>
        /// <param name="attackResults">計算結果</param>
        public override void ReceiveCalculate(AttackResultDto[] attackResults)
        {
            if (!IsHost)
            {
                // The host skips this step; non-hosts copy the host's shield-break rate onto each
                // target they can resolve.
                attackResults.ForEach(x =>
                {
                    AbstractCharacterController character = this.BattleManager.GetTargetCharacterController(x.TargetDeckPosition);
                    if (character == null || character.Character == null)
                    {
                        return;
                    }
                    character.Character.SetShieldBreakRate(x.ShieldBreakRate);
                });
            }

            // Only the first result is kept in Result, which is enough for the duplicate check in
            // SendCalculate.
            Result.Add(attackResults.First());
            AddResult(attackResults);
        }

        /// <summary>
        /// 自動的に攻撃する
        /// </summary>
        public override void ExecuteAuto()
        {
            // Runs only on the host during a player turn. It skips SendExecute's checks on rest
            // count, MaxCount, the attacker being alive and the target being dead.
            if (!IsHost || !this.BattleManager.Turn.IsPlayer.Value )
            {
                return;
            }

            DeckPosition confirmedTargetDeckPosition = this.BattleManager.TargetDeckPosition.Value;

            AbstractCharacterController targetCharacterController 
                = this.BattleManager.GetTargetCharacterController( confirmedTargetDeckPosition );

            if ( targetCharacterController.PredictRestHitPoints.Any() )
            {
                AbstractCharacterController[] characterControllers 
                    = this.BattleManager.TargetSelector( this.BattleManager.GetTargetCharacterController(), false ).ToArray();

                if ( characterControllers.Count() > 1 )
                {
                    //残り予測HPが存在する場合、対象を選択しなおす
                    PredictRestHitPoint predictRestHitPoint = targetCharacterController.PredictRestHitPoints.LastOrDefault();

                    // Same re-picking as the player branch of SendExecute, including moving the
                    // shared target position.
                    if ( predictRestHitPoint.RestHitPoint <= 0 )
                    {
                        //プレイヤーの攻撃はコマンドが固定されているため、残りキャラから選択しなおす
                        AbstractCharacterController newTargetCharacterController 
                            = characterControllers.FirstOrDefault( x => x.Character.DeckPosition != confirmedTargetDeckPosition );
                        this.BattleManager.TrySetTargetDeckPosition( newTargetCharacterController.Character.DeckPosition );
                        targetCharacterController = this.BattleManager.GetTargetCharacterController( newTargetCharacterController.Character.DeckPosition );
                    }
                }
            }

            AttackMotion motion = AttackMotions.First( x => x.AttackCount == _predictAttackCount );

            int predictRestTargetHitPoint = PredictRestTargetHitPoint( motion, targetCharacterController );
            targetCharacterController.AddPredictRestHitPoint( this.Character.DeckPosition, _predictAttackCount, predictRestTargetHitPoint );

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events
                .SendExecuteAttack( Character.DeckPosition, targetCharacterController.Character.DeckPosition );

            // Shares the predicted count with SendExecute, so automatic and manual sends take
            // motions from the same sequence.
            _predictAttackCount++;
        }
    }
}
