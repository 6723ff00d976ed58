/*
 * Element attack for multiplayer quests: Calculate takes the result the base class computes, sends
 * it through MultiQuestPhotonManager's events tagged with the trigger's DeckPosition, and returns
 * it unchanged.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.MultiConcretes
{
    /// <summary>
	/// スキル属性攻撃
	/// </summary>
	public class MultiSkillEffectElementAttack : SkillEffectElementAttack
    {
        public MultiSkillEffectElementAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        public MultiSkillEffectElementAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target)
            : base(skillMaster, trigger, target) { }

        protected override AttackResultDto Calculate()
        {
            AttackResultDto result = base.Calculate();

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events
                .SendCalculateSkillAttack(Trigger.Character.DeckPosition, result);

            return result;
        }

        /// <summary>
        /// Overridden with an empty body, so the base AddResult behaviour is replaced by nothing
        /// for this type; the result leaves only through the event sent in Calculate.
        /// </summary>
        protected override void AddResult(AttackResultDto result) { }
    }
}
