/*
 * Cures abnormal states when an aura-marked enemy is defeated: Blue cures every living player, Red
 * every living enemy, and other categories do nothing. Its type flags mark it only as a defeat
 * effect, so AuraGimmick calls just ExeucteDefeatEffect on it. The first trigger sets
 * IsInvokedEffect and shows the aura display, and EffectResultDictionary then limits each deck
 * position to one cure per aura.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    /// <summary>
    /// オーラギミック 状態異常回復
    /// </summary>
    internal class AuraHealAbnormalState : AbstractAuraGimmick
    {
        #region Constructors
        public AuraHealAbnormalState(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
            : base(auraGimmickMaster, targetCharacterController) { }
        #endregion

        #region Properties

        /// <summary>
        /// Only IsDefeatEffectType is true, so the attack and burst hooks in AuraGimmick never
        /// reach this aura's other methods.
        /// </summary>
        public override bool IsAttackCalculateEffectType
        {
            get { return false; }
        }

        public override bool IsAttackResultEffectType
        {
            get { return false; }
        }

        public override bool IsDefeatEffectType
        {
            get { return true; }
        }

        public override bool IsAddBurstPoint
        {
            get { return false; }
        }
        #endregion

        #region Methods

        public override BattleArithmeticParameter ExeucteAttackCalculateEffect(BattleArithmeticParameter parameter)
        {
            throw new NotImplementedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(
            AbstractCharacterController attacker,
            AbstractCharacterController target,
            AttackResultDto result,
            bool isLastHit)
        {
            throw new NotImplementedException();
        }

        public override void ExeucteDefeatEffect(AbstractCharacterController attacker, AbstractCharacterController target)
        {
            // Green and Purple have no case here and leave all state unchanged.
            switch (AuraGimmickMaster.Category)
            {
                case AuraGimmickCategory.Blue:
                    // Only the first defeat flips IsInvokedEffect and plays the display; later
                    // defeats go straight to curing. Once the flag is set,
                    // ExecuteExtinctionBadAura returns early, so a Red bad aura can no longer be
                    // put out.
                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;

                        ShowAuraEffect();
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, true);
                    }

                    // 生存しているプレイヤーを対象に状態異常回復
                    var players = SingletonMonoBehaviour<BattleManager>.Instance.Players.Where(x => x.Character.IsAlive.Value).ToArray();

                    // Players are read at the moment of this defeat, so the loop covers only those
                    // alive now.
                    for (int i = 0; i < players.Length; i++)
                    {
                        var player = players[i];

                        // A player already cured is skipped, and the loop moves on to the next
                        // player. A second trigger therefore still cures players not yet cured.
                        if (EffectResultDictionary[player.Character.DeckPosition]) continue;

                        // The position is marked before the cure, so it counts as done for this
                        // aura from here on.
                        EffectResultDictionary[player.Character.DeckPosition] = true;

                        // One cure runs per newly marked position, and one effect is spawned for
                        // each cure, passing the defeated target.
                        player.Character.HealAbnormalState();

                        // エフェクト再生
                        SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, target);
                    }

                    break;

                case AuraGimmickCategory.Red:
                    if (!IsInvokedEffect)
                    {
                        IsInvokedEffect = true;

                        ShowAuraEffect();
                        // The one-time display matches the Blue branch and differs only in the
                        // final slice-in argument.
                        CreateSliceIn(AuraGimmickMaster.Category, PlayerType.Player, AuraGimmickMaster.SliceTitle, attacker.Character, false);
                    }

                    // 生存している敵を対象に状態異常回復
                    var enemies = SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();

                    // The enemy loop uses the same snapshot and per-position marking as the player
                    // loop.
                    for (int i = 0; i < enemies.Length; i++)
                    {
                        var enemy = enemies[i];

                        // Skips to the next enemy, just as in the player branch.
                        if (EffectResultDictionary[enemy.Character.DeckPosition]) continue;

                        EffectResultDictionary[enemy.Character.DeckPosition] = true;

                        enemy.Character.HealAbnormalState();

                        // エフェクト再生
                        SingletonMonoBehaviour<AuraGimmickSpawner>.Instance.SpawnEffect(AuraGimmickMaster.EffectId, target);
                    }

                    break;
            }
        }

        public override float AddBurstPoint(float burstPoint)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
