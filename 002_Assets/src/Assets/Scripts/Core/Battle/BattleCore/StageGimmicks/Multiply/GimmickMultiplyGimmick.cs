/*
 * Combines two stage gimmicks, built from two master records, into one gimmick that the battle can
 * drive as a single one. The constructor gets both parts from the battle's gimmick factory and
 * wraps each part's attack callbacks in closures that run only while that part is activating. Most
 * queries are answered by OR-ing the two parts, but the shield break check needs every active part
 * to agree. Battle-start and turn routines run the parts one after the other on the battle
 * manager, first part before second. Extinction and countdown calls are routed by each part's
 * category in the master array.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Multiply
{
    /// <summary>
    /// 掛け算ギミック
    /// </summary>
    public class GimmickMultiplyGimmick : AbstractStageGimmick
    {
        /// <summary>
        /// バトル全体で使うデータや設定
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// ステージギミック01
        /// </summary>
        protected readonly AbstractStageGimmick Gimmick01;

        /// <summary>
        /// ステージギミック02
        /// </summary>
        protected readonly AbstractStageGimmick Gimmick02;

        /// <summary>
        /// ステージギミックマスター
        /// </summary>
        protected readonly StageGimmickMasterDto[] StatgeGimmickMasters;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stageGimmickMaster01">複合ステージギミック01</param>
        /// <param name="stageGimmickMaster02">複合ステージギミック02</param>
        public GimmickMultiplyGimmick(
            StageGimmickMasterDto stageGimmickMaster01,
            StageGimmickMasterDto stageGimmickMaster02)
        {
            // The battle manager singleton provides both the gimmick factory used below and the
            // host for the coroutines in the turn routines.
            this.BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            // Index 0 always belongs to Gimmick01 and index 1 to Gimmick02. The turn routines,
            // StopCountDown and OnExtinct read ids and categories through those indexes.
            this.StatgeGimmickMasters = new[] { stageGimmickMaster01, stageGimmickMaster02 };

            #region 組み合わせるStageGimmick作成

            // Both parts are made by the same factory as ordinary gimmicks, so each has its own
            // IsActivating state, and every forwarding member below checks each part separately.
            this.Gimmick01 = this.BattleManager.Battle.StageGimmick.Create(stageGimmickMaster01);
            this.Gimmick02 = this.BattleManager.Battle.StageGimmick.Create(stageGimmickMaster02);

            #endregion

            #region ClosureMethod化

            // A wrapper is added only if the part already has an action when this constructor
            // runs. If neither part has one, this gimmick's AttackStartAction stays null. Each
            // wrapper checks IsActivating at call time, so a part that has gone inactive stops
            // reacting without the delegate being rebuilt.
            if (this.Gimmick01.AttackStartAction != null)
            {
                AttackStartAction += () =>
                {
                    if (this.Gimmick01.IsActivating) this.Gimmick01.AttackStartAction();
                };
            }
            if (this.Gimmick02.AttackStartAction != null)
            {
                // Adding to the same delegate chains the wrappers, so when it is invoked
                // Gimmick01's wrapper runs before Gimmick02's.
                AttackStartAction += () =>
                {
                    if (this.Gimmick02.IsActivating) this.Gimmick02.AttackStartAction();
                };
            }
            if (this.Gimmick01.AttackCalculateAction != null)
            {
                // Unlike the other wrappers, this one also checks the part's action for null at
                // call time, not only at construction.
                AttackCalculateAction += parameter =>
                {
                    if (this.Gimmick01.IsActivating&&this.Gimmick01.AttackCalculateAction != null) this.Gimmick01.AttackCalculateAction(parameter);
                };
            }
            if (this.Gimmick02.AttackCalculateAction != null)
            {
                AttackCalculateAction += parameter =>
                {
                    if (this.Gimmick02.IsActivating &&this.Gimmick02.AttackCalculateAction != null) this.Gimmick02.AttackCalculateAction(parameter);
                };
            }
            if (this.Gimmick01.AttackResultAction != null)
            {
                // Both result wrappers get the same four arguments and run first part then second,
                // each only while its own part is active.
                AttackResultAction += (attackResult, isAffected, isLastHit, attackType) =>
                {
                    if (this.Gimmick01.IsActivating) this.Gimmick01.AttackResultAction(attackResult, isAffected, isLastHit, attackType);
                };
            }
            if (this.Gimmick02.AttackResultAction != null)
            {
                AttackResultAction += (attackResult, isAffected, isLastHit, attackType) =>
                {
                    if (this.Gimmick02.IsActivating) this.Gimmick02.AttackResultAction(attackResult, isAffected, isLastHit, attackType);
                };
            }
            if (this.Gimmick01.AttackAddResultPredictAction != null)
            {
                // The predict chain is built the same way as the result chain, but from the parts'
                // predict actions.
                AttackAddResultPredictAction += (attackResult, isAffected, isLastHit, attackType) =>
                {
                    if (this.Gimmick01.IsActivating) this.Gimmick01.AttackAddResultPredictAction(attackResult, isAffected, isLastHit, attackType);
                };
            }
            if (this.Gimmick02.AttackAddResultPredictAction != null)
            {
                AttackAddResultPredictAction += (attackResult, isAffected, isLastHit, attackType) =>
                {
                    if (this.Gimmick02.IsActivating) this.Gimmick02.AttackAddResultPredictAction(attackResult, isAffected, isLastHit, attackType);
                };
            }

            #endregion
        }

        /// <summary>
        /// 収束中か
        /// </summary>
        public override bool IsActivating => this.Gimmick01.IsActivating || this.Gimmick02.IsActivating;

        /// <summary>
        /// 通常攻撃演算処理実行
        /// </summary>
        public override bool CanExecuteForSkillAttackCalculation => 
            this.Gimmick01.CanExecuteForSkillAttackCalculation ||
            this.Gimmick02.CanExecuteForSkillAttackCalculation;

        /// <summary>
        /// 通常攻撃結果処理実行
        /// </summary>
        public override bool CanExecuteForSkillAttackResult => 
            this.Gimmick01.CanExecuteForSkillAttackResult ||
            this.Gimmick02.CanExecuteForSkillAttackResult;

        /// <summary>
        /// 対象のキャラクターの弱点の状態異常が軽減されるかどうか
        /// </summary>
        /// <param name="targetDeckPosition">対象のキャラクターの立ち位置</param>
        /// <returns>弱点の状態異常が軽減されるかどうかの判定</returns>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            // A part that is not activating never vetoes. If Gimmick01 is inactive and an active
            // Gimmick02 returns false, the result is true && false = false. If both parts are
            // inactive, the result is true.
            var isActivateOk1 = !this.Gimmick01.IsActivating || this.Gimmick01.CanDecrementShieldBreakRate(targetDeckPosition);
            var isActivateOk2 = !this.Gimmick02.IsActivating || this.Gimmick02.CanDecrementShieldBreakRate(targetDeckPosition);

            return isActivateOk1 && isActivateOk2;
        }

        /// <summary>
        /// 成功カウントダウンステージギミック実行
        /// </summary>
        public override bool CanExecuteSucceess =>
            this.Gimmick01.CanExecuteSucceess || this.Gimmick02.CanExecuteSucceess;

        public override void Dead(
            int? attackerCharacterId,
            DeckPosition? attackerDeckPosition,
            DeckPosition targetDeckPosition,
            BattleConstBase.PlayerType targetType,
            bool isMine)
        {
            // Deaths reach both parts without an IsActivating check, unlike the other forwarding
            // members.
            this.Gimmick01.Dead(attackerCharacterId, attackerDeckPosition, targetDeckPosition, targetType, isMine);
            this.Gimmick02.Dead(attackerCharacterId, attackerDeckPosition, targetDeckPosition, targetType, isMine);
        }

        /// <summary>
        /// 初回のみ実行されるステージギミック実行
        /// </summary>
        public override IEnumerator OnBattleStart()
        {
            if (this.Gimmick01.IsActivating)
            {
                // Yielding the coroutine started on the battle manager waits for the first part's
                // routine to finish before the second part's starts.
                yield return this.BattleManager.StartCoroutine(this.Gimmick01.OnBattleStart());
            }
            if (this.Gimmick02.IsActivating)
            {
                yield return this.BattleManager.StartCoroutine(this.Gimmick02.OnBattleStart());
            }
        }

        /// <summary>
        /// プレイヤーフェイズ更新時に実行されるもの。
        /// BattleStart時にも実行される。
        /// </summary>
        /// <param name="isBattleStart">BattleStart時に実行されたかのフラグ。</param>
        /// <param name="stageGimmickId">実行対象のID。falseだと全部実行</param>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            // && binds tighter than ||, so this reads as "no id given, or the id equals this
            // part's master id". With a null id both parts run. With an id that matches only
            // master[0], only Gimmick01 runs.
            var canExecuteGimmick01 = !stageGimmickId.HasValue || this.StatgeGimmickMasters[0].Id == stageGimmickId.GetValueOrDefault() && stageGimmickId.HasValue;
            var canExecuteGimmick02 = !stageGimmickId.HasValue || this.StatgeGimmickMasters[1].Id == stageGimmickId.GetValueOrDefault() && stageGimmickId.HasValue;
            if (this.Gimmick01.IsActivating && canExecuteGimmick01)
            {
                // A part's player-turn routine runs only if at least one attack-side character is
                // alive and not 麻痺. For the second part this check is evaluated again, after the
                // first part's routine has finished.
                if (this.BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺)).Any())
                {
                    // The parts always get false for isBattleStart, whatever this method was
                    // given, along with the original id filter.
                    yield return this.BattleManager.StartCoroutine(this.Gimmick01.OnChangePalyerTurn(false, stageGimmickId));
                }
            }
            if (this.Gimmick02.IsActivating && canExecuteGimmick02)
            {
                if (this.BattleManager.GetAttackCharacterController(x => x.Character.IsAlive.Value && !x.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺)).Any())
                {
                    yield return this.BattleManager.StartCoroutine(this.Gimmick02.OnChangePalyerTurn(false, stageGimmickId));
                }
            }
        }

        /// <summary>
        /// エネミーフェイズ更新時に実行されるもの
        /// </summary>
        /// <param name="stageGimmickId">実行対象のID。falseだと全部実行</param>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            // This uses the same id filter as the player-turn routine, but the parts' enemy-turn
            // routines run without any check on the characters.
            var canExecuteGimmick01 = !stageGimmickId.HasValue || this.StatgeGimmickMasters[0].Id == stageGimmickId.GetValueOrDefault() && stageGimmickId.HasValue;
            var canExecuteGimmick02 = !stageGimmickId.HasValue || this.StatgeGimmickMasters[1].Id == stageGimmickId.GetValueOrDefault() && stageGimmickId.HasValue;
            if (this.Gimmick01.IsActivating && canExecuteGimmick01)
            {
                yield return this.BattleManager.StartCoroutine(this.Gimmick01.OnChangeEnemyTurn(stageGimmickId));
            }
            if (this.Gimmick02.IsActivating && canExecuteGimmick02)
            {
                yield return this.BattleManager.StartCoroutine(this.Gimmick02.OnChangeEnemyTurn(stageGimmickId));
            }
        }

        /// <summary>
        /// 成功カウントダウンステージギミックがカウントダウン実行
        /// </summary>
        /// <param name="countDown">成功カウントダウンを管理するキャラクター</param>
        public override void SuccessCountDown(AbstractCharacterController countDown)
        {
            // A part counts down only if it is active and itself reports CanExecuteSucceess. This
            // class's own CanExecuteSucceess is true when either part reports it.
            if (this.Gimmick01.IsActivating && this.Gimmick01.CanExecuteSucceess)
            {
                this.Gimmick01.SuccessCountDown(countDown);
            }
            if (this.Gimmick02.IsActivating && this.Gimmick02.CanExecuteSucceess)
            {
                this.Gimmick02.SuccessCountDown(countDown);
            }
        }

        /// <summary>
        /// Routing here uses only each part's master category, not IsActivating. A part whose
        /// category is カウントダウン is stopped even when inactive, and parts of other categories never
        /// get the call.
        /// </summary>
        public override void StopCountDown(AbstractCharacterController countDown, bool isForced)
        {
            if (this.StatgeGimmickMasters[0].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                this.Gimmick01.StopCountDown(countDown, isForced);
            }
            if (this.StatgeGimmickMasters[1].GimmickCategory == BattleConstBase.StageGimmickCategory.カウントダウン)
            {
                this.Gimmick02.StopCountDown(countDown, isForced);
            }
        }

        /// <summary>
        /// どちらかのステージギミックが終了するで実行
        /// </summary>
        /// <param name="stageGimmickCategory">発動条件カテゴリ</param>
        /// <param name="deckPosition">キャラ位置(キャラが対象の場合のみ)</param>
        /// <param name="isMine">MultiQuestの反対側もギミックをフェードアウトするかどうかのフラグ</param>
        public override void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // Only an active part whose master category equals the given category is ended. If
            // both parts share that category, one call ends both.
            if (this.Gimmick01.IsActivating && this.StatgeGimmickMasters[0].GimmickCategory == stageGimmickCategory)
            {
                this.Gimmick01.OnExtinct(stageGimmickCategory, attackCharacterId, deckPosition, isMine);
            }
            if (this.Gimmick02.IsActivating && this.StatgeGimmickMasters[1].GimmickCategory == stageGimmickCategory)
            {
                this.Gimmick02.OnExtinct(stageGimmickCategory, attackCharacterId, deckPosition, isMine);
            }
        }

        /// <summary>
        /// 通常攻撃開始
        /// </summary>
        public sealed override Action AttackStartAction { get; protected set; }

        /// <summary>
        /// 通常攻撃演算処理実行
        /// </summary>
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>
        /// 通常攻撃結果処理実行 予測
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackAddResultPredictAction
        {
            get;
            protected set;
        }

        /// <summary>
        /// 通常攻撃結果処理実行
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackResultAction
        {
            get;
            protected set;
        }

        /// <summary>
        /// Finishes at once without calling the observer.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            yield break;
        }
    }
}
