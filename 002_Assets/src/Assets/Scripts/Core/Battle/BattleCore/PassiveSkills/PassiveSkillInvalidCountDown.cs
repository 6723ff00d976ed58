/*
 * Passive skill whose one active behaviour is stopping a running countdown stage gimmick on the
 * character at the attack's target position. It does this only during the turn of the side that
 * owns the skill. ShouldExeucteAttackResultEffect is the only flag it raises; every other flag and
 * both master-based checks return false for any input. ExeucteAttackResultEffect works purely
 * through BattleManager's turn and stage gimmick state. It hands back the attack result it was
 * given without changing any field.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Assets.Scripts.Core.Battle.BattleCore.PassiveSkills
{
    /// <summary>
    /// 【アタッカー】カウントダウン無効
    /// </summary>
    public class PassiveSkillInvalidCountDown : AbstractPassiveSkill
    {
        protected readonly PassiveSkillMasterDto PassiveSkillMaster;
        
        public PassiveSkillInvalidCountDown(PassiveSkillMasterDto passiveSkillMaster, AbstractCharacterController trigger)
            : base(trigger)
        {
            PassiveSkillMaster = passiveSkillMaster;
        }

        /// <summary>
        /// True is what lets a caller that checks this flag pass each attack result through
        /// ExeucteAttackResultEffect below.
        /// </summary>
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

        /// <summary>
        /// Three checks run in order: the current turn side, whether a stage gimmick is activating,
        /// and whether at least one of its masters is in the countdown category. Only when all
        /// three pass does it look up the controller at result.TargetDeckPosition and pass it to
        /// StopCountDown on the activating gimmick. Every path returns the same result object
        /// untouched, so damage and the other fields flow on unchanged.
        /// </summary>
        public override AttackResultDto ExeucteAttackResultEffect(AttackResultDto result)
        {
            // 対象でなければ何もしない
            if (Trigger.PlayerType != SingletonMonoBehaviour<BattleManager>.Instance.Turn.TurnSide.Value)
            {
                // The trigger's side is not the side taking this turn, for example while the
                // opponent attacks, so any countdown is left running.
                return result;
            }

            // カウントダウンギミック発動中判定
            if (SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.IsActivating &&
                SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.StageGimmickMasters.Any(
                    x => x.GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン))
            {
                // 発動状態となっているコントローラを取得
                var activateController = SingletonMonoBehaviour<BattleManager>.Instance.GetTargetCharacterController(result.TargetDeckPosition);

                // ギミック発動状態のキャラクターから発動状態を解除
                SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ActivatingStageGimmick.StopCountDown(activateController, false);
            }

            // Reached both after a countdown was stopped and when no countdown gimmick was active;
            // the only effect is the StopCountDown call above.
            return result;
        }

        #region 未実装

        public override float GetBurstGaugeAddOnRate
        {
            get { throw new System.NotImplementedException(); }
        }

        public override bool JudgeCritical
        {
            get { throw new System.NotImplementedException(); }
        }

        public override int DecrementShieldBreakRate(int shieldBreakRate, bool isCritical)
        {
            throw new System.NotImplementedException();
        }

        public override void ExecuteStageGimmickAttackResult(StageGimmickMasterDto stageGimmickMaster, int attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            throw new System.NotImplementedException();
        }
        
        public override void ExecuteAuraGimmickAttackResult(int attackCharacterId)
        {
            throw new System.NotImplementedException();
        }

        public override AttackResultDto DrawAddAbnormalStateInCritical(AttackResultDto result)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
