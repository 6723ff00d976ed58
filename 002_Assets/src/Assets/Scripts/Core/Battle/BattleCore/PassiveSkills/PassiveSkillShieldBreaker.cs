/*
 * Passive skill that lowers the shield break rate handed in by the battle code;
 * ShouldDecrementShieldBreakRate is the only flag it raises. DecrementShieldBreakRate first
 * subtracts the master's EffectValue1 on critical hits. A random roll against EffectValue2 may
 * then drop the rate to zero. Every other flag and master-based check returns false for any input.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    /// <summary>
    /// 【アタッカー】シールドブレーカー
    /// </summary>
    public class PassiveSkillShieldBreaker : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        public PassiveSkillShieldBreaker(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger)
            : base(trigger)
        {
            PassiveSkillMaster = passiveSkillMaster;
        }
        
        public override bool ShouldExeucteAttackResultEffect
        {
            get { return false; }
        }

        public override bool ShouldAddOnBurstGauge
        {
            get { return false; }
        }

        public override bool ShouldJudgeCritical
        {
            get { return false; }
        }

        public override bool ShouldDecrementShieldBreakRate
        {
            get { return true; }
        }
        
        public override bool ShouldExecuteAuraGimmickAttackResult
        {
            get { return false; }
        }

        public override bool ShouldDrawAddAbnormalStateInCritical
        {
            get { return false; }
        }

        public override bool ShouldInvalidWall
        {
            get { return false; }
        }

        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
        {
            return false;
        }

        #region 未実装

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result)
        {
            throw new System.NotImplementedException();
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            throw new System.NotImplementedException();
        }

        public override float GetBurstGaugeAddOnRate
        {
            get { throw new System.NotImplementedException(); }
        }

        public override bool JudgeCritical
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// On a critical hit with a positive rate, EffectValue1 is truncated to int and subtracted,
        /// and the result is clamped at 0. With a rate of 30, an EffectValue1 of 12 gives 18 and an
        /// EffectValue1 of 40 gives 0. The random step below runs on every call.
        /// </summary>
        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical)
        {
            // Rates of 0 or less, and all non-critical hits, skip the reduction but still face the
            // roll below.
            if (shieldBreakRate > 0)
            {
                // クリティカルの場合
                if (isCritical)
                {
                    // キャンセル率ダメージ量算出(0以下は0)
                    shieldBreakRate = shieldBreakRate - (int) PassiveSkillMaster.EffectValue1 > 0 ? shieldBreakRate - (int) PassiveSkillMaster.EffectValue1 : 0;
                }
            }

            // ランダム判定
            if (UnityEngine.Random.Range(0, 101) <= PassiveSkillMaster.EffectValue2)
            {
                // UnityEngine.Random.Range with int arguments excludes its upper bound, so the
                // roll is 0 to 100. With EffectValue2 of 20, rolls 0 through 20 match, which is 21
                // of 101 outcomes, and the rate becomes 0 whether or not the hit was critical.
                shieldBreakRate = 0;
            }

            // For a positive input the clamp above keeps this from going negative.
            return shieldBreakRate;
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            throw new System.NotImplementedException();
        }
        
        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
