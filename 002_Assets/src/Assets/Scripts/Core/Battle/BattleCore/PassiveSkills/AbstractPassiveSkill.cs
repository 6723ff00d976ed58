/*
 * Base type for a passive skill bound to one character. It pairs Should flags, which say which
 * battle hooks apply, with the hook methods that carry them out, such as attack-result effects,
 * the critical-hit draw, shield-break rate and stage-gimmick handling. In this document's
 * subclasses, a hook whose flag returns false throws NotImplementedException, so calling a hook
 * without first checking its flag can throw.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    public abstract class AbstractPassiveSkill
    {
        /// <summary>
        /// The character holding the skill; subclasses compare its PlayerType and DeckPosition with
        /// attack results and apply effects through its Character.
        /// </summary>
        protected readonly AbstractCharacterController Trigger;

        public abstract bool ShouldExeucteAttackResultEffect { get; }

        public abstract bool ShouldAddOnBurstGauge { get; }

        public abstract bool ShouldJudgeCritical { get; }

        public abstract bool ShouldDecrementShieldBreakRate { get; }

        public abstract bool ShouldExecuteAuraGimmickAttackResult { get; }

        public abstract bool ShouldDrawAddAbnormalStateInCritical { get; }

        public abstract bool ShouldInvalidWall { get; }

        public abstract bool ShouldExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster);

        /// <summary>
        /// Has no paired hook method; a true result is the whole effect.
        /// </summary>
        public abstract bool ShouldInvalidStageGimmick(StageGimmickMasterDto stageGimmickMaster);

        public abstract AttackResultDto ExeucteAttackResultEffect(AttackResultDto result);

        public abstract int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical);

        public abstract void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine);

        public abstract void ExecuteAuraGimmickAttackResult(int attackCharacterId);

        public abstract AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result);

        public abstract float GetBurstGaugeAddOnRate { get; }

        public abstract bool JudgeCritical { get; }

        protected AbstractPassiveSkill(AbstractCharacterController trigger)
        {
            this.Trigger = trigger;
        }
    }
}
