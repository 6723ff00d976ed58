/*
 * Runs one burst chain from start to damage, driven by animation events. Execute refuses to start
 * while BurstChainState.IsExecuting is set, and otherwise sets the chain up: the chain count comes
 * from BurstAttackState, is capped at five, and sets both the rolling time and the cut-in shown. A
 * coroutine then lowers the rolling time each frame while the shared BurstChainState counts rolls.
 * The attack-result event computes damage from the final roll count and stores it, and the end
 * event applies it, resets the shared state and clears IsExecuting last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using Observable = UniRx.Observable;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// 旧：ChainBurst
    /// バーストチェイン
    /// </summary>
    public class BurstChain : IAttack
    {
        #region Consts

        /// <summary>
        /// Cap on the chain count taken from BurstAttackState; larger counts are clamped in
        /// OnExecuteAnimationEvent before they set the rolling time or pick a cut-in.
        /// </summary>
        private const int MaxChainCount = 5;

        #endregion

        protected readonly BattleManager BattleManager;

        protected readonly BurstAttackState BurstAttackState;

        /// <summary>
        /// バーストチェインの状態
        /// </summary>
        protected readonly BurstChainState BurstChainState;

        /// <summary>
        /// バーストチェインのCutInをチェイン数で扱いたい
        /// </summary>
        protected readonly Dictionary<int, BurstChainCutInController> CutInDic;
        /// <summary>
        /// Filled by OnBurstChainAttackResultAnimationEvent and consumed by OnEndAnimationEvent,
        /// then set back to null, so the end event relies on the result event having run earlier in
        /// the same chain.
        /// </summary>
        protected AttackResultDto[] BurstChainResults;

        /// <summary>Readyで使う。全てのDisposableを取得。</summary>
        private readonly CompositeDisposable _disposable;

        /// <param name="target">チェイン数の順にカットインを子に持つオブジェクト</param>
        public BurstChain(GameObject target)
        {
            // BattleManager must already exist as a singleton; both state objects come from it, so
            // this chain shares them with the rest of the battle.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            BurstAttackState = BattleManager.BurstAttackState;
            BurstChainState = BattleManager.BurstChainState;
            _disposable = new CompositeDisposable();
            CutInDic = new Dictionary<int, BurstChainCutInController>();
            // Passing true includes inactive children, so cut-ins that start hidden are still
            // found; their order in the hierarchy decides which chain count each one serves.
            var cutIns = target.GetComponentsInChildren<BurstChainCutInController>(true);
            for (var i = 0; i < cutIns.Length; i++)
            {
                // The first cut-in is for a chain of 1, the fifth for a chain of 5.
                CutInDic.Add(i + 1, cutIns[i]);
            }
        }

        /// <summary>
        /// 実行する。
        /// </summary>
        /// <returns>true:実行する false:しない</returns>
        public virtual bool Execute()
        {
            // 実行中なら、実行しない。
            if (BurstChainState.IsExecuting.Value)
            {
                // A second call during a running chain changes nothing: neither the counters nor
                // the cut-in are set up again.
                return false;
            }

            // bool値を変更する
            BurstChainState.IsExecuting.Value = true;

            // バーストチェイン始まったよーーー
            OnExecuteAnimationEvent();

            return true;
        }

        /// <summary>
        /// 今の回転数で計算する
        /// </summary>
        public AttackResultDto[] Calculate()
        {
            // Reads whatever RollCount holds at the moment of the call; it only stops changing
            // once rolling has been switched off.
            return Calculate(BurstChainState.RollCount);
        }

        public virtual bool SendExecute(bool isForced = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 計算する
        /// </summary>
        public AttackResultDto[] Calculate(int rollCount)
        {
            // 対象キャラクターのリスト。
            var targetPositions = BattleManager
                .GetTargetCharacterController(x => x.Character.IsAlive.Value)
                .Select(x => x.Character.DeckPosition)
                .ToArray();

            // 攻撃力。生存しているキャラの攻撃力の合計。
            var attackPower = BattleManager.Players.Where(x => x.Character.IsAlive.Value).Sum(x => x.Character.BaseAttackPower.Get());

            // バーストチェインのベースとなるResultDto。
            var chainResultDtos =
                BurstChainArithmetic.GetAttackResultModel(
                    rollCount, 
                    attackPower, 
                    PlayerType.Player, 
                    targetPositions);

            //絶対防御
            foreach (var position in targetPositions)
            {
                // Each target is fetched again by deck position to read its abnormal state; only
                // those with CharacterAbnormalState.絶対防御 reach the override below.
                var target = BattleManager.GetTargetCharacterController(position);

                // ダメージ無効化の条件
                if (target.Character.HasAbnormalState(CharacterAbnormalState.絶対防御) == false) continue;

                // 絶対防御のキャラはダメージ無効
                var resultDto = chainResultDtos.First(x => x.TargetDeckPosition == target.Character.DeckPosition);
                // The target keeps its result entry with EffectPoint 0; the stage gimmick pass
                // then runs on every result and drops any it returns as null, so the array can be
                // shorter than the target list.
                resultDto.EffectPoint = 0;
            }

            // スタンプが影響、ダメージ無効、反射
            return chainResultDtos
                .Select(x => BattleManager.Battle.StageGimmick.ExecuteAttackResultAction(x, false, true, CharacterAttackType.バーストチェイン))
                .Where(x => x != null)
                .ToArray();
        }

        /// <summary>
        /// 攻撃結果を反映する。
        /// </summary>
        /// <param name="attackResults">攻撃結果</param>
        public void AddResult(AttackResultDto[] attackResults)
        {
            // 汚い
            for (var i = 0; i < attackResults.Length; i++)
            {
                // 攻撃結果から、対象キャラクターを取得する。
                var targetCharacter = BattleManager.GetTargetCharacterController(attackResults[i].TargetDeckPosition);

                // 対象キャラがすでに撃破されていれば、処理しない
                // 例)：不死の人が死んだとき
                if (targetCharacter.Character.IsAlive.Value == false)
                {
                    // Skipping dead targets keeps a result computed earlier from playing damage on
                    // a character that is already down.
                    continue;
                }

                // ダメージ。
                targetCharacter.CharacterMotion.BurstChainDamage(attackResults[i]);
            }
        }

        /// <summary>
        /// Animationが終わると呼ばれる。
        /// </summary>
        public void OnExecuteAnimationEvent()
        {
            // アニメーションの始まり。ここでOnExecuteを実行
            // エネミー全体に攻撃の準備の予兆演出しはじめるよ〜〜〜〜
            var rollCount = BurstAttackState.BurstAttackExecuteCount;
            // 一旦無理やり直してみる
            if (rollCount > MaxChainCount) rollCount = MaxChainCount;
            // Example: an execute count of 7 is clamped to 5, giving 5 seconds of rolling time and
            // the fifth cut-in. The count must be at least 1 and have a cut-in child, or the
            // CutInDic lookup below throws KeyNotFoundException.
            BurstChainState.SetRestRollingTime(rollCount);

            // 攻撃力の計算対象となるキャラクターのリスト。
            var characters = BattleManager
                .GetAttackCharacterController(x => BurstAttackState.IsBurstAttackExecuteCharacter(x.Character.DeckPosition))
                .Select(x => x.Character)
                .ToArray();

            // セットする。
            BurstChainState.SetBurstChainExecuteCharacters(characters);

            // ロールだけバーストチェインのカットインからもってくる
            CutInDic[rollCount].gameObject.SetActive(true);
        }

        public void OnDrawRestRollingTime()
        {
            // 各値の描画
            BurstChainState.DrawRestRollingTime();
        }

        /// <summary>
        /// 制限時間をデクリメントするアレを呼ぶためのもの
        /// </summary>
        public void OnExecuteCountDown()
        {
            // Outside a chain the countdown is not started, so a stray animation event has no
            // effect.
            if (BurstChainState.IsExecuting.Value)
            {
                // The coroutine runs on the BurstChainCountDown component, so its frame updates
                // drive the countdown.
                BattleManager.BurstChainCountDown.StartCoroutine(DecrementRestChainTime());
            }
        }

        /// <summary>
        /// 残り時間の設定、フラグの設定など
        /// </summary>
        public IEnumerator DecrementRestChainTime()
        {
            // Rolling goes on first so IncrementRollCount starts counting at once; the countdown
            // animation runs as a separate coroutine alongside this one.
            BurstChainState.SetIsRolling(true);
            BattleManager.BurstChainCountDown.StartCoroutine(
                BattleManager.BurstChainCountDown.OnCountDownAnimationStart());

            // 制限が0になるまで、チェイン数の減算と攻撃の判定する。
            yield return null;

            // Each frame removes Time.deltaTime; 3 seconds at 60 fps take about 180 frames. The
            // inner check skips the wait on the frame the time runs out, so rolling ends in that
            // same frame.
            while (BurstChainState.RestRollingTime > 0)
            {
                BurstChainState.DecrementRestChainTime();

                if (BurstChainState.RestRollingTime > 0)
                {
                    yield return null;
                }
            }

            // After this, roll increments are ignored and RollCount stays fixed for the result
            // calculation.
            BurstChainState.SetIsRolling(false);
        }

        /// <summary>
        /// Animationのイベントで呼ばれる。
        /// </summary>
        public void OnBurstChainAttackStartAnimationEvent()
        {
            // バーストアタックが実行されているキャラクターのリスト。
            var attackCharacters = BattleManager.GetAttackCharacterController(x => BurstAttackState.BurstAttackExecuteList.Contains(x.Character.DeckPosition)).ToArray();

            // 汚い
            var length = attackCharacters.Length;
            // Only characters in BurstAttackExecuteList enter the chain, each given the same
            // shared state object.
            for (var i = 0; i < length; i++)
            {
                // バーストチェインを開始する。
                attackCharacters[i].OnBurstChainStart(BurstChainState);
            }
        }

        /// <summary>
        /// ターゲットの表示開始
        /// </summary>
        /// <returns></returns>
        public IEnumerator OnBurstChainTargetStartAnimationEvent()
        {
            // isSmokeActiveだと思うので改変
            if (BattleManager.BurstChainCountDown.Smoke.activeSelf)
            {
                // An already visible smoke means the target phase has begun, so a repeated call
                // returns without restarting the target animation.
                yield break;
            }
            BattleManager.BurstChainCountDown.Smoke.SetActive(true);

            // 視認できるように少し遅らせる
            yield return BattleYielders.WaitForSeconds(0.15f);
            // Targets are collected after the 0.15 second delay, so one that dies meanwhile is
            // left out.
            var target = BattleManager.GetTargetCharacterController(x => x.Character.IsAlive.Value).ToArray();

            // Animation。
            foreach (var t in target)
            {
                t.OnBurstChainStart(BurstChainState);
            }
        }

        /// <summary>
        /// Animationのイベントで呼ばれる。
        /// </summary>
        public virtual void OnBurstChainAttackResultAnimationEvent()
        {
            // バーストアタックが実行されているキャラクターのリスト。
            var attackCharacters = BattleManager.GetAttackCharacterController(x => BurstAttackState.BurstAttackExecuteList.Contains(x.Character.DeckPosition)).ToArray();

            // Attackers leave the chain state before the result is computed, found by the same
            // filter as in the start event.
            for (var i = 0; i < attackCharacters.Length; i++)
            {
                attackCharacters[i].OnBurstChainEnd(BurstChainState);
            }

            // 攻撃結果の計算。
            var results = Calculate(BurstChainState.RollCount);
            BurstChainResults = results;

            // The display gets the final roll count and the negated sum of EffectPoint over all
            // results.
            BattleManager.BurstChainCountDown.OnCountDownAnimationEnd(BurstChainState.RollCount, -results.Sum(x => x.EffectPoint));

            // With no results the average is 0, so no division by zero occurs. Example:
            // EffectPoint values -300 and -100 give 400 / 2 = 200.
            var average = results.Any() ? -results.Sum(x => x.EffectPoint) / results.Count() : 0;
            UIRootManager.Instance.BattleLog.CreateLogBurstChain(attackCharacters.Count(), BurstChainState.RollCount, average);
        }

        /// <summary>
        /// ここまで色々な終了時に、シークエンス順に時間差で呼ばれる
        /// </summary>
        public virtual void OnEndAnimationEvent()
        {
            // バーストチェインの結果を反映する。
            AddResult(BurstChainResults);
            
            // Combo。
            BattleManager.Combo.Increment(BurstChainState.RollCount);

            // 体力があるモノ(死んでないキャラ)だけを抽出
            var deadCheck = BattleManager.GetTargetCharacterController(x => !x.CharacterAnimation.IsDied).ToArray();
            // 抽出できるキャラがいたら
            if (deadCheck.Any())
            {
                // Every target whose death animation has not played leaves the chain state, after
                // the damage above has been applied.
                for (int i = 0; i < deadCheck.Length; i++)
                {
                    // ダメージと同時にチェイン状態から回復。
                    deadCheck[i].OnBurstChainEnd(BurstChainState);
                }
            }

            // Results and state are cleared before IsExecuting turns false, so anything reacting
            // to it, such as CanTurnChange, sees a finished chain; MaxRollCount and the totals
            // survive the reset.
            BurstChainResults = null;
            BurstChainState.Reset();
            BurstChainState.IsExecuting.Value = false;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void OnDestroy()
        {
            // 未破棄があれば、Disposeする。
            _disposable?.Dispose();
        }

        public virtual bool IsPreparingReady { get; protected set; }

        public virtual bool IsPreparingIncrementRollCount { get; protected set; }

        public virtual void SendReadyExecute()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadyExecute(int readyUid)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveReadyExecute()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveExecute(AbstractCharacterController[] targetCharacter)
        {
            throw new NotImplementedException();
        }

        public virtual void SendIncrementRollCount()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveIncrementRollCount(int readyUid, int rollCount)
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveIncrementRollCount()
        {
            throw new NotImplementedException();
        }

        public virtual void SendCalculate()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveCalculate(int rollCount, AttackResultDto[] attackResults)
        {
            throw new NotImplementedException();
        }
    }
}
