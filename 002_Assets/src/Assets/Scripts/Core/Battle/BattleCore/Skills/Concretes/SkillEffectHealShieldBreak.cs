/*
 * Implements an ally skill that clears a shield-broken state. The two-argument instance picks
 * living, shield-broken allies, and Fire creates one three-argument instance per target. When the
 * skill targets allies, each of those instances gets a SpawnEffectAction that heals the break and
 * then waits one second on the trigger's coroutine before ending the skill for that target's deck
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    /// <summary>
    /// シールドブレイク回復（対象の居場所と全体）
    /// </summary>
    public class SkillEffectHealShieldBreak : AbstractSkillEffect
    {
        #region プロパティー
        public sealed override UnityAction SpawnEffectAction { get; set; }

        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }

        public sealed override UnityAction TurnChangeAction { get; set; }
        #endregion

        public SkillEffectHealShieldBreak(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
        }

        public SkillEffectHealShieldBreak(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;

            // Skills that do not target allies get no SpawnEffectAction, so nothing is healed.
            if (SkillMaster.TargetType != TargetType.Ally)
            {
                return;
            }

            // The wait runs on the trigger's coroutine host, so OnSkillEnd fires one second after
            // the heal, with the target's deck position.
            SpawnEffectAction = () =>
            {
                // シールドブレイクを回復
                Target.OnHealShieldBreak();

                // 回復エフェクトの分の秒数待ち
                var coroutine = trigger.WaitCoroutine(BattleYielders.WaitForSeconds(1), () =>
                {
                    // スキル終了
                    trigger.Skill.OnSkillEnd(Target.Character.DeckPosition);
                });

                // コルーチンの待機はprefabを発生させたキャラクターのthisから
                trigger.StartCoroutine(coroutine);
            };
        }

        public override bool IsDeadRoutine => false;

        public override bool DrawExecution()
        {
            return true;
        }

        public override IEnumerator DeadRoutine()
        {
            yield break;
        }

        /// <summary>
        /// Only ally skills qualify, and only for a target on the trigger's side that is alive and
        /// currently shield broken.
        /// </summary>
        public override bool CanTarget(AbstractCharacterController target)
        {
            // 対象が自分以外
            if (SkillMaster.TargetType == TargetType.Ally)
            {
                // 自分と対象のプレイヤータイプが同じ
                return TriggerPlayerType == target.PlayerType && target.Character.IsAlive.Value && target.Character.IsShieldBreak.Value;
            }
            return false;
        }

        public override AbstractCharacterController GetOptimumTarget()
        {
            // スキルターゲットが対象が複数の場合は対象を選択しない
            if (SkillMaster.IsAllTarget)
            {
                return null;
            }

            // 対象のプレイヤータイプの取得
            var characters = Trigger.Character.PlayerType == PlayerType.Player ? SingletonMonoBehaviour<BattleManager>.Instance.Players : SingletonMonoBehaviour<BattleManager>.Instance.Enemies;

            // 対象の生死判定
            characters = characters.Where(CanTarget).ToArray();

            // Ranks the eligible allies by base max HP plus base attack plus base defense. For
            // example, A with 1000 + 200 + 100 = 1300 loses to B with 900 + 300 + 150 = 1350.
            // Whatever MaxByAll returns is weighted 1 each and one is sampled; the result is null
            // when nobody qualifies.
            return characters.Any() ? characters.MaxByAll(x => x.Character.BaseMaxHitPoint.Get() + x.Character.BaseAttackPower.Get() + x.Character.BaseDefense.Get()).ToDictionary(x => x, y => 1).WeightedSample(x => x.Value).First().Key : null;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // One heal effect per target, each built with the shared skill master and trigger.
            var effects = targets.Select(target => new SkillEffectHealShieldBreak(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();
            return effects;
        }
    }
}
