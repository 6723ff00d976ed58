/*
 * Maps a skill master's Category to a concrete skill effect and runs the per-turn upkeep of
 * effects attached to characters. CreateInstance returns an untargeted template. Its Fire method,
 * as in SkillEffectSkillCastTurn, builds targeted copies and stores them in each target's
 * EffectedSkills. ExecuteTurnChangeAction then counts those copies down on every turn change, runs
 * their TurnChangeAction and drops the ones that expire.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills
{
	public class SkillEffectFactory
	{
		public static AbstractSkillEffect CreateInstance(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger = null)
		{
			// Categories not listed fall to default and yield null, so callers must check the
			// result; trigger is null when the argument is omitted.
			switch(skillMaster.Category)
			{
                case BattleConstBase.SkillCategory.蘇生:
                    return new SkillEffectRevive(skillMaster, trigger);

                case BattleConstBase.SkillCategory.状態異常:
                    return new SkillEffectAbnormalState(skillMaster, trigger);

                case BattleConstBase.SkillCategory.Burstキャストターン:
                    return new SkillEffectBurstCastTurn(skillMaster, trigger);

                case BattleConstBase.SkillCategory.Skillキャストターン:
                    return new SkillEffectSkillCastTurn(skillMaster, trigger);

                case BattleConstBase.SkillCategory.属性攻撃:
                    // Element and powerful attacks come from BattleActivator instead of new, so
                    // the concrete type can vary; the cast holds for subclasses such as
                    // MultiSkillEffectElementAttack and throws InvalidCastException for any other
                    // type.
                    var elementAttackInstance = (SkillEffectElementAttack)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.SkillEffectElementAttack, skillMaster, trigger);
                    return elementAttackInstance;

                case BattleConstBase.SkillCategory.BurstGauge:
                    return new SkillEffectBurstGauge(skillMaster, trigger);


                case BattleConstBase.SkillCategory.ブレイク回復:
					return new SkillEffectHealShieldBreak(skillMaster, trigger);

				case BattleConstBase.SkillCategory.強力攻撃:
                    var powerfulAttackInstance = (SkillEffectPowerfulAttack)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.SkillEffectPowerfulAttack, skillMaster, trigger);
                    return powerfulAttackInstance;

                case BattleConstBase.SkillCategory.即死:
                    return new SkillEffectDead(skillMaster, trigger);
                     
                case BattleConstBase.SkillCategory.死亡攻撃:
                    return new SkillEffectDeadAttack(skillMaster, trigger);

                case BattleConstBase.SkillCategory.犠牲:
                    return new SkillEffectSacrifice(skillMaster, trigger);

                case BattleConstBase.SkillCategory.諸刃バフ:
                    return new SkillEffectDoubleEdgedSwordBuff(skillMaster, trigger);

				default:
					return null;
			}
		}

        /// <summary>
        /// ターン変更後の処理
        /// </summary>
        /// <param name="targets"></param>
        public static void ExecuteTurnChangeAction(AbstractCharacterController[] targets)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                var abstractSkillEffects = new List<AbstractSkillEffect>();
                // The count is read once before the scan, so effects added to the list during this
                // pass are not visited until the next turn change.
                var count = targets[i].Character.EffectedSkills.Count;
                for (int j = 0; j < count; j++)
                {
                    // DecrementEffectTurn runs first, and a true result marks the effect for
                    // removal; the TurnChangeAction below still runs for that same effect in this
                    // pass.
                    if (targets[i].Character.EffectedSkills[j].DecrementEffectTurn())
                    {
                        abstractSkillEffects.Add(targets[i].Character.EffectedSkills[j]);
                    }
                    // ターン変更時に行う処理がある場合は行う
                    if(targets[i].Character.EffectedSkills[j].TurnChangeAction != null)
                    {
                        targets[i].Character.EffectedSkills[j].TurnChangeAction();
                    }
                }

                // Removal waits until the scan has finished, so removing entries cannot shift the
                // indices the loop above reads.
                var abstractSkillEffectsCount = abstractSkillEffects.Count;
                for (int j = 0; j < abstractSkillEffectsCount; j++)
                {
                    targets[i].Character.EffectedSkills.Remove(abstractSkillEffects[j]);
                }
            }
        }
    }
}
