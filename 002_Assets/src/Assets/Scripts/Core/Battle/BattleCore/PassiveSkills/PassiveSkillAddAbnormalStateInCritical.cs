/*
 * Passive skill that, on a critical hit by its holder, draws a chance to add abnormal states to
 * the target. The draw and the effect are split: DrawAddAbnormalStateInCritical records a win by
 * adding the skill Id to the attack result, and ExeucteAttackResultEffect later applies the states
 * only to results that carry that Id. Which states to add and the win chance come from the master
 * at construction. Hooks whose flags return false throw.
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
    public class PassiveSkillAddAbnormalStateInCritical : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;

        private readonly BattleConstBase.CharacterAbnormalState[] _abnormalStates;

        private readonly int _wonRate;

        public PassiveSkillAddAbnormalStateInCritical(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger) : base(trigger)
        {
            this.PassiveSkillMaster = passiveSkillMaster;

            var abnormalStates = (BattleConstBase.CharacterAbnormalState)passiveSkillMaster.DetailCategory;
            // Reads DetailCategory as a flag set and keeps every defined state except 通常 whose
            // bits are all set in it; for example, a value with both the 毒 and 麻痺 bits set gives
            // an array holding both.
            this._abnormalStates = Enum.GetValues(abnormalStates.GetType()).Cast<BattleConstBase.CharacterAbnormalState>().Where(state => state != BattleConstBase.CharacterAbnormalState.通常 && (abnormalStates & state) == state).ToArray();

            // EffectValue1 is cast to int, which drops any fraction before it is used as a
            // percentage.
            _wonRate = (int)PassiveSkillMaster.EffectValue1;
        }

        public override bool ShouldExeucteAttackResultEffect
        {
            get { return true; }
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
            get { return true; }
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

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result)
        {
            // Returns the result unchanged unless this skill's holder made the attack, matched by
            // both player type and deck position, and the hit was critical.
            if (Trigger.PlayerType != result.AttackerType || Trigger.Character.DeckPosition != result.DeckPosition || !result.IsCritical)
            {
                return result;
            }

            // Range(1, 101) on ints gives 1 to 100 inclusive, so a rate of 30 wins on 30 of 100
            // outcomes, a rate of 0 or below never wins and 100 or above always wins.
            var isWon = UnityEngine.Random.Range(1, 101) <= this._wonRate;
            if (!isWon)
            {
                return result;
            }

            // Appends to any Ids already won by other skills, or starts a one-element array when
            // there are none, so several skills can mark the same result.
            result.WonPassiveSkillIds = result.WonPassiveSkillIds != null ? result.WonPassiveSkillIds.Concat(new[] { this.PassiveSkillMaster.Id }).ToArray() : new[] { this.PassiveSkillMaster.Id };

            return result;
        }

        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            // Applies only on the holder's side's turn, judged by the battle's current turn side.
            if (Trigger.PlayerType != BattleManager.Instance.Turn.TurnSide.Value)
            {
                return result;
            }
            // Skips results in which this skill's Id was not recorded by
            // DrawAddAbnormalStateInCritical.
            if (result.WonPassiveSkillIds == null || !result.WonPassiveSkillIds.Contains(this.PassiveSkillMaster.Id))
            {
                return result;
            }
            var targetCharacterController = BattleManager.Instance.GetTargetCharacterController(result.TargetDeckPosition);
            for (var i = 0; i < this._abnormalStates.Length; i++)
            {
                // Defaults of 1 repeat, rate 0 and chant Id 0 hold for any state not named below;
                // repeatCount + 1 is what gets passed on, so 毒 gets 4, and 麻痺 and the rest get 2.
                var repeatCount = 1;
                var abnormalStatesRate = 0;
                var chantId = 0;
                switch (this._abnormalStates[i])
                {
                    case BattleConstBase.CharacterAbnormalState.毒:

                        repeatCount = 3;
                        abnormalStatesRate = 10;
                        // 2 * 100000 + 21 is 200021; the same value fills both Id arguments below.
                        chantId = 2 * 100000 + 21;
                        break;
                    case BattleConstBase.CharacterAbnormalState.麻痺:

                        // Keeps the default repeat count and rate; only the chant Id, 200022,
                        // differs.
                        chantId = 2 * 100000 + 22;
                        break;
                }
                // パッシブスキルAPIにて、対象IDが取れない為、チャントIDの2000xxを代入しております。
                targetCharacterController.Character.AddAbnormalState(this._abnormalStates[i], Trigger.PlayerType, repeatCount + 1, abnormalStatesRate, chantId, chantId);
            }

            return result;
        }

        public override float GetBurstGaugeAddOnRate
        {
            // Throws; ShouldAddOnBurstGauge returns false for this skill.
            get { throw new System.NotImplementedException(); }
        }

        public override bool JudgeCritical
        {
            // Throws; ShouldJudgeCritical returns false for this skill.
            get { throw new System.NotImplementedException(); }
        }

        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical)
        {
            // Throws; ShouldDecrementShieldBreakRate returns false for this skill.
            throw new System.NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // Throws; ShouldExecuteStageGimmickAttackResult returns false for every master.
            throw new System.NotImplementedException();
        }

        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId)
        {
            // Throws; ShouldExecuteAuraGimmickAttackResult returns false for this skill.
            throw new System.NotImplementedException();
        }
    }

}
