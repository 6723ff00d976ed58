/*
 * Implements a damaging skill that hits opponents and prefers targets of a weaker element. An
 * instance built with the two-argument constructor does the targeting. Fire then creates one
 * three-argument instance per target. For skills that do not target allies, each of those gets a
 * SpawnEffectAction that spawns the visual effect, runs Calculate and passes the result to
 * AddResult. Calculate builds arithmetic inputs from the trigger's first attack motion and the
 * target's state, and AddResult applies stage gimmicks, reflection or absorption before the damage
 * motion plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes
{
    /// <summary>
    /// 属性有利攻撃（対象の居場所と全体）
    /// </summary>
    public class SkillEffectElementAttack : AbstractSkillEffect
    {
        #region プロパティー
        /// <summary>
        /// Set only in the two-argument constructor, so CanTarget and GetOptimumTarget, which read
        /// it, rely on an instance built that way; Calculate and AddResult fetch the singleton
        /// themselves instead.
        /// </summary>
        protected readonly BattleManager BattleManager;

        public sealed override UnityAction SpawnEffectAction { get; set; }

        public sealed override List<UnityAction> SkillExecuteActions { get; protected set; }

        public sealed override UnityAction TurnChangeAction { get; set; }
        #endregion

        public SkillEffectElementAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger) : base(skillMaster, trigger)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        public SkillEffectElementAttack(BattleSkillMasterDto skillMaster, AbstractCharacterController trigger, AbstractCharacterController target) : base(skillMaster, trigger, target)
        {
            CanDecrementEffectTurn = true;

            // An ally-targeting skill leaves SpawnEffectAction unset, so this effect spawns
            // nothing and deals no damage.
            if (SkillMaster.TargetType == TargetType.Ally)
            {
                return;
            }

            // The effect is spawned before damage is computed, and the result is applied right
            // after, within the same call.
            SpawnEffectAction = () =>
            {
                // エフェクト発生
                SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnExecutionSkillEffect(skillMaster.ExecutionEffectId, Trigger, Target, this);

                // 攻撃結果
                var result = Calculate();

                // プレイヤーのHP増減
                AddResult(result);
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
        /// Rejects ally-type skills and same-side targets first; after that the match is by deck
        /// position alone, which is enough because the side has already been checked.
        /// </summary>
        public override bool CanTarget(AbstractCharacterController target)
        {
            // 対象が自分以外
            if (SkillMaster.TargetType == TargetType.Ally)
            {
                return false;
            }

            // 自分と対象のプレイヤータイプが異なる
            if (TriggerPlayerType == target.PlayerType)
            {
                return false;
            }

            // スキルターゲットが複数体
            if (SkillMaster.IsAllTarget)
            {
                // TargetSelectorデリゲートstaticメソッドを適用したレーンから、対象のタイプ、デッキポジションと一致する対象がいる
                return BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), true).Any(x => x.Character.DeckPosition == target.Character.DeckPosition);
            }

            // TargetSelectorデリゲートstaticメソッドを適用したレーンから、対象のタイプ、デッキポジションと一致する対象がいる
            return BattleManager.TargetSelector(BattleManager.GetTargetCharacterController(), false).Any(x => x.Character.DeckPosition == target.Character.DeckPosition);
        }

        /// <summary>
        /// Each filter below is applied only if it keeps at least one candidate, so the set narrows
        /// but never empties. Example: A (advantaged, guarding), B (advantaged, shield broken), C
        /// (neutral). The element step keeps A and B, the shield-break step keeps B, and the guard
        /// step finds no guarding candidate in {B}, so B is returned.
        /// </summary>
        public override AbstractCharacterController GetOptimumTarget()
        {
            // スキルターゲットが対象が複数の場合は対象を選択しない
            if (SkillMaster.IsAllTarget)
            {
                return null;
            }

            // 自分の属性がプレイヤーの場合、エネミーを取得する
            var characters = Trigger.Character.PlayerType == PlayerType.Player ? BattleManager.Enemies : BattleManager.Players;

            // TargetSelectorデリゲートstaticメソッドを適用した対象（生存判定有り）
            characters = BattleManager.TargetSelector(characters, true).ToArray();

            // 対象が誰もいない
            if (!characters.Any())
            {
                // Also null when every opponent fails the selector's checks.
                return null;
            }

            // 属性有利
            var elementDamage = characters;

            // 属性有利の相手がいる
            if (elementDamage.Where(x =>
                    BattleArithmetic.JudgeElementAffinityDamage(Trigger.Character.ElementType, x.Character.ElementType) == ElementAffinityType.有利)
                .ToArray().Any())
            {
                // 属性有利の取得
                elementDamage = elementDamage.Where(x =>
                    BattleArithmetic.JudgeElementAffinityDamage(Trigger.Character.ElementType, x.Character.ElementType) ==
                    ElementAffinityType.有利).ToArray();
            }

            // シールドブレイクを発動している敵、シールドブレイクしやすい敵がいる
            if (elementDamage.Where(x => x.Character.IsShieldBreak.Value).ToArray().Any())
            {
                // シールドブレイクを発動している敵、シールドブレイクしやすい敵の取得
                elementDamage = elementDamage.Where(x => x.Character.IsShieldBreak.Value).ToArray();
            }

            // ガードしている敵がいる
            if (elementDamage.Where(x => x.IsGuard).ToArray().Any())
            {
                // ガードしている敵の取得
                elementDamage = elementDamage.Where(x => x.IsGuard).ToArray();
            }

            // 対象からキーバリュー型のディクショナリーを作る
            var dictionarys = elementDamage.ToDictionary(x => x, y => 1);
            // Every remaining candidate has weight 1, so the weighted sample picks among them
            // evenly and the first entry is returned.
            return dictionarys.WeightedSample(x => x.Value).First().Key;
        }

        public override AbstractSkillEffect[] Fire(AbstractCharacterController[] targets, bool canExecute)
        {
            // Each new instance shares this skill master and trigger but gets its own target, and
            // so its own SpawnEffectAction from the constructor.
            var effects = targets.Select(target => new SkillEffectElementAttack(SkillMaster, Trigger, target)).Cast<AbstractSkillEffect>().ToArray();
            return effects;
        }

        protected virtual AttackResultDto Calculate()
        {
            var attackMotion = Trigger.Attack.AttackMotions.First();
            // The skill scales the trigger's first motion: for example, a motion of 150 with
            // EffectValue 80 gives 150 * 80 / 100 = 120 as a single ranged hit.
            var skillPercentage = attackMotion.DamagePercentage;
            var attackMotionBase = new AttackMotionBase
            {
                AttackCount = 1,
                HitCount = 1,
                IsRanged = true,
                DamagePercentage = skillPercentage * SkillMaster.EffectValue / 100
            };

            var targetDefenseBuff = Target.Character.DefenseBuff;

            var param = new BattleArithmeticParameter
            {
                // 攻撃者のタイプ
                AttackerType = Trigger.Character.PlayerType,
                DeckPosition = Trigger.Character.DeckPosition,

                ElementType = Trigger.Character.ElementType,
                AttackMotion = attackMotionBase,
                AttackPower = Trigger.Character.AttackPower.Get(),
                // キャラクターのカレントヒット数を初期化しておく
                CurrentHitCount = 1,

                IsBurstAttack = false,
                // スキル倍率
                DamagePercentage = attackMotionBase.DamagePercentage,

                // クリティカル判定
                IsCritical = false,

                // スキルバフ
                AttackPowerBuff = Trigger.Character.SkillAttackBuff,

                // フレームカウント
                AttackFrameCount = Time.frameCount,
                TargetDeckPosition = Target.Character.DeckPosition,
                TargetElementType = Target.Character.ElementType,

                // ターゲットの現在の合計ダメージ(ストック分)
                TargetCurrentTotalDamage = Target.CurrentTotalDamage,

                // ターゲットの防御力
                TargetDefense = Target.Character.Defense.Get(),

                // ターゲットの最大HP
                TargetMaxHitPoint = Target.Character.MaxHitPoint.Get(),

                // ターゲットの死亡判定
                IsTargetDied = Target.IsDied,

                // ターゲットのシールドブレイク
                IsTargetShieldBreak = Target.Character.IsShieldBreak.Value,

                // ターゲットのカレント防御バフ
                DefenseBuff = targetDefenseBuff,

                // ターゲットのガード判定
                IsGuard = Target.IsGuard,

                // ターゲットのシールドブレイクゲージ
                ShieldBreakRate = Target.Character.ShieldBreakRate,

                // コンボ数
                ComboCount = SingletonMonoBehaviour<BattleManager>.Instance.Combo.Count.Value,

                // プレイヤーターン
                IsPlayerTurn = SingletonMonoBehaviour<BattleManager>.Instance.Turn.IsPlayer.Value
            };

            // ステージギミックのスキル攻撃計算式
            param = SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ExecuteSkillAttackCalculateAction(param);

            // Computed from the parameters after the stage gimmick has had its chance to change
            // them.
            var attackResult = BattleArithmetic.GetAttackResultModel(param);

            // ドロップハート
            attackResult.DropHeartCount = 0;

            // エレメンタルバリア
            if (Target.Character.HasAbnormalState(CharacterAbnormalState.属性バリア))
            {
                // エレメンタルバリアチェック
                attackResult = Target.Character.ExecuteElementBarrier(attackResult, Trigger);
            }

            // 完全防御
            if (Target.Character.HasAbnormalState(CharacterAbnormalState.絶対防御))
            {
                // 完全防御チェック
                attackResult = Target.Character.ExecutePerfectDefense(attackResult, Target);
            }

            // ガードシールド発動
            attackResult.IsGuardShield = false;

            // オーバーキル判定チェック
            attackResult.IsOverKill = false;
            // These flags are cleared after the barrier and perfect-defense checks, so a skill hit
            // never reports a critical or a shield break, whatever the arithmetic produced.
            attackResult.IsCritical = false;
            attackResult.IsShieldBreak = false;

            // The callback receives whether the damage killed the target and plays either the
            // death motion, credited to the trigger as an attack skill, or a knock-back.
            attackResult.AddDamageAction(isDied =>
            {
                if (isDied)
                {
                    // 死亡
                    Target.CharacterMotion.Died(Trigger, CharacterAttackType.攻撃スキル, true);
                }
                else
                {
                    // ダメージ
                    Target.CharacterMotion.DamageBackward();
                }
            });

            return attackResult;
        }

        /// <summary>
        /// Stage gimmicks adjust the result before any reflection or absorption sees it, and the
        /// damage motion always plays with the final result.
        /// </summary>
        protected virtual void AddResult(AttackResultDto result)
        {
            // 各ギミックのスキル攻撃結果
            result = SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ExecuteSkillAttackResultAction(result, true, true);

            // Reflection takes precedence: a target with both states only reflects and never
            // absorbs.
            if (Target.Character.HasAbnormalState(CharacterAbnormalState.攻撃スキル反射))
            {
                // リフレクションチェック
                Target.Character.ExecuteReflection(CharacterAbnormalState.攻撃スキル反射, result);
            }
            else if (Target.Character.HasAbnormalState(CharacterAbnormalState.攻撃スキル吸収))
            {
                // 吸収チェック
                Target.Character.ExecuteAbsorption(CharacterAbnormalState.攻撃スキル吸収, result);
            }

            // キャラモーション
            Target.CharacterMotion.Damage(result, CharacterAttackType.攻撃スキル);
        }
    }
}
