/*
 * Changes the skill cast turn of one chosen character per target. Fire builds one effect per
 * target through the three-argument constructor, and that constructor picks its behaviour from the
 * master's TargetType. For allies, the effect calls DecrementCastTurn when executed and again from
 * TurnChangeAction. For the other side, the spawn action calls InitializeCastTurn(false) on the
 * target. Effects that still pass CanExecuteEffect after their first DecrementEffectTurn are
 * stored in the target's EffectedSkills, where SkillEffectFactory.ExecuteTurnChangeAction later
 * counts them down, runs TurnChangeAction and removes them once DecrementEffectTurn returns true.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    /// <summary>
    /// -------------------------------------------
    /// スキル回転数増減効果（単体）
    /// 対象指定で回転数を増減させる
    /// これまでと実装のやり方が違うので注意。。
    /// 他のスキル効果はAbnormalStateも含め自分自身についている。
    /// こちらは対象指定なので回転数を変更する対象を「ターゲットが自分が使用したスキルに付与」する仕様
    /// -------------------------------------------
    /// </summary>
	public class SkillEffectSkillCastTurn : AbstractSkillEffect
	{
        public sealed override UnityAction SpawnEffectAction { get; set; }
        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }
        public sealed override UnityAction TurnChangeAction { get; set; }

        /// <summary>
        /// Untargeted form that SkillEffectFactory.CreateInstance uses; it sets none of the
        /// actions, and Fire later builds the targeted copies from it.
        /// </summary>
        public SkillEffectSkillCastTurn(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        /// <summary>
        /// Per-target form used by Fire; only this constructor sets the countdown flag and fills in
        /// the spawn, execute and turn-change actions.
        /// </summary>
        public SkillEffectSkillCastTurn(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            // Only targeted instances set this flag; the template from the two-argument
            // constructor keeps whatever the base gives it.
            CanDecrementEffectTurn = true;
            
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                SpawnEffectAction = () =>
                {
                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                };

                SkillExecuteActions = new List<UnityAction>()
                {
                    () =>
                    {
                        // Uses EffectValue as the amount and passes true; TurnChangeAction repeats
                        // this same call on each turn change while the effect stays in the
                        // target's EffectedSkills.
                        Target.Skill.DecrementCastTurn(true, skillMaster.EffectValue);
                    }
                };

                // エフェクトターン経過時に回転数を上げ直す処理を追加。
                TurnChangeAction = () =>
                {
                    Target.Skill.DecrementCastTurn(true, skillMaster.EffectValue);
                };

            }
            else
            {
                // Opposing targets get no SkillExecuteActions or TurnChangeAction here, so the
                // whole effect happens at spawn, where InitializeCastTurn(false) runs right after
                // the visual effect is spawned.
                SpawnEffectAction = () =>
                {
                    SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);
                    Target.Skill.InitializeCastTurn(false);
                };
            }
        }

        /// <summary>
        /// No death routine is reported, and DeadRoutine ends on its first step, so nothing waits
        /// on it.
        /// </summary>
        public override bool IsDeadRoutine { get { return false; } }

        public override bool DrawExecution()
		{
            // このスキル効果では描画処理は存在しない
			return true;

		}

		public override IEnumerator DeadRoutine()
		{
			yield break;
		}

        public override bool CanTarget(AbstractCharacterController target)
        {
            if (SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                // An ally qualifies only if it is on the trigger's side, alive, owns a Skill and
                // reports IsCastTurn.
                return TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Skill != null && target.Skill.IsCastTurn;
            }
            else
            {
                // Opponents need no IsCastTurn state, only a different PlayerType, a Skill and
                // being alive.
                return TriggerPlayerType != target.PlayerType && target.Skill != null && target.Character.IsAlive.Value;
            }
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            // All-target skills pick no single character, so null is returned before any list is
            // read.
            if (SkillMaster.IsAllTarget)
            {
                return null;
            }
            AbstractCharacterController[] targets;
            if(SkillMaster.TargetType == BattleConstBase.TargetType.Ally)
            {
                // Reads the trigger's own side, Players for a player trigger and Enemies
                // otherwise, then filters it by CanTarget; if no candidates remain, it returns
                // null.
                if(Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    targets = SingletonMonoBehaviour<BattleManager>.Instance.Players;
                }
                else
                {
                    targets = SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
                }
                targets = targets.Where(CanTarget).ToArray();
                if (!targets.Any())
                {
                    return null;
                }
                // Keeps the candidates MaxByAll yields for the highest CastTurn value, gives each
                // weight 1 and takes the first WeightedSample result, so no tied candidate is
                // favoured by weight; if MaxByAll returns every tie, cast turns 3, 5, 5 leave the
                // two 5s as equal picks.
                var sampleItem = targets.MaxByAll(x => x.Skill.CastTurn.Value)
                    .ToDictionary(x => x, _ => 1)
                    .WeightedSample(x => x.Value)
                    .First();

                return sampleItem.Key;
            }
            else
            {
                if (Trigger.Character.PlayerType == BattleConstBase.PlayerType.Player)
                {
                    targets = SingletonMonoBehaviour<BattleManager>.Instance.Enemies;
                }
                else
                {
                    targets = SingletonMonoBehaviour<BattleManager>.Instance.Players;
                }
                targets = targets.Where(CanTarget).ToArray();
                if (!targets.Any())
                {
                    return null;
                }
                // Mirrors the ally branch, but reads the opposing side and keeps the lowest
                // CastTurn through MinByAll, with the same weight of 1 for each candidate.
                var sampleItem = targets.MinByAll(x => x.Skill.CastTurn.Value)
                    .ToDictionary(x => x, _ => 1)
                    .WeightedSample(x => x.Value)
                    .First();

                return sampleItem.Key;

            }
        }


        /// <summary>
        /// スキルの発動処理
        /// ダミーターゲットの対象に対して個別で発動する
        /// </summary>
        /// <param name="targets"></param>
        /// <param name="canExecute"></param>
        /// <returns></returns>
        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // Creates a fresh effect per target through the targeted constructor, so this instance
            // serves only as a template and is not stored here.
            var skillEffects = targets
                .Select(target => new SkillEffectSkillCastTurn(SkillMaster, Trigger, target))
                .Cast<AbstractSkillEffect>()
                .ToArray();

            for (int i = 0; i < targets.Length; i++)
			{
                var index = i;
                // Pairs each target with its effect by matching DeckPosition rather than by array
                // index.
                var skillEffect = skillEffects.First(x => x.Target.Character.DeckPosition == targets[index].Character.DeckPosition);

                // 最初のターン回転数は下げない
                skillEffect.DecrementEffectTurn();

                // Only effects still executable after that first decrement go into EffectedSkills,
                // where ExecuteTurnChangeAction finds them; the returned array holds every created
                // effect, stored or not.
                if(skillEffect.CanExecuteEffect)
                {
                    targets[index].Character.EffectedSkills.Add(skillEffect);
                }        
			}
            return skillEffects;
        }
    }
}
