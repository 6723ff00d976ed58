/*
 * Raid limit gimmick that applies an abnormal state in bulk when it fires: poison on every living
 * player, or an attribute barrier on every living enemy. Turn count and strength come from the
 * normal master values, or from the super values in Boost mode. In Boost mode its attack hook also
 * adds BoostBuff to the boss's defense on player turns and to its attack on enemy turns. The
 * barrier's effect id is read from the master once, in the constructor.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Raid;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid.LimitGimmicks.AbnormalState
{
    // リミットギミック 状態異常
    public class RaidLimitGimmickAbnormalState : AbstractLimitGimmick
    {
        private readonly int _effectId;

        public RaidLimitGimmickAbnormalState(RaidLimitGimmickMasterDto limitGimmickMaster, AbstractCharacterController bossConroller, BattleConstBase.LimitGimmickModeType currentMode, int currentGaugeValue, int currentCastTurn) :
            base(limitGimmickMaster, bossConroller, currentMode, currentGaugeValue, currentCastTurn)
        {
            // Runs for each attack calculation and finds the boss by deck position: as the target
            // on player turns, and as the attacker otherwise. Modes other than Boost leave the
            // parameter untouched.
            AttackCalculateAction = parameter => {
                if (CurrentMode != BattleConstBase.LimitGimmickModeType.Boost)
                {
                    return;
                }

                if (BattleManager.Turn.IsPlayer.Value)
                {
                    if (parameter.TargetDeckPosition == BossController.Character.DeckPosition)
                    {
                        parameter.DefenseBuff += BoostBuff;
                    }
                }
                else
                {
                    if (parameter.DeckPosition == BossController.Character.DeckPosition)
                    {
                        parameter.AttackPowerBuff += BoostBuff;
                    }
                }
            };

            // HACK 前方範囲攻撃と含めてRaidLimitGimmickEffectMasterDtoが1種類しか登録されていないと前提を置いています。
            var effectMaster = limitGimmickMaster.EffectMasters.FirstOrDefault(x => x.DetailId == 3);
            // Without a matching effect master, _effectId keeps its default 0, and that value is
            // what the barrier case passes.
            if (effectMaster != null)
            {
                _effectId = effectMaster.EffectId;
            }
        }

        public override Vector3 LimitAttackEffectPosition
        {
            // The effect plays at enemy-side Position5.
            get { return BattleConst.EnemySidePositions[Burst.Shared.Common.AppCode.DeckPosition.Position5]; }
        }

        protected override void Fire()
        {
            switch (LimitGimmickMaster.GimmickEffectType)
            {
                // 自軍全体の状態異常
                case BattleConstBase.RaidLimitGimmickEffectType.毒:
                    SingletonMonoBehaviour<BattleManager>.Instance.Players.Where(x => x.Character.IsAlive.Value).ForEach(x =>
                    {
                        // followPower holds the turn count, taken from the super master value only
                        // in Boost mode.
                        var followPower = CurrentMode != BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.LimitAttackEffectTurn : LimitGimmickMaster.SuperLimitAttackEffectTurn;
                        var effectValue = CurrentMode != BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.LimitAttackEffectValue : LimitGimmickMaster.SuperLimitAttackEffectValue;
                        // Poison gets one turn more than the master value, e.g. a master turn
                        // count of 3 gives 4; the barrier case below passes the value unchanged.
                        followPower++;
                        x.Character.AddAbnormalState(BattleConstBase.CharacterAbnormalState.毒, BattleConstBase.PlayerType.Player, followPower, effectValue, 200021, 210021);
                    });
                    break;

                // 敵軍全体の状態異常
                case BattleConstBase.RaidLimitGimmickEffectType.属性バリア:
                    // Only living enemies receive the barrier, and the list is filtered at the
                    // moment the gimmick fires.
                    SingletonMonoBehaviour<BattleManager>.Instance.Enemies.Where(x => x.Character.IsAlive.Value).ForEach(x =>
                    {
                        var followPower = CurrentMode != BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.LimitAttackEffectTurn : LimitGimmickMaster.SuperLimitAttackEffectTurn;
                        var effectValue = CurrentMode != BattleConstBase.LimitGimmickModeType.Boost ? LimitGimmickMaster.LimitAttackEffectValue : LimitGimmickMaster.SuperLimitAttackEffectValue;
                        // The barrier passes _effectId for both effect id arguments, while the
                        // poison case passes fixed ids.
                        x.Character.AddAbnormalState(BattleConstBase.CharacterAbnormalState.属性バリア, BattleConstBase.PlayerType.Player, followPower, effectValue, _effectId, _effectId);
                    });
                    break;
            }
        }

        /// <summary>
        /// Sealed, so subclasses cannot replace the hook the constructor installs.
        /// </summary>
        public sealed override System.Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }
    }
}
