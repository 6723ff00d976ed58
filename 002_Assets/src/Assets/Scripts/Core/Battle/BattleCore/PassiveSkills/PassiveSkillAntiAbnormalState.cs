/*
 * Passive skill that makes its holder resist abnormal states. Its main effect runs once, in the
 * constructor, which decodes the states from the master and registers each on the holder's
 * character. After that its only live hook is ShouldInvalidStageGimmick, which marks area-effect
 * stage gimmicks as void for a holder resisting 毒 or 麻痺. Every other flag returns false, and the
 * hooks tied to them throw.
 */
using System;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.PassiveSkills;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    public class PassiveSkillAntiAbnormalState : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        private readonly BattleConstBase.CharacterAbnormalState[] _abnormalStates;

        public PassiveSkillAntiAbnormalState(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger)
        {
            this.PassiveSkillMaster = passiveSkillMaster;
            var abnormalStates = (BattleConstBase.CharacterAbnormalState)passiveSkillMaster.DetailCategory;
            // Same decoding as the critical-hit skill: each defined state except 通常 whose bits are
            // all set in DetailCategory, such as both 毒 and 麻痺 when both bits are present.
            this._abnormalStates = Enum.GetValues(abnormalStates.GetType()).Cast<BattleConstBase.CharacterAbnormalState>().Where(state => state != BattleConstBase.CharacterAbnormalState.通常 && (abnormalStates & state) == state).ToArray();
            // Registration happens here, at construction, rather than through any per-attack hook;
            // a DetailCategory with no matching bits registers nothing.
            for (var i = 0; i < _abnormalStates.Length; i++)
            {
                Trigger.Character.AddAntiAbnormalState(_abnormalStates[i]);
            }
        }

        public override bool ShouldExeucteAttackResultEffect
        {
            // False, and ExeucteAttackResultEffect throws for this skill.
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
            get { return false; }
        }

        public override bool ShouldExecuteAuraGimmickAttackResult
        {
            get { return false; }
        }

        public override bool ShouldDrawAddAbnormalStateInCritical
        {
            // False, and DrawAddAbnormalStateInCritical throws for this skill.
            get { return false; }
        }

        public override bool ShouldInvalidWall
        {
            get { return false; }
        }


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

        public override bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster)
        {
            // Always false for this skill, and ExecuteStageGimmickAttackResult throws.
            return false;
        }

        public override bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
        {
            // A null master is never voided, so the check below can read GimmickCategory without a
            // null test.
            if (stageGimmickMaster == null)
            {
                return false;
            }
            // Both conditions must hold: a skill resisting only 麻痺 voids an area-effect gimmick
            // but not a count-down one, and a skill resisting neither 毒 nor 麻痺 voids nothing.
            return (this._abnormalStates.Contains(BattleConstBase.CharacterAbnormalState.毒) || this._abnormalStates.Contains(BattleConstBase.CharacterAbnormalState.麻痺)) && stageGimmickMaster.GimmickCategory == BattleConstBase.StageGimmickCategory.エリアエフェクト;
        }

        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical)
        {
            // Throws; ShouldDecrementShieldBreakRate returns false for this skill.
            throw new System.NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            throw new System.NotImplementedException();
        }

        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId)
        {
            // Throws; ShouldExecuteAuraGimmickAttackResult returns false for this skill.
            throw new System.NotImplementedException();
        }
    }
}
