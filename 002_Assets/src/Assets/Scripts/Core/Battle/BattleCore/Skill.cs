/*
 * Runs one character's skill and tracks its cast-turn countdown. An effect object from
 * SkillEffectFactory decides targeting and whether to draw the cut-in. ExecuteMotion counts the
 * use, shows the cut-in and log, fires a fresh effect and starts the character's skill coroutine.
 * OnSkillEnd must then be called once per target. When every target has reported, it clears the
 * executing state. Cast turns can be decremented only once per battle turn unless forced.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class Skill
    {
        /// <summary>
        /// Target deck position mapped to whether that target's skill animation has finished.
        /// ExecuteMotion replaces it and OnSkillEnd fills it.
        /// </summary>
        protected Dictionary<DeckPosition, bool> AnimationEndDictionary = new Dictionary<DeckPosition, bool>();
        /// <summary>
        /// Created once and used only for the draw, targeting and optimum-target queries.
        /// ExecuteMotion fires a separate instance.
        /// </summary>
        private readonly AbstractSkillEffect _skillEffect;

        protected readonly BattleManager BattleManager;

        public readonly BattleSkillMasterDto SkillMaster;

        /// <summary>
        /// スキルを実行中かどうかのフラグ
        /// </summary>
        protected readonly IReactiveProperty<bool> _isExecuting;

        /// <summary>
        /// True while either the skill is executing or IsGoBackBasePosition is true.
        /// </summary>
        public readonly IReadOnlyReactiveProperty<bool> IsExecuting;
        public readonly IReactiveProperty<bool> IsGoBackBasePosition;

        public Skill(AbstractCharacterController characterController, BattleSkillMasterDto skillMaster)
        {
            // The BattleManager singleton must already exist, because InitializeCastTurn below
            // reads its turn count.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            CharacterController = characterController;
            SkillMaster = skillMaster;
            _skillEffect = SkillEffectFactory.CreateInstance(skillMaster, characterController);
            _isExecuting = new ReactiveProperty<bool>();
            IsGoBackBasePosition = new ReactiveProperty<bool>();
            // ReactiveProperty emits its current value on subscribe, so CombineLatest yields at
            // once. Any(y => y) makes this a logical OR, starting as false.
            IsExecuting = Observable.CombineLatest(_isExecuting, IsGoBackBasePosition).Select(x => x.Any(y => y))
                .ToReadOnlyReactiveProperty();
            // Must be created before InitializeCastTurn, which writes CastTurn.Value. Otherwise a
            // NullReferenceException is thrown.
            CastTurn = new ReactiveProperty<int>();

            // A new skill starts from FirstCastTurn, not CastTurn.
            InitializeCastTurn(true);
        }

        protected AbstractCharacterController CharacterController { get; set; }

        /// <summary>
        /// スキル使用対象
        /// </summary>
        public AbstractCharacterController[] Targets { get; protected set; }

        /// <summary>
        /// 詠唱ターンの更新済みターン
        /// 詠唱ターンを減らせるのは1ターンに1回だけなので、冗長と言われても変更しないように
        /// </summary>
        public int UpdatedCastTurn { get; private set; }

        /// <summary>
        /// Remaining cast turns. Any value above zero means the skill is still being cast.
        /// </summary>
        public ReactiveProperty<int> CastTurn { get; private set; }

        /// <summary>
        /// 詠唱中かどうか
        /// </summary>
        public bool IsCastTurn => CastTurn.Value > 0;

        /// <summary>
        /// 詠唱実行可能かどうか
        /// </summary>
        /// <returns>実行可能な場合): true</returns>
        public bool CanExecute =>
            CastTurn.Value <= 0 &&
            CharacterController.Character.IsAlive.Value &&
            !CharacterController.IsGuard &&
            !CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺) &&
            !CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙) && // 凍結時に行動させない
            !CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印);

        // スキルを実行中かどうか
        public bool IsExecuteMotion { get; set; }

        /// <summary>
        /// 詠唱ターン削減可能かどうか
        /// </summary>
        public bool CanDecrementCastTurn => IsCastTurn &&
            !CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙) &&
            !CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印);

        public bool DrawExecution()
        {
            return _skillEffect.DrawExecution();
        }

        public bool CanTarget(AbstractCharacterController trigger, AbstractCharacterController target)
        {
            return _skillEffect.CanTarget(target);
        }

        /// <returns>既定の対象が選択できない場合、適切な対象を割り当てる</returns>
        public AbstractCharacterController GetOptimumTarget()
        {
            return _skillEffect.GetOptimumTarget();
        }

        /// <summary>
        /// スキルを発動する
        /// </summary>
        /// <param name="targets"></param>
        public virtual void ExecuteMotion(AbstractCharacterController[] targets, bool canExecute)
        {
            Targets = targets;

            // Set first, so IsExecuting stays true for the whole motion until OnSkillEnd clears
            // it.
            _isExecuting.Value = true;

            // ここでスキル使用回数を加算
            // => スキル使用を開始した時点で使用回数を加算する
            CharacterController.Character.SkillExecutionCount++;

            // カットインの描画と戦闘ログの出力
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(
                CharacterController.PlayerType, SkillMaster.Name, null, CharacterController.Character.CharacterId,
                CharacterController.Character.DeckPosition, true, true, true);
            // The skill name, description and all-party flag go to the battle log. The player flag
            // chooses the name color.
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogSkill(CharacterController.Character.CharacterName,
                SkillMaster.Name, SkillMaster.Description, CharacterController.PlayerType == BattleConstBase.PlayerType.Player,
                SkillMaster.IsAllParty);

            // 詠唱失敗していてもスキルモーションは流して問題ない
            var convertSkillMotion = SkillEffectFactory.CreateInstance(SkillMaster, CharacterController);

            // スキルを発動する
            var effects = convertSkillMotion.Fire(Targets, canExecute);

            // One false entry per fired effect, keyed by its target's deck position. ToDictionary
            // throws ArgumentException if two effects share a deck position.
            AnimationEndDictionary = effects.ToDictionary(x => x.Target.Character.DeckPosition, y => false);
            // The motion coroutine runs on the BattleManager MonoBehaviour.
            SingletonMonoBehaviour<BattleManager>.Instance.StartCoroutine
                (CharacterController.CharacterMotion.Skill(effects.ToArray()));
        }

        /// <summary>
        /// 詠唱ターンを初期化
        /// </summary>
        public void InitializeCastTurn(bool isFirst = false)
        {
            // Both branches record the current turn as updated. As a result, a non-forced
            // DecrementCastTurn in the same turn is ignored.
            if (isFirst)
            {
                CastTurn.Value = SkillMaster.FirstCastTurn;
                UpdatedCastTurn = BattleManager.Turn.Count.Value;
            }
            else
            {
                CastTurn.Value = SkillMaster.CastTurn;
                UpdatedCastTurn = BattleManager.Turn.Count.Value;
            }
        }

        /// <summary>
        /// 詠唱ターンを減らす
        /// </summary>
        public void DecrementCastTurn(bool isForced = false, int decrementCount = 1)
        {
            // Limits the countdown to once per turn. For example, initialized in turn 5 with
            // CastTurn 3, a call in turn 5 is skipped, while a call in turn 6 gives 2. isForced
            // bypasses the limit.
            if (!isForced && UpdatedCastTurn == BattleManager.Turn.Count.Value)
                return;

            // Clamps at zero. CastTurn 2 with decrementCount 3 gives 0.
            CastTurn.Value = CastTurn.Value - decrementCount > 0 ? CastTurn.Value - decrementCount : 0;
            UpdatedCastTurn = BattleManager.Turn.Count.Value;
        }

        /// <summary>
        /// 詠唱ターンを0にリセットする
        /// </summary>
        public void ResetCastTurn()
        {
            // Also marks the current turn, so a non-forced decrement later this turn is skipped.
            CastTurn.Value = 0;
            UpdatedCastTurn = BattleManager.Turn.Count.Value;
        }

        /// <summary>
        /// 対象ごとのスキル演出終了時の処理
        /// 全ての対象の演出が終了したらスキル実行中を解除する
        /// </summary>
        public virtual void OnSkillEnd(DeckPosition targetDeckPosition)
        {
            // A deck position that ExecuteMotion did not register is added as already finished.
            if (AnimationEndDictionary.ContainsKey(targetDeckPosition))
            {
                AnimationEndDictionary[targetDeckPosition] = true;
            }
            else
            {
                AnimationEndDictionary.Add(targetDeckPosition, true);
            }

            // Waits until every target has reported. With two targets, the first call returns here
            // and the second passes.
            if (!AnimationEndDictionary.All(x => x.Value))
                return;

            // After clearing, a further call adds one true entry and runs this end handling again.
            AnimationEndDictionary.Clear();
            IsExecuteMotion = false;
            _isExecuting.Value = false;

            // Only non-player skills are reported to the battle manager's enemy skill handling.
            if (CharacterController.PlayerType != BattleConstBase.PlayerType.Player)
            {
                BattleManager.EnemySkill.Exit(CharacterController.Character.DeckPosition);
            }
        }

        /// <summary>
        /// The base version throws NotImplementedException, so it is usable only where a subclass
        /// overrides it. The same holds for the other SendExecute overload and for both Receive
        /// methods.
        /// </summary>
        public virtual void SendExecute(DeckPosition[] targets, BattleConstBase.PlayerType playerType, bool canExecute)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// スキル使用を他のプレイヤーへ送る（レイド・聖戦）
        /// </summary>
        public virtual void SendExecute(AbstractCharacterController[] targets, bool canExecute)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveExecute(AbstractCharacterController[] targets, bool canExecute)
        {
            throw new System.NotImplementedException();
        }

        public virtual void ReceiveCalculate(AttackResultDto result)
        {
            throw new System.NotImplementedException();
        }
    }
}
