/*
 * Runs a marking stage gimmick that pairs each living player with the enemy at the same deck
 * position. Depending on the master's effect type, it either counts down and then forces the
 * marked players to zero hit points, or copies the players' base attack and defense onto their
 * paired enemies. OnBattleStart and OnChangePalyerTurn work out which pairs still have both sides
 * alive, then run OnShowAsync for every pair in parallel; OnShowAsync spawns countdown markers,
 * rings and a line and stores them in three dictionaries. AttackStartAction hides and clears all
 * three, and Dead calls it when an enemy falls outside the attack phase. The dictionaries must be
 * emptied between showings, because OnShowAsync fills them with Add and a repeated key throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Marking {
    /// <summary>
    /// IsActivating and CanExecute are false unless the master's category is マーキング, but the
    /// turn-change and death handlers branch only on the effect type.
    /// </summary>
    public class GimmickMarking : AbstractStageGimmick {
        protected readonly BattleManager BattleManager;

        protected readonly StageGimmickMasterDto StageGimmickMaster;

        /// <summary>
        /// Countdown markers are keyed by side and deck position, so an enemy marker and a player
        /// marker can share a position; OnShowAsync fills this and only AttackStartAction empties
        /// it.
        /// </summary>
        private readonly Dictionary<Tuple<PlayerType, DeckPosition>, GimmickCountDownController> _countDowns = new Dictionary<Tuple<PlayerType, DeckPosition>, GimmickCountDownController>();
        private readonly Dictionary<Tuple<PlayerType, DeckPosition>, MarkingRingController> _rings = new Dictionary<Tuple<PlayerType, DeckPosition>, MarkingRingController>();
        /// <summary>
        /// Lines are keyed by the enemy's deck position alone, which is also the paired player's
        /// position because pairs are matched by position.
        /// </summary>
        private readonly Dictionary<DeckPosition, MarkingLineController> _lines = new Dictionary<DeckPosition, MarkingLineController>();

        private readonly bool _isTargetStageGimmick;
        /// <summary>
        /// Fixed at construction as the positions the master marks as Stakeholder that held a
        /// living player at that moment, so every later check filters it again by who is alive.
        /// </summary>
        private readonly DeckPosition[] _stakeholders;
        private readonly StageGimmickSpawner _stageGimmickSpawner;
        private readonly int _markingCountDownEffectId;
        private readonly int _markingLineEffectId;
        private readonly int _markingRingEffectId;
        /// <summary>
        /// The effect ids come from the master's effect rows with DetailId 1 to 4 (countdown, ring,
        /// skull, line); a missing row leaves its id at the int default of zero.
        /// </summary>
        private readonly int _deadEffectEffectId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stageGimmickMaster"></param>
        public GimmickMarking(StageGimmickMasterDto stageGimmickMaster) {
            // Both singletons are read here, and the stakeholder filter below reads the player
            // list at once, so BattleManager's players must already be set up when this gimmick is
            // built.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            _stageGimmickSpawner = SingletonMonoBehaviour<StageGimmickSpawner>.Instance;
            StageGimmickMaster = stageGimmickMaster;
            _isTargetStageGimmick = stageGimmickMaster.GimmickCategory == StageGimmickCategory.マーキング;
            _stakeholders = stageGimmickMaster.MemberTypes
                                              .Where(x => x.Value == StageGimmickMemberType.Stakeholder)
                                              .Select(x => x.Key)
                                              .Where(x => BattleManager.Players.Any(p => p.Character.DeckPosition == x && p.Character.IsAlive.Value))
                                              .ToArray();
            // Copied into a mutable counter that OnChangePalyerTurn decrements; the master's own
            // value stays as it was.
            ExecutionCount = stageGimmickMaster.ExecutionCount;

            // Tears down every spawned marking: countdowns and lines hide through coroutines
            // started together, rings hide synchronously, and all three dictionaries are cleared
            // so the next OnShowAsync can add the same keys again.
            AttackStartAction = () => {
                var coroutines = new List<IEnumerator>();
                if (_countDowns.Any()) {
                    coroutines.AddRange(_countDowns.Select(x => x.Value.OnHide()));
                    _countDowns.Clear();
                }

                if (_rings.Any()) {
                    _rings.ForEach(x => {
                        x.Value.OnHide();
                    });
                    _rings.Clear();
                }

                if (_lines.Any()) {
                    coroutines.AddRange(_lines.Select(x => x.Value.OnHide()));
                    _lines.Clear();
                }

                // コルーチンを実行する
                if (coroutines.Any()) BattleManager.StartCoroutineParallel(coroutines.ToArray());
            };

            // カウントダウン描画のエフェクト取得
            var countDownEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (countDownEffect != null)
                _markingCountDownEffectId = countDownEffect.EffectId;

            // リング描画のエフェクト取得
            var ringsEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (ringsEffect != null)
                _markingRingEffectId = ringsEffect.EffectId;

            // ドクロ演出のエフェクト取得
            var deadEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 3);
            if (deadEffect != null)
                _deadEffectEffectId = deadEffect.EffectId;

            // ライン描画のエフェクト取得
            var lineEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 4);
            if (lineEffect != null)
                _markingLineEffectId = lineEffect.EffectId;
        }

        public sealed override Action AttackStartAction { get; protected set; }
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType>
            AttackAddResultPredictAction { get; protected set; }

        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType>
            AttackResultAction { get; protected set; }

        /// <summary>
        /// 実行可能回数
        /// </summary>
        private int ExecutionCount { get; set; }

        /// <summary>
        /// 発動可能か
        /// </summary>
        public override bool IsActivating => 
            _isTargetStageGimmick &&
            !IsExtinct &&
            BattleManager.Enemies.Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value) &&
            BattleManager.Players.Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value);

        /// <summary>
        /// 奥義時の攻撃倍率用のステージギミックか
        /// </summary>
        /// <returns>trueなら奥義時の攻撃倍率用のステージギミック</returns>
        public override bool CanExecuteForSkillAttackCalculation => false;
        /// <summary>
        /// Neither skill-attack hook applies to marking, so both report false.
        /// </summary>
        public override bool CanExecuteForSkillAttackResult => false;

        /// <summary>
        /// 実行できるかどうかを返す
        /// </summary>
        /// <param name="deckPosition">当事者たちの中で攻撃するキャラクターのポジション</param>
        /// <returns>実行可能かどうか</returns>
        protected bool CanExecute(DeckPosition deckPosition) {
            // True only when the position is a stakeholder, the master's ExecutionCount is zero or
            // less, and a living stakeholder exists on both sides; it reads the master's count
            // rather than the decremented local counter, and does not look at IsExtinct.
            return _isTargetStageGimmick && _stakeholders.Contains(deckPosition)
                   && StageGimmickMaster.ExecutionCount <= 0
                   && BattleManager.Enemies.Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value)
                   && BattleManager.Players.Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value);
        }

        /// <summary>
        /// ダメージ算出で使用するシールド割合をデクリメント済みか
        /// </summary>
        /// <param name="targetDeckPosition">攻撃対象キャラクターの配置位置</param>
        /// <returns>デクリメント済みかどうか</returns>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition) {
            // Reports true for every target position.
            return true;
        }

        /// <summary>
        /// クエスト成功までのカウントダウン中か
        /// </summary>
        public override bool CanExecuteSucceess => false;

        /// <summary>
        /// バトル開始時実行
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnBattleStart() {
            // 「現在のプレイヤーのターン終了時にマーキングされた敵と自分のステータスを入れ替える」
            if (StageGimmickMaster.GimmickEffectType == StageGimmickEffectType.ステータスコピー) {
                // A position qualifies only if a living player and a living enemy both sit on it,
                // so a pair with one dead side gets no slice-in and no marking.
                var targetDeckPositions = _stakeholders
                                          .Where(x => BattleManager.Players.Any(p => p.Character.DeckPosition == x && p.Character.IsAlive.Value) &&
                                                      BattleManager.Enemies.Any(e => e.Character.DeckPosition == x && e.Character.IsAlive.Value))
                                          .ToArray();

                // ギミック名を敵の頭上に表示する
                for (int i = 0; i < targetDeckPositions.Length; i++) {
                    var index = i;
                    var stakeholder = BattleManager.Enemies.First(x => x.Character.DeckPosition == targetDeckPositions[index]);
                    OnExecutionGimmickSliceIn(PlayerType.Enemy, StageGimmickMaster.SliceTitle, stakeholder.Character.CharacterId, stakeholder.Character.DeckPosition, true);
                }
                // Runs OnShowAsync for every qualifying pair at once and waits for all of them;
                // with the empty error callback, an exception ends the wait without being passed
                // on.
                yield return Observable.WhenAll(
                                           targetDeckPositions
                                               .Select(x => Observable.FromCoroutine<Unit>((observer, cancel) => {
                                                   var player = BattleManager.Players.First(p => p.Character.DeckPosition == x);
                                                   var enemy = BattleManager.Enemies.First(e => e.Character.DeckPosition == x);
                                                   return OnShowAsync(observer, cancel, enemy, player);
                                               }))
                                       )
                                       .StartAsCoroutine(_ => { }, ex => { });
            }

            // Runs the turn-change logic with isBattleStart true, the only call in which the
            // status-copy branch copies stats; for the instant-death type it also shows the first
            // markings.
            yield return BattleManager.StartCoroutine(OnChangePalyerTurn(true, null));
        }

        /// <summary>
        /// プレイヤーターンチェンジ時
        /// </summary>
        /// <param name="isBattleStart">バトル開始かどうか</param>
        /// <param name="stageGimmickId">このメソッドを呼ばせているギミックID, nullの場合はこのクラス自体のギミックID</param>
        /// <returns></returns>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId) {
            // Recomputed on every turn change, so pairs where either side has died since the last
            // turn drop out of both the kill and the marking.
            var targetDeckPositions = _stakeholders
                                      .Where(x => BattleManager.Players.Any(p => p.Character.DeckPosition == x && p.Character.IsAlive.Value) &&
                                                  BattleManager.Enemies.Any(e => e.Character.DeckPosition == x && e.Character.IsAlive.Value))
                                      .ToArray();

            switch (StageGimmickMaster.GimmickEffectType) {
            // 「マーキングされたプレイヤーをカウントダウン終了時に強制的に戦闘不能にする」
            case StageGimmickEffectType.即死: {
                // Example with a master count of 3: while the turn count is 1 or less the markings
                // show 3; later turn changes bring the counter to 2, then 1, then 0, which
                // triggers the kill; the next one makes it -1.
                if (BattleManager.Turn.Count.Value > 1) ExecutionCount -= 1;

                // 実行権がないマーキングは処理をしない
                if (ExecutionCount < 0) {
                    // Once below zero the kill has already happened, so later turns neither show
                    // markings nor kill again.
                    yield break;
                }

                // カウントダウン終了
                if (ExecutionCount == 0) {
                    // ギミック名を敵の頭上に表示する
                    for (int i = 0; i < targetDeckPositions.Length; i++) {
                        var index = i;
                        var stakeholder = BattleManager.Enemies.First(x => x.Character.DeckPosition == targetDeckPositions[index]);
                        var targetPlayer = BattleManager.Players.First(x => x.Character.DeckPosition == targetDeckPositions[index]);
                        OnExecutionGimmickSliceIn(PlayerType.Enemy, StageGimmickMaster.SliceTitle, stakeholder.Character.CharacterId, stakeholder.Character.DeckPosition, true);
                        // ドクロ演出
                        _stageGimmickSpawner.SpawnEffect(_deadEffectEffectId, targetPlayer, Vector3.zero);
                    }

                    // 振動演出
                    SingletonMonoBehaviour<CameraController>.Instance.OnVerticalHorizontalFixedShake(CameraAnimation.ShakeType.OverKill);
                    // A short pause so the skull effects and the camera shake start before the
                    // players drop.
                    yield return BattleYielders.WaitForSeconds(0.2f);

                    // DEAD
                    for (int i = 0; i < targetDeckPositions.Length; i++) {
                        var index = i;
                        var targetPlayer = BattleManager.Players.First(x => x.Character.DeckPosition == targetDeckPositions[index]);
                        // The kill writes hit points and state directly instead of going through
                        // an attack; each pair's player is found by deck position.
                        targetPlayer.Character.HitPoint = 0;
                        // With no hit points left the player is dead, so its fall completes.
                        targetPlayer.Character.State.Value = CharacterState.死;
                        targetPlayer.CharacterMotion.Died(null, CharacterAttackType.その他, true);
                    }

                    // Holds the turn change for 2.5 seconds so the death motions can play out
                    // before play continues.
                    yield return BattleYielders.WaitForSeconds(2.5f);
                } else {
                    // While the countdown is still running, the marking is shown again for each
                    // pair with the updated count, all pairs in parallel.
                    yield return Observable.WhenAll(
                                               targetDeckPositions
                                                   .Select(x => Observable.FromCoroutine<Unit>((observer, cancel) => {
                                                       var player = BattleManager.Players.First(p => p.Character.DeckPosition == x);
                                                       var enemy = BattleManager.Enemies.First(e => e.Character.DeckPosition == x);
                                                       return OnShowAsync(observer, cancel, enemy, player);
                                                   }))
                                           )
                                           .StartAsCoroutine(_ => { }, ex => { });
                    // An extra pause after the markings finish, before the turn carries on.
                    yield return BattleYielders.WaitForSeconds(0.8f);
                }

                break;
            }

            // 「現在のプレイヤーのターン終了時にマーキングされた敵と自分のステータスを入れ替える」
            case StageGimmickEffectType.ステータスコピー: {
                // ステギ開始時にプレイヤーの攻撃力と防御力を代入しているので、それ以降は同期処理を行わない
                if (!isBattleStart) {
                    // Stats are copied only once, at battle start; later turn changes leave the
                    // enemies' values untouched.
                    yield break;
                }

                for (int i = 0; i < targetDeckPositions.Length; i++) {
                    var index = i;
                    var stakeholder = BattleManager.Enemies.First(x => x.Character.DeckPosition == targetDeckPositions[index]);
                    var targetPlayer = BattleManager.Players.First(x => x.Character.DeckPosition == targetDeckPositions[index]);
                    // Each paired enemy's current attack and defense are overwritten with the
                    // player's base values; Dead restores the enemy's own base values when it
                    // falls.
                    stakeholder.Character.AttackPower.Set(targetPlayer.Character.BaseAttackPower.Get());
                    stakeholder.Character.Defense.Set(targetPlayer.Character.BaseDefense.Get());
                }

                break;
            }
            }
        }


        /// <summary>
        /// エネメミーターン変更時の処理
        /// </summary>
        /// <param name="stageGimmickId">このメソッドを呼ばせているギミックID, nullの場合はこのクラス自体のギミックID</param>
        /// <returns></returns>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId = null) {
            // Nothing happens on the enemy's turn change for this gimmick.
            yield break;
        }

        /// <summary>
        /// Builds one pair's marking step by step: hidden countdowns, hidden rings, the enemy ring,
        /// the line, the player ring, then the countdowns with an animation chosen by effect type.
        /// Each object is spawned inactive and activated a frame or more later. Before each step
        /// the cancel token and Unity's destroyed-object check are tested; the early exits return
        /// without notifying the observer, while the late exit and the normal end send one value
        /// and complete.
        /// </summary>
        private IEnumerator OnShowAsync(IObserver<Unit> observer, CancellationToken cancel, AbstractCharacterController stakeholder, AbstractCharacterController targetPlayer) {
            // キャンセルリクエストが送られた場合は即終了
            if (cancel.IsCancellationRequested || !_stageGimmickSpawner) {
                yield break;
            }

            // マーキングのカウントダウン
            var enemyMark = _stageGimmickSpawner.SpawnMarkingCountDown(StageGimmickMaster.GimmickEffectType, _markingCountDownEffectId, stakeholder);
            // Add throws if this key is still present from an earlier showing, so
            // AttackStartAction must have cleared the dictionaries before this runs again.
            _countDowns.Add(Tuple.Create(PlayerType.Enemy, stakeholder.Character.DeckPosition), enemyMark);

            var playerMark = _stageGimmickSpawner.SpawnMarkingCountDown(StageGimmickMaster.GimmickEffectType, _markingCountDownEffectId, targetPlayer);
            _countDowns.Add(Tuple.Create(PlayerType.Player, targetPlayer.Character.DeckPosition), playerMark);
            // Both markers stay inactive until the ring and line sequence is finished.
            enemyMark.gameObject.SetActive(false);
            playerMark.gameObject.SetActive(false);

            // Only the player's marker shows the remaining count, taken from the counter as it
            // stands at this call.
            playerMark.UpdateCountText(ExecutionCount);

            // Waits one frame between spawning and the next step.
            yield return null;

            if (cancel.IsCancellationRequested || !_stageGimmickSpawner) {
                yield break;
            }

            var enemyRing = _stageGimmickSpawner.SpawnMarkingRing(StageGimmickMaster.GimmickEffectType, stakeholder, _markingRingEffectId);
            _rings.Add(Tuple.Create(PlayerType.Enemy, stakeholder.Character.DeckPosition), enemyRing);
            var playerRing = _stageGimmickSpawner.SpawnMarkingRing(StageGimmickMaster.GimmickEffectType, targetPlayer, _markingRingEffectId);
            _rings.Add(Tuple.Create(PlayerType.Player, targetPlayer.Character.DeckPosition), playerRing);
            enemyRing.gameObject.SetActive(false);
            playerRing.gameObject.SetActive(false);

            yield return null;

            // キャンセルリクエストが送られた場合は即終了
            if (cancel.IsCancellationRequested || !enemyRing) {
                yield break;
            }

            // The enemy ring appears first and stays alone for one second before the line is drawn
            // toward the player.
            enemyRing.gameObject.SetActive(true);
            yield return BattleYielders.WaitForSeconds(1f);

            if (cancel.IsCancellationRequested || !_stageGimmickSpawner) {
                yield break;
            }

            // マーキング範囲の表示
            var line = _stageGimmickSpawner.SpawnMarkingLine(stakeholder, targetPlayer, _markingLineEffectId);
            // Stored under the enemy's position so AttackStartAction can hide it later.
            _lines.Add(stakeholder.Character.DeckPosition, line);
            line.gameObject.SetActive(false);

            yield return null;
            // キャンセルリクエストが送られた場合は即終了
            if (cancel.IsCancellationRequested || !line) {
                yield break;
            }

            line.gameObject.SetActive(true);
            yield return BattleYielders.WaitForSeconds(0.1f);

            // キャンセルリクエストが送られた場合は即終了
            if (cancel.IsCancellationRequested || !playerRing) {
                yield break;
            }

            playerRing.gameObject.SetActive(true);
            // Waits for the line's own show coroutine to finish before the countdowns are
            // revealed.
            yield return BattleManager.StartCoroutine(line.OnShow());

            // 確保しているオブジェクトは存在するか、マーキングが生きているかを確認する。
            if (cancel.IsCancellationRequested || !_stageGimmickSpawner || !enemyMark || !playerMark) {
                // Completing the observer here lets the caller's parallel wait finish even when
                // the run was cancelled or a marker was destroyed.
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                yield break;
            }

            enemyMark.gameObject.SetActive(true);
            playerMark.gameObject.SetActive(true);
            // Instant death plays both marker shows together with a reverse animation on the
            // player's marker; status copy plays a skull on the player first, then both marker
            // shows.
            switch (StageGimmickMaster.GimmickEffectType) {
            // 「マーキングされたプレイヤーをカウントダウン終了時に強制的に戦闘不能にする」
            case StageGimmickEffectType.即死: {
                yield return Observable.WhenAll(
                                           Observable.FromCoroutine<Unit>((o, c) => enemyMark.OnShowAsync(o, c)),
                                           Observable.FromCoroutine<Unit>((o, c) => playerMark.OnShowAsync(o, c)),
                                           Observable.FromCoroutine<Unit>((o, c) => playerMark.OnReverseAsync(o, c))
                                       )
                                       .StartAsCoroutine(_ => { }, ex => { });
                break;
            }

            case StageGimmickEffectType.ステータスコピー: {
                // ドクロ演出
                _stageGimmickSpawner.SpawnEffect(_deadEffectEffectId, targetPlayer, Vector3.zero);
                // Gives the skull effect 0.4 seconds before the markers animate.
                yield return BattleYielders.WaitForSeconds(0.4f);
                yield return Observable.WhenAll(
                                           Observable.FromCoroutine<Unit>((o, c) => enemyMark.OnShowAsync(o, c)),
                                           Observable.FromCoroutine<Unit>((o, c) => playerMark.OnShowAsync(o, c))
                                       )
                                       .StartAsCoroutine(_ => { }, ex => { });
                yield return BattleYielders.WaitForSeconds(1f);

                break;
            }
            }
            // A final short pause; then one Unit is emitted and the observer completes, which is
            // what the caller's WhenAll waits for.
            yield return BattleYielders.WaitForSeconds(0.2f);

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// キャラクターが死亡した時に呼ぶ処理
        /// </summary>
        /// <param name="attackerCharacterId">攻撃キャラのCharacterId</param>
        /// <param name="attackerDeckPosition">攻撃キャラのDeckPosition</param>
        /// <param name="targetDeckPosition">死亡したキャラのDeckPosition</param>
        /// <param name="targetType">被ダメージキャラが敵かどうか</param>
        /// <param name="isMine">自分のスキル奥義か</param>
        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, PlayerType targetType, bool isMine) {
            // Only enemy deaths matter here. A dying stakeholder enemy has its attack and defense
            // reset to its own base values, and outside the attack phase the markings are also
            // torn down first.
            switch (StageGimmickMaster.GimmickEffectType) {
            // 「現在のプレイヤーのターン終了時にマーキングされた敵と自分のステータスを入れ替える」
            case StageGimmickEffectType.ステータスコピー: {
                // プレイヤーの死亡は対象外
                if (targetType == PlayerType.Player) {
                    break;
                }

                // During an attack the markings stay in place, and only the fallen enemy's copied
                // stats are undone.
                if (BattleManager.Turn.IsAttackStart) {
                    if (!_stakeholders.Contains(targetDeckPosition)) break;
                    var stakeholder = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == targetDeckPosition);
                    if (stakeholder == null) break;
                    stakeholder.Character.AttackPower.Set(stakeholder.Character.BaseAttackPower.Get());
                    stakeholder.Character.Defense.Set(stakeholder.Character.BaseDefense.Get());
                }
                else {
                    if (!_stakeholders.Contains(targetDeckPosition) || IsExtinct) {
                        break;
                    }

                    // Removes the markings of every pair, not just the fallen enemy's, because
                    // AttackStartAction clears all three dictionaries.
                    AttackStartAction?.Invoke();
                    if (!_stakeholders.Contains(targetDeckPosition)) break;
                    var stakeholder = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == targetDeckPosition);
                    if (stakeholder == null) break;
                    stakeholder.Character.AttackPower.Set(stakeholder.Character.BaseAttackPower.Get());
                    stakeholder.Character.Defense.Set(stakeholder.Character.BaseDefense.Get());
                }

                break;
            }

            case StageGimmickEffectType.即死:
                // プレイヤーのターンはステギ動かない
                if (targetType == PlayerType.Player || BattleManager.Turn.IsAttackStart || !IsActivating || IsExtinct) {
                    // A player's death, a death during an attack, an inactive gimmick or an
                    // extinct one leaves the markers in place.
                    return;
                }

                // Any other enemy death hides every marking; the countdown value itself is not
                // changed.
                AttackStartAction?.Invoke();
                break;
            }
        }

        /// <summary>
        /// ステージギミック消失
        /// </summary>
        /// <param name="stageGimmickCategory"></param>
        /// <param name="attackCharacterId"> </param>
        /// <param name="deckPosition"> </param>
        /// <param name="isMine"> </param>
        public override void OnExtinct(StageGimmickCategory stageGimmickCategory, int? attackCharacterId = null, DeckPosition? deckPosition = null, bool isMine = true) {
            // Once extinct, IsActivating turns false and Dead stops tearing down markings; the
            // turn-change countdown does not read this flag.
            IsExtinct = true;

            // The extinction slice-in is shown on the player side and carries the attacker's id
            // and position when they are given.
            OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
        }

        /// <summary>
        /// No per-side turn-change work is done; the routine ends at once.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, PlayerType playerType) {
            yield break;
        }
    }
}
