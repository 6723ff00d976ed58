/*
 * Runs a timed challenge against chosen enemy slots. At the start of each player turn, every
 * living stakeholder enemy gets an on-screen counter that drains in real time, and killing or
 * stopping that enemy before the counter reaches zero marks its entry in Results as a success.
 * OnChangePalyerTurn resets the shared dictionaries, spawns and shows the counters, then hands off
 * to the DecrementCount coroutine, while Dead, SuccessCountDown and StopCountDown change Results
 * from outside as it runs. OnChangeEnemyTurn clears ShouldDecrementCount, which ends that loop,
 * and each stakeholder still alive with a failed result then inflicts poison or paralysis on a
 * randomly drawn living player.
 */
using System;
using System.Collections;
using System.Linq;

using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;

using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

using UniRx;

using UnityEngine;

using Random = System.Random;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.CountDown
{
    /// <summary>
    /// ステージギミック_カウントダウン
    /// </summary>
    public partial class GimmickCountDown : AbstractStageGimmick
    {
        #region Variables

        /// <summary>
        /// [C]毒状態の効果があるターン数
        /// </summary>
        private const int PoisonEffectedTurn = 3;

        /// <summary>
        /// [C]麻痺状態の効果があるターン数
        /// </summary>
        private const int ParalysisEffectedTurn = 1;

        /// <summary>
        /// [M]バトルマネージャ
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// [M]ステージギミック(ステージマスタから取得)
        /// </summary>
        protected readonly StageGimmickMasterDto StageGimmickMaster;

        /// <summary>
        /// [M]当事者
        /// </summary>
        private readonly DeckPosition[] _stakeholders;

        /// <summary>
        /// [M]カウントダウンのエフェクトID
        /// </summary>
        private readonly int _countDownEffectId;

        /// <summary>
        /// [M]失敗時エフェクトID
        /// </summary>
        protected readonly int FailedEffectId;

        /// <summary>
        /// [M]実行時エフェクトID
        /// </summary>
        protected readonly int ExecutionEffectId;

        /// <summary>
        /// 乱数クラス
        /// </summary>
        private Random _random;

        /// <summary>
        /// カウントダウンのディクショナリ
        /// Key：デッキ位置、Value：カウントダウン
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<DeckPosition, GimmickCountDownController> CountDowns = new System.Collections.Generic.Dictionary<DeckPosition, GimmickCountDownController>();

        /// <summary>
        /// 結果のディクショナリ
        /// Key：デッキ位置、Value：true成功、false失敗
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<DeckPosition, bool> Results = new System.Collections.Generic.Dictionary<DeckPosition, bool>();

        /// <summary>
        /// [V]演出判定
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<DeckPosition, bool> IsExecutingAnimation;

        /// <summary>
        /// カウントダウン停止判定ディクショナリ
        /// key:デッキ位置
        /// value:true停止中/false非停止中
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<DeckPosition, bool> StoppedCountDowns = new System.Collections.Generic.Dictionary<DeckPosition, bool>();

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GimmickCountDown(StageGimmickMasterDto stageGimmickMaster)
        {
            // The manager is read from the singleton once; every later check of Enemies, Players
            // and Turn goes through this reference.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            // RestTime, the per-slot flag dictionaries and the three effect IDs below all come
            // from this master; the two flag dictionaries get one false entry per stakeholder
            // slot, replacing the empty StoppedCountDowns from its initializer.
            StageGimmickMaster = stageGimmickMaster;

            // 当事者
            _stakeholders = stageGimmickMaster.MemberTypes.Where(x => x.Value == StageGimmickMemberType.Stakeholder).Select(x => x.Key).ToArray();

            // カウント
            RestTime = stageGimmickMaster.ExecutionCount;

            // 演出中判定
            IsExecutingAnimation = _stakeholders.Select(x => x).ToDictionary(x => x, y => false);
            // ストップしたかどうか
            StoppedCountDowns = _stakeholders.Select(x => x).ToDictionary(x => x, y => false);

            // カウントダウンエフェクトID
            var countDownEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            // DetailId 1, 2 and 3 select the countdown, failure and execution effects; when a row
            // is missing, its ID stays at the int default of 0.
            if (countDownEffect != null)
            {
                _countDownEffectId = countDownEffect.EffectId;
            }

            // 演出_失敗ID
            var failedEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (failedEffect != null)
            {
                FailedEffectId = failedEffect.EffectId;
            }

            // 演出_実行ID
            var execution = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 3);
            if (execution != null)
            {
                ExecutionEffectId = execution.EffectId;
            }

            // Only AttackStartAction is assigned, and only as a no-op; the other three action
            // properties stay null, matching the two CanExecuteFor properties that return false.
            AttackStartAction = () =>
            {
            };
        }

        #region Properties

        /// <summary>
        /// [I]技ダメージ計算直前
        /// </summary>
        public sealed override Action AttackStartAction { get; protected set; }

        /// <summary>
        /// [I]技ダメージ計算直後
        /// </summary>
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>
        /// [I]技ダメージ結果予測表示
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackAddResultPredictAction { get; protected set; }

        /// <summary>
        /// [I]技ダメージ結果適用
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackResultAction { get; protected set; }

        /// <summary>
        /// すべてのカウントダウンから成功判定を取得
        /// </summary>
        public bool IsSucceed => Results.All(x => x.Value);

        /// <summary>
        /// 乱数
        /// </summary>
        protected Random Random => _random ?? (_random = new Random(Environment.TickCount));

        /// <summary>
        /// 残りカウント
        /// </summary>
        protected float RestTime { get; set; }

        /// <summary>
        /// カウントダウンクラスでのデクリメント可能か
        /// </summary>
        protected bool ShouldDecrementCount { get; set; }

        /// <summary>
        /// 出現したターン
        /// </summary>
        protected int LastAppearedTurnCount { get; set; }

        /// <summary>
        /// ギミックの発動条件を満たしたか
        /// true:発動条件を満たした / false:発動条件を満たしていない
        /// </summary>
        public override bool IsActivating => !IsExtinct && BattleManager.Enemies.Any(x => _stakeholders.Contains(x.Character.DeckPosition));

        /// <summary>
        /// [I]生存している当事者がいるかどうか
        /// </summary>
        private bool IsAliveStakeHolders => BattleManager.Enemies
                                    .Where(x => _stakeholders.Contains(x.Character.DeckPosition))
                                    .Any(x => x.Character.IsAlive.Value);

        /// <summary>
        /// [I]技ダメージ計算時に実行できるか
        /// </summary>
        public override bool CanExecuteForSkillAttackCalculation => false;

        /// <summary>
        /// [I]技ダメージ結果時に実行できるか
        /// </summary>
        public override bool CanExecuteForSkillAttackResult => false;

        #endregion

        /// <summary>
        /// カウントダウンを実行することができるか
        /// </summary>
        /// <param name="deckPosition">カウントダウンを受けるキャラクターのデッキ位置</param>
        /// <returns></returns>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            // Only true when the remaining count is zero or less and at least one
            // stakeholder enemy is alive.
            return _stakeholders.Contains(deckPosition)
                   && RestTime <= 0f
                   && BattleManager.Enemies.Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value);
        }

        /// <summary>
        /// Every target slot is accepted, so this gimmick puts no limit on shield-break reduction.
        /// </summary>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            return true;
        }

        /// <summary>
        /// [I]バトル開始時にギミック効果を実行する
        /// </summary>
        public override IEnumerator OnBattleStart()
        {
            // With no living stakeholder the battle opens without counters; otherwise the first
            // player turn is handled exactly like later ones.
            if (!IsAliveStakeHolders) yield break;

            yield return BattleManager.StartCoroutine(OnChangePalyerTurn(true, null));
        }

        /// <summary>
        /// [I]プレイヤーターン開始時にギミック効果を実行する
        /// </summary>
        /// <param name="isBattleStart">バトル開始判定</param>
        /// <param name="stageGimmickId">ステージギミックID</param>
        /// <returns></returns>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {

            // Neither argument is read; each call rebuilds all state from the stakeholders alive
            // at that moment.
            if (!IsAliveStakeHolders) yield break;

            var stakeholders = BattleManager.Enemies.Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition)).ToArray();
            // RestTime is reset before the counters are shown, so StopCountDown, which rejects a
            // RestTime of zero or less, also accepts stops during the show animation.
            RestTime = StageGimmickMaster.ExecutionCount;

            // Clearing both dictionaries drops last turn's controllers and results; slots whose
            // enemy has died are not in stakeholders and so get no new entry.
            CountDowns.Clear();
            Results.Clear();

            // Records the turn number on which this set of counters was spawned.
            LastAppearedTurnCount = BattleManager.Turn.Count.Value;

            for (var i = 0; i < stakeholders.Length; i++)
            {
                // One controller is spawned per living stakeholder, using the effect ID taken from
                // DetailId 1.
                var countDown = SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnCountDown(stakeholders[i], _countDownEffectId);

                CountDowns.Add(stakeholders[i].Character.DeckPosition, countDown);

                //開始時点では演出中判定はすべて偽
                IsExecutingAnimation[stakeholders[i].Character.DeckPosition] = false;

                //非停止中
                StoppedCountDowns[stakeholders[i].Character.DeckPosition] = false;

                //カウントダウンのレイヤーを対象のレイヤーに設定する
                stakeholders[i].Layer
                    .TakeUntilDisable(countDown)
                    .Subscribe(layer =>
                    {
                        // The counter and all its children follow the enemy's layer so they render
                        // with it; the subscription ends when the controller is disabled, and
                        // errors go to an empty handler.
                        countDown.gameObject.layer = layer;
                        countDown.gameObject.GetChildren(true).ForEach(child => child.layer = layer);
                    }, ex =>
                    {
                    });

                //この時点では結果はすべて失敗
                Results.Add(stakeholders[i].Character.DeckPosition, false);
            }

            // The flag is set before the show animation, so an enemy turn that starts while
            // counters are still appearing clears it, and DecrementCount then exits its loop on
            // the first check.
            ShouldDecrementCount = true;

            // WhenAll runs every controller's OnShowAsync together and resumes only after all of
            // them complete; errors are swallowed by the empty handler.
            yield return
            Observable.WhenAll(CountDowns.Select(x => Observable.FromCoroutine<Unit>((observer, cancel) => x.Value.OnShowAsync(observer, cancel))))
                .StartAsCoroutine(_ =>
                {
                }, ex =>
                {
                });

            // The counters run down through the player's turn once they are shown.
            BattleManager.StartCoroutine(DecrementCount());
        }

        /// <summary>
        /// [I]エネミーターン開始時にギミック効果を実行する
        /// A countdown still running stops. Each living stakeholder whose countdown failed then
        /// gives one living player, drawn at random, the state of the gimmick's effect type:
        /// poison for PoisonEffectedTurn turns at 10 percent, or paralysis for
        /// ParalysisEffectedTurn turns, each with the one extra turn harmful states get.
        /// </summary>
        /// <param name="stageGimmickId">ステージギミックID</param>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            // Clearing the flag makes DecrementCount leave its loop on its next frame and play the
            // fail animation for counters that neither succeeded nor stopped.
            ShouldDecrementCount = false;

            // A failure is a living enemy whose Results entry is still false; enemies at slots
            // without an entry are not counted.
            var failedStakeholders = BattleManager.Enemies
                .Where(x => x.Character.IsAlive.Value && Results.ContainsKey(x.Character.DeckPosition) && !Results[x.Character.DeckPosition])
                .ToArray();
            // With no failure the routine ends at once, with no effect and no wait.
            if (!failedStakeholders.Any()) yield break;

            CharacterAbnormalState abnormalState;
            int effectedTurn;
            int effectValue;
            // Effect types other than poison and paralysis end the routine without applying
            // anything or waiting.
            switch (StageGimmickMaster.GimmickEffectType)
            {
                case StageGimmickEffectType.毒:
                    abnormalState = CharacterAbnormalState.毒;
                    effectedTurn = PoisonEffectedTurn;
                    effectValue = 10;
                    break;
                case StageGimmickEffectType.麻痺:
                    abnormalState = CharacterAbnormalState.麻痺;
                    effectedTurn = ParalysisEffectedTurn;
                    effectValue = 0;
                    break;
                default:
                    yield break;
            }

            // Each failed stakeholder draws on its own, so the same player can be hit more than
            // once: with two failures and three living players, two draws over indexes 0 to 2 are
            // made.
            for (var i = 0; i < failedStakeholders.Length; i++)
            {
                var players = BattleManager.Players.Where(x => x.Character.IsAlive.Value).ToArray();
                // If no player is alive, the remaining failures are dropped, but the 1.5-second
                // wait below still runs.
                if (!players.Any()) break;

                var target = players[Random.Next(players.Length)];
                // The slice-in names the failing enemy as the source of the effect.
                OnExecutionGimmickSliceIn(PlayerType.Enemy, StageGimmickMaster.SliceTitle, failedStakeholders[i].Character.CharacterId, failedStakeholders[i].Character.DeckPosition);
                SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEffect(ExecutionEffectId, target);
                // The duration passed is effectedTurn + 1, which is 4 for poison and 2 for
                // paralysis; ExecutionEffectId is passed for both effect arguments.
                target.Character.AddAbnormalState(abnormalState, PlayerType.Enemy, effectedTurn + 1, effectValue, ExecutionEffectId, ExecutionEffectId);
            }

            // Gives the slice-ins and effects time to play before the enemy turn continues.
            yield return Yielder.BattleYielders.WaitForSeconds(1.5f);
        }

        /// <summary>
        /// Drives the counters frame by frame until RestTime runs out or ShouldDecrementCount is
        /// cleared, then settles each counter with a success or fail animation and leaves RestTime
        /// at zero. RestTime drops by Time.deltaTime, so it is counted in seconds: with an
        /// ExecutionCount of 10 at 60 frames per second, the loop runs about 600 frames.
        /// </summary>
        private IEnumerator DecrementCount()
        {
            // Every counter starts by showing the full count.
            RestTime = StageGimmickMaster.ExecutionCount;
            CountDowns.ForEach(x => x.Value.UpdateCountText(RestTime));

            while (RestTime > 0f)
            {
                // This uses break rather than yield break, so the settling pass below still runs
                // when the enemy turn cuts the countdown short.
                if (!ShouldDecrementCount) break;

                // While a living attacker is executing an original-motion burst attack, the
                // counters are hidden and RestTime is not reduced, so the timer pauses for the
                // length of that attack.
                if (BattleManager.BurstAttackState.IsExecuting.Value
                    && BattleManager.GetAttackCharacterControllers().Any(x => x.Character.IsAlive.Value && x.BurstAttack.IsExecuting && x.BurstAttack.BurstAttackMotion.IsOriginal))
                {//原作必殺技を使っているとき、カウントダウンを隠す
                    foreach (var countDown in CountDowns)
                        countDown.Value.SetHideAlpha();
                }
                else
                {
                    // All counters share this one RestTime, so time is taken off once per frame
                    // for all of them.
                    RestTime -= Time.deltaTime;

                    foreach (var countDown in CountDowns)
                    {
                        countDown.Value.SetShowAlpha();

                        // Looks up the enemy at this counter's slot; a slot with no enemy is
                        // skipped for this frame.
                        var stakeholder = BattleManager.Enemies
                                .FirstOrDefault(x => x.Character.DeckPosition == countDown.Key);
                        if (stakeholder == null) continue;

                        if (stakeholder.Character.IsAlive.Value)
                        {// 当事者生存

                            // A stopped counter keeps showing the number it had when it was
                            // stopped.
                            if (!StoppedCountDowns[countDown.Key])
                            {
                                countDown.Value.UpdateCountText(RestTime);
                            }
                        }
                        else if (!Results[countDown.Key])
                        {// 当事者死亡、この時点ではカウントダウン失敗
                            // Reached when the stakeholder died but Dead did not remove its
                            // counter, as for a death during attack start, which Dead ignores; the
                            // death is counted as a success here.
                            SuccessCountDown(stakeholder);
                            IsExecutingAnimation[countDown.Key] = true;
                            BattleManager.StartCoroutine(countDown.Value.OnSuccess());
                        }

                        // The animation flag lets OnSuccess start only once per counter per turn,
                        // whether the success came from the death branch above, from StopCountDown
                        // or from SuccessCountDown.
                        if (Results[countDown.Key] && !IsExecutingAnimation[countDown.Key])
                        {// カウントダウン成功演出がまだ起きていないとき
                            IsExecutingAnimation[countDown.Key] = true;
                            BattleManager.StartCoroutine(countDown.Value.OnSuccess());
                        }
                    }
                }

                // Resumes on the next frame, so RestTime follows real elapsed time.
                yield return null;
            }

            // Settling pass: succeeded counters play their success animation if they have not
            // already; the rest play the fail animation with FailedEffectId.
            foreach (var countDown in CountDowns)
            {
                var key = countDown.Key;
                var stakeholder =
                     BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == key);
                if (stakeholder == null) continue;

                if (Results[stakeholder.Character.DeckPosition])
                {//成功しているなら
                    if (!IsExecutingAnimation[countDown.Key])
                    {
                        IsExecutingAnimation[key] = true;
                        BattleManager.StartCoroutine(countDown.Value.OnSuccess());
                    }
                    continue;
                }

                // Skips counters that are stopped or already animating, so no counter gets two
                // animations.
                if (StoppedCountDowns[key] || IsExecutingAnimation[countDown.Key]) continue;

                IsExecutingAnimation[key] = true;
                BattleManager.StartCoroutine(countDown.Value.OnFail(FailedEffectId, stakeholder));
            }

            // With RestTime at zero, StopCountDown rejects further stops until the next player
            // turn resets it.
            RestTime = 0;
            ShouldDecrementCount = false;
        }

        /// <summary>
        /// Handles an enemy death while the gimmick is active: a stakeholder's death marks its
        /// result as a success and plays its success animation at once. Player deaths, deaths
        /// during attack start and deaths after extinction return early; DecrementCount then
        /// catches dead stakeholders it still holds.
        /// </summary>
        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, PlayerType targetType, bool isMine)
        {
            if (targetType == PlayerType.Player ||
                BattleManager.Turn.IsAttackStart || !IsActivating || IsExtinct)
            {
                return;
            }

            var target = BattleManager.Enemies
                           .FirstOrDefault(x => x.Character.DeckPosition == targetDeckPosition);

            if (target == null) return;

            if (!_stakeholders.Contains(targetDeckPosition))
            {
                return;
            }

            // 当事者が全滅したとき
            if (BattleManager.Enemies
                .Where(x => _stakeholders.Contains(x.Character.DeckPosition))
                .All(x => !x.Character.IsAlive.Value))
            {
                // Once every enemy at a stakeholder slot is dead, the gimmick is extinct, so
                // IsActivating turns false and later deaths return early.
                IsExtinct = true;
            }

            // The indexer assignment adds the slot if it had no entry this turn.
            Results[targetDeckPosition] = true; // 成功判定に変更

            // 敵が死亡した時にカウントダウンを表示している場合は成功演出を実行する
            if (CountDowns.ContainsKey(targetDeckPosition))
            {
                BattleManager.StartCoroutine(CountDowns[targetDeckPosition].OnSuccess());
                // Removing the controller takes it out of DecrementCount's loop and settling pass,
                // so it gets no second animation; IsExecutingAnimation is not touched here.
                CountDowns.Remove(targetDeckPosition);
            }
        }

        public override void OnExtinct(StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // Marks the gimmick extinct and then shows the extinction slice-in on the player side,
            // carrying the attacker's ID and slot.
            IsExtinct = true;

            // スライスイン
            OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
        }

        /// <summary>
        /// [I]カウントダウンを成功極められるか
        /// </summary>
        public override bool CanExecuteSucceess => true;

        /// <summary>
        /// [I]敵のカウントダウンを成功させる
        /// </summary>
        /// <param name="countDown">成功させる敵</param>
        public override void SuccessCountDown(AbstractCharacterController countDown)
        {
            // Only enemies with an unresolved entry this turn are changed; players, slots without
            // an entry and slots already successful return as they are.
            if (countDown.PlayerType == PlayerType.Player) return;
            if (!Results.ContainsKey(countDown.Character.DeckPosition) || Results[countDown.Character.DeckPosition]) return;

            // No animation starts here; a running DecrementCount plays it on its next frame
            // because the animation flag is still false.
            Results[countDown.Character.DeckPosition] = true;
        }

        /// <summary>
        /// [I]カウントダウンを停止される
        /// </summary>
        /// <param name="countDown">停止させる敵</param>
        /// <param name="isForced">強制停止フラグ</param>
        public override void StopCountDown(AbstractCharacterController countDown, bool isForced)
        {
            // A stop is accepted only for an enemy with an unresolved result, and only while
            // RestTime is above zero, that is, from turn start until DecrementCount finishes.
            if (countDown.PlayerType == PlayerType.Player) return;

            if (!Results.ContainsKey(countDown.Character.DeckPosition) || Results[countDown.Character.DeckPosition]) return;

            // パラメータ値が減少した際のみギミック発動できるように条件追加
            if (RestTime <= 0f) return;

            // 停止制御管理を停止状態に設定
            if (StoppedCountDowns.ContainsKey(countDown.Character.DeckPosition))
            {
                // A stopped slot also counts as a success, so its text freezes and its success
                // animation plays while the other counters keep running.
                StoppedCountDowns[countDown.Character.DeckPosition] = true;
                // 成功判定に変更
                Results[countDown.Character.DeckPosition] = true;
            }
        }

        /// <summary>
        /// [I]MultiのターンチェンジでAが実行するギミック効果
        /// </summary>
        /// <param name="observer">IObserverデバック情報</param>
        /// <param name="cancel">中止パラメータ</param>
        /// <param name="playerType">実行PlayerType</param>
        /// <returns></returns>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, PlayerType playerType)
        {
            // Nothing happens here on a multiplayer turn change; the routine ends at once.
            yield break;
        }
    }
}
