/*
 * Single-target powerful attack for multiplayer quests: Calculate takes the base result, sends it
 * with the trigger's DeckPosition through SendCalculateSkillAttack on MultiQuestPhotonManager's
 * events, then returns it unchanged.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.MultiConcretes
{
    /// <summary>
	/// 強力な属性攻撃（単体）
	/// </summary>
	public class MultiSkillEffectPowerfulAttack : SkillEffectPowerfulAttack
    {
        public MultiSkillEffectPowerfulAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        /// <summary>
        /// Passes canExecute straight to the base constructor; this class adds no state of its own.
        /// </summary>
        public MultiSkillEffectPowerfulAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target, bool canExecute)
            : base(skillMaster, trigger, target, canExecute)
        {
        }

        protected override AttackResultDto Calculate()
        {
            AttackResultDto result = base.Calculate();

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events
                .SendCalculateSkillAttack(Trigger.Character.DeckPosition, result);

            return result;
        }

        /// <summary>
        /// Overridden with an empty body, so whatever the base AddResult would do with a result is
        /// skipped for this type.
        /// </summary>
        protected override void AddResult(AttackResultDto result) { }
    }
}
