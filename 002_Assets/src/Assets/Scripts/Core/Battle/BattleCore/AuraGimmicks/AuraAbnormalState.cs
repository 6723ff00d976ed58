/*
 * Aura gimmick that reacts only to a defeat. For Blue it puts an abnormal state on every living
 * enemy at once; for Red it queues one on every living player, to run when that player's
 * attack-end routines run. The state is EffectValue cast to CharacterAbnormalState. EffectValue 1
 * picks the poison-named turn count, value and effect id, and any other value picks the
 * paralysis-named ones. The first call shows the aura effect and slice-in and sets
 * IsInvokedEffect. The other hooks throw NotSupportedException, so callers must check the flags
 * first.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    class AuraAbnormalState : AbstractAuraGimmick
    {
        /// <summary>
        /// オーラレッド時の状態異常ターン
        /// </summary>
        private const int PoisonEffectedTurnForAll = 3;

        /// <summary>
        /// オーラグリーン時の状態異常ターン
        /// </summary>
        private const int ParalysisEffectedTurnForAll = 1;

        public AuraAbnormalState(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController)
        {
        }

        //エフェクトを発動できるかをチェックする
        private bool CanShowEffect(Burst.Shared.Common.AppCode.DeckPosition deckPosition)
        {
            // Shows the spawn effect only for positions not yet flagged; the flag is set once the
            // effect has been shown, so each position shows it once.
            return !EffectResultDictionary[deckPosition];
        }

        /// <summary>
        /// This aura has no damage-calculation or attack-result hook; the matching methods throw.
        /// </summary>
        public override bool IsAttackCalculateEffectType
        {
            get { return false; }
        }

        public override bool IsAttackResultEffectType
        {
            get { return false; }
        }

        /// <summary>
        /// True exactly for the two categories ExeucteDefeatEffect handles; any other category
        /// would do nothing there.
        /// </summary>
        public override bool IsDefeatEffectType
        {
            get { return AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Blue || 
                AuraGimmickMaster.Category == BattleConstBase.AuraGimmickCategory.Red; }
        }

        public override bool IsAddBurstPoint
        {
            get { return false; }
        }

        /// <summary>
        /// Reached only if a caller ignores IsAttackCalculateEffectType, which is false.
        /// </summary>
        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            throw new System.NotSupportedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(AbstractCharacterController attacker, AbstractCharacterController target, AttackResultDto result, bool isLastHit)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// デバフの状態異常
        /// </summary>
        /// <param name="abnormalState"></param>
        /// <returns></returns>
        private bool IsBadAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState)
        {
            // Returns true for the eight listed states. In the Red branch this decides which side
            // is passed as the source and whether one extra turn is added.
            if (abnormalState == BattleConstBase.CharacterAbnormalState.攻撃Down
                || abnormalState == BattleConstBase.CharacterAbnormalState.防御Down
                || abnormalState == BattleConstBase.CharacterAbnormalState.麻痺
                || abnormalState == BattleConstBase.CharacterAbnormalState.毒 
                || abnormalState==BattleConstBase.CharacterAbnormalState.バーストダメージDown 
                || abnormalState == BattleConstBase.CharacterAbnormalState.バースト封印
                || abnormalState == BattleConstBase.CharacterAbnormalState.スキル封印
                || abnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルDown
                )
            {
                return true;
            }
            return false;
        }

        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            // Runs on every defeat, so states are applied again each time, while the slice-in and
            // aura effect appear only on the first.
            switch (AuraGimmickMaster.Category)
            {
                case BattleConstBase.AuraGimmickCategory.Blue:
                    //自身の攻撃スキルで、敵に状態異常付与

                    if (!IsInvokedEffect)
                    {
                        //表示
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }

                    // Only enemies alive at this moment get the state; the list is taken once per
                    // call.
                    var enemies = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();

                    for (int i = 0; i < enemies.Length; i++)
                    {
                        //エフェクト表示
                        if (CanShowEffect(enemies[i].Character.DeckPosition))
                        {
                            SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, enemies[i]);
                            EffectResultDictionary[enemies[i].Character.DeckPosition] = true;
                        }

                        // EffectValue 1 gives 3 turns and anything else gives 1; the increment on
                        // the next line makes it 4 or 2.
                        var turn = AuraGimmickMaster.EffectValue != 1 ? 1 : PoisonEffectedTurnForAll;
                        turn += 1;
                        // effectPer is 10 for EffectValue 1 and 0 otherwise, and is passed
                        // straight through to AddAbnormalState.
                        var effectPer = AuraGimmickMaster.EffectValue != 1 ? 0 : 10;
                        // The same id is passed twice to AddAbnormalState below.
                        var effectId = AuraGimmickMaster.EffectValue != 1 ? BattleConst.ParalysisExecutionEffectId : BattleConst.PoisonExecutionEffectId;

                        // Blue always passes the player side as the source, without the debuff
                        // check the Red branch makes.
                        enemies[i].Character.AddAbnormalState(
                            (BattleConstBase.CharacterAbnormalState)AuraGimmickMaster.EffectValue,
                            BattleConstBase.PlayerType.Player,
                            turn,
                            effectPer,
                            effectId,
                            effectId);
                    }
                    break;
                case BattleConstBase.AuraGimmickCategory.Red:
                    if (!IsInvokedEffect)
                    {
                        //表示
                        IsInvokedEffect = true;
                        ShowAuraEffect();
                        // Red reports on the enemy side with a negative slice-in, unlike Blue.
                        CreateSliceIn(AuraGimmickMaster.Category, BattleConstBase.PlayerType.Enemy, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }

                    // Only players alive when the defeat is handled get a queued routine.
                    var players = Assets.Scripts.Components.Common.SingletonMonoBehaviour<BattleManager>.Instance.Players.Where(x => x.Character.IsAlive.Value).ToArray();

                    for (int i = 0; i < players.Length; i++)
                    {
                        // Each closure below needs its own copy, because the for loop's i is
                        // shared across iterations and would be past the end when the deferred
                        // routine runs.
                        var index = i;

                        //エフェクト表示
                        if (CanShowEffect(players[index].Character.DeckPosition))
                        {
                            SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, players[index]);
                            EffectResultDictionary[players[index].Character.DeckPosition] = true;
                        }

                        //ダメージ表示
                        players[index].AttackEndRoutines.Add(SingletonMonoBehaviour<BattleManager>.Instance.ConvertToCoroutine(() =>
                            {

                                // Runs later from AttackEndRoutines, so the values are read from
                                // AuraGimmickMaster at that point, not at the defeat.
                                var turn = AuraGimmickMaster.EffectValue != 1 ? 1 : PoisonEffectedTurnForAll;
                                var effectPer = AuraGimmickMaster.EffectValue != 1 ? 0 : 10; 
                                var effectId = AuraGimmickMaster.EffectValue != 1 ? BattleConst.ParalysisExecutionEffectId : BattleConst.PoisonExecutionEffectId;
                                var isBadAbnormalState = IsBadAbnormalState((BattleConstBase.CharacterAbnormalState)AuraGimmickMaster.EffectValue);
                                // A listed debuff is applied with Enemy as the source side; any
                                // other state is applied with Player.
                                var playerType = !isBadAbnormalState ? BattleConstBase.PlayerType.Player : BattleConstBase.PlayerType.Enemy;
                                // Only debuffs get the extra turn. EffectValue 1 gives 3 turns, or
                                // 4 if that state is in the debuff list; other values give 1, or 2
                                // for a listed debuff.
                                if(isBadAbnormalState )
                                    turn++;

                                players[index].Character.AddAbnormalState(
                                                           (BattleConstBase.CharacterAbnormalState)AuraGimmickMaster.EffectValue,
                                                           playerType,
                                                           turn,
                                                           effectPer,
                                                           effectId,
                                                           effectId);
                            }));
                    }

                    break;
            }
        }

        public override float AddBurstPoint(float burstPoint)
        {
            //対象ではない
            throw new System.NotSupportedException();
        }
    }
}
