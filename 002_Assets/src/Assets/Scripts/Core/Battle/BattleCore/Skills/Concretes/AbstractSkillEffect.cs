/*
 * Base for concrete skill effects. It holds the skill master, the triggering character and its
 * side, plus an optional target. Subclasses decide targeting, cut-in drawing, firing, per-turn
 * actions and the death routine. Fire returns one effect per affected target, and Skill reads each
 * returned effect's Target. A remaining-turn counter that subclasses must enable is counted down
 * by DecrementEffectTurn.
 */
using System.Collections;
using System.Collections.Generic;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    public abstract class AbstractSkillEffect
    {
        public readonly BattleSkillMasterDto SkillMaster;
        public readonly AbstractCharacterController Trigger;
        public readonly BattleConstBase.PlayerType TriggerPlayerType;

        protected AbstractSkillEffect(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger)
        {
            SkillMaster = skillMaster;
            Trigger = trigger;
            // A null trigger is treated as the player side.
            TriggerPlayerType = trigger != null ? trigger.PlayerType : BattleConstBase.PlayerType.Player;
        }

        /// <summary>
        /// Only this constructor sets Target. The other leaves it null.
        /// </summary>
        protected AbstractSkillEffect(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger,
            AbstractCharacterController target)
        {
            SkillMaster = skillMaster;
            Trigger = trigger;
            Target = target;
            TriggerPlayerType = trigger != null ? trigger.PlayerType : BattleConstBase.PlayerType.Player;
        }

        public abstract UnityAction SpawnEffectAction { get; set; }

        public abstract List<UnityAction> SkillExecuteActions { get; protected set; }

        public abstract UnityAction TurnChangeAction { get; set; }

        /// <summary>
        /// Defaults to false, so the counter stays frozen until a subclass enables it.
        /// </summary>
        protected bool CanDecrementEffectTurn { get; set; }

        public AbstractCharacterController Target { get; protected set; }

        public int EffectTurn { get; protected set; }

        /// <summary>
        /// The effect counts as active only while turns remain above zero.
        /// </summary>
        public bool CanExecuteEffect => EffectTurn > 0;

        /// <param name="target"></param>
        /// <returns>対象者の位置関係を考慮して、効果を受けられる場合、Trueを返す</returns>
        public abstract bool CanTarget(AbstractCharacterController target);

        /// <summary>
        /// カットインを描画をするか判定する
        /// 1ターン目など、演出的に賢くないものはカットインしない
        /// </summary>
        /// <returns>カットインを描画する場合:true</returns>
        public abstract bool DrawExecution();

        public virtual bool DecrementEffectTurn()
        {
            // When decrementing is disabled, the counter is untouched and the call reports false.
            if (!CanDecrementEffectTurn) return false;

            EffectTurn--;
            // Returns true only once the counter reaches zero. Starting at 2, the first call gives
            // 1 and false, and the second gives 0 and true.
            if (EffectTurn > 0) return false;

            // Clamps a result below zero back to 0. Because of this, every later call at 0 returns
            // true again.
            EffectTurn = 0;
            return true;
        }

        /// <summary>
        /// 攻撃対象が選択されていない時、最適な対象を割り当てる
        /// </summary>
        public abstract AbstractCharacterController GetOptimumTarget();

        /// <summary>
        /// 攻撃を開始する
        /// </summary>
        /// <param name="targets">攻撃対象</param>
        /// <param name="canExecute">攻撃可能かどうか</param>
        public abstract AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute);

        public abstract bool IsDeadRoutine { get; }

        /// <summary>
        /// キャラクター撃破時に個別に設定したい処理が必要な場合使用する
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerator DeadRoutine();
    }
}
