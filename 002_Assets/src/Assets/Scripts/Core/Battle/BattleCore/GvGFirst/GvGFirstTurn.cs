/*
 * Keeps a GvG first-round raid battle in step with the other players in the room while this client
 * plays its own turns. Enemy hit points reported by other players are queued. While this player
 * waits idle on its own turn, LateUpdate flushes them about every five seconds; during an attack
 * only their slice-in banners are queued. When the server accepts this player's turn,
 * OnSuccessTurnResult runs UpdateEnemyStatus. That routine either ends the battle or applies the
 * server's enemy hit points, plays the queued banners and deferred all-party skills, broadcasts
 * the new hit points and finally calls back. A raid timestamp shared by these paths makes a peer
 * report that is older than the state already applied be discarded.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using Assets.Scripts.Components.Common;
    using Assets.Scripts.Core.Battle.BattleCore.Skills;
    using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
    using Assets.Scripts.Core.Battle.BattleCore.Yielder;
    using Assets.Scripts.Core.Utility;
    using Assets.Scripts.EnumValues;
    using Assets.Scripts.Extensions;
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle.Const;
    using Burst.Shared.Dto.Battle.Core;
    using Burst.Shared.Dto.GvG;

    /// <summary>
    /// GvGファーストラウンドのターン制御
    /// </summary>
    public partial class GvGFirstTurn : Turn
    {
        #region - 定数 -

        /// <summary>
        /// Maximum number of queued attack banners from other players shown after this player's
        /// turn; extra ones are discarded, e.g. with five queued, three chosen at random play and
        /// all five are cleared.
        /// </summary>
        private const int ShowSliceInCount = 3;

        #endregion - 定数 -

        #region - 列挙型 -

        /// <summary>
        /// Kind of hit point change found for one enemy, chosen by comparing its local and reported
        /// hit points; it selects the motion, sound and wait in ExecuteResultAnimationAsync.
        /// </summary>
        private enum AnimationTypes
        {
            Damage = 1,
            Died = 2,
            Heal = 3,
            Revive = 4,
        }

        #endregion - 列挙型 -

        #region - フィールド -

        /// <summary>
        /// All-party skill effects received while the player is attacking or it is not the player's
        /// turn; UpdateEnemyStatus plays them at the end of the turn update.
        /// </summary>
        private readonly List<IEnumerator> _allPartySkillExecutionRoutines = new List<IEnumerator>();
        /// <summary>
        /// Full hit point updates from other players received while the player is idle on its own
        /// turn; LateUpdate runs them in arrival order.
        /// </summary>
        private readonly List<IEnumerator> _enemyHitPointResultRoutines = new List<IEnumerator>();
        /// <summary>
        /// Banner-only coroutines for other players' attacks received while this player is
        /// attacking or waiting; UpdateEnemyStatus shows a random few of them.
        /// </summary>
        private readonly List<IEnumerator> _attackSliceInRoutines = new List<IEnumerator>();
        /// <summary>
        /// True while LateUpdate's flush is running, so the timer does not advance and a second
        /// flush is not started over it.
        /// </summary>
        private bool _isUpdatingPlayerTurnResults;
        /// <summary>
        /// Seconds accumulated since the last flush check; reset to zero on an empty check or when
        /// a flush finishes.
        /// </summary>
        private float _updatePlayerTurnResult;
        /// <summary>
        /// Raid timestamp of the enemy state last applied; peer reports older than it are dropped
        /// after their banner plays.
        /// </summary>
        private long _raidTimeStatmp;

        #endregion - フィールド -

        #region - コンストラクタ&デストラクタ -

        /// <summary>
        /// ターンカウント指定
        /// </summary>
        public GvGFirstTurn(int turnCount) : base(turnCount)
        {
            // Starts from the timestamp of the loaded battle data, so reports older than that data
            // are ignored.
            this._raidTimeStatmp = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.RaidTimeStamp;
        }

        #endregion - コンストラクタ&デストラクタ -

        #region - 公開メソッド -

        /// <summary>
        /// ターン処理開始
        /// </summary>
        public override void Init(bool isPlayer, bool isShowCutIn, bool isBattleStart, bool isRestart, System.Action completeAction = null)
        {
            // Marks the turn as changing before any branch runs; a winning UpdateEnemyStatus
            // clears it.
            this.IsChanging.Value = true;

            if (isPlayer)
            {
                // On the player's turn the base initialisation runs at once and no result is sent.
                base.Init(true, isShowCutIn, isBattleStart, isRestart, completeAction);
            }
            else
            {
                if (isRestart)
                {
                    // A restart on the enemy side skips sending the turn result and starts the
                    // enemy turn directly.
                    base.Init(false, isShowCutIn, isBattleStart, true, completeAction);
                }
                else
                {
                    // Otherwise the result of the player's turn is sent first, and the enemy turn
                    // only starts once its callback runs, so base initialisation waits on that
                    // round trip.
                    this.SendTurnResult(() =>
                    {
                        base.Init(false, isShowCutIn, isBattleStart, false, completeAction);
                    }, false);
                }
            }
        }

        public override void LateUpdate()
        {
            // The flush only runs while the player's turn is idle, the same condition under which
            // ReceiveRaidEnemyTurnResult queues full updates.
            if (this.IsPlayer.Value && !this.IsAttackStart && !this._isUpdatingPlayerTurnResults)
            {
                this._updatePlayerTurnResult += Time.deltaTime;

                // Example: at 60 frames per second the timer passes five seconds after about 301
                // frames, and the queue is then either flushed or the timer restarts.
                if (this._updatePlayerTurnResult > 5F)
                {
                    if (this._enemyHitPointResultRoutines.Any())
                    {
                        // The first routine raises the flag and the last lowers it, so the whole
                        // sequence counts as one flush.
                        var routines = new List<IEnumerator>
                        {
                            this.BattleManager.ConvertToCoroutine(() => { this._isUpdatingPlayerTurnResults = true; })
                        };

                        // Only the routines present now are removed afterwards; e.g. with three
                        // queued at flush time and one arriving during it, that one is left at
                        // index zero for the next flush.
                        var flushedCount = this._enemyHitPointResultRoutines.Count;
                        routines.AddRange(this._enemyHitPointResultRoutines);
                        routines.Add(this.BattleManager.ConvertToCoroutine(() =>
                        {
                            this._isUpdatingPlayerTurnResults = false;
                            this._updatePlayerTurnResult = 0F;
                            // The timer restarts and the flushed routines leave the queue only
                            // when they have finished.
                            this._enemyHitPointResultRoutines.RemoveRange(0, flushedCount);
                        }));

                        this.BattleManager.StartCoroutineContinue(routines);
                    }
                    else
                    {
                        // Nothing to flush, so the next check comes five seconds later.
                        this._updatePlayerTurnResult = 0F;
                    }
                }
            }

            base.LateUpdate();
        }

        /// <summary>
        /// レイド全体スキル実行演出追加
        /// </summary>
        /// <param name="roomUser">ルームユーザー</param>
        /// <param name="skillMaster">攻撃側スキル</param>
        /// <param name="canExecute">スキル実行できるかどうか</param>
        public override void AddAllPartySkillExecution(GvGFirstRoundRoomUserDto roomUser, BattleSkillMasterDto skillMaster, bool canExecute)
        {
            // Targets are the player-side characters the skill accepts, and Fire receives
            // canExecute together with them.
            var skill = SkillEffectFactory.CreateInstance(skillMaster);
            var skillTargets = this.BattleManager.Players.Where(x => skill.CanTarget(x)).ToArray();
            var skillEffects = skill.Fire(skillTargets, canExecute);

            // The banner is shown for every skill, all-party or not; a leader id of zero or below
            // passes null.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(
                BattleConstBase.PlayerType.Player,
                roomUser.UserName + "が",
                skillMaster.Name + "を発動",
                roomUser.LeaderCharacterId <= 0 ? (int?)null : roomUser.LeaderCharacterId);

            // Skills that are not all-party stop after the banner and write no raid log.
            if (!skillMaster.IsAllParty)
            {
                return;
            }

            // While the player is idle on its own turn the effects spawn at once; otherwise they
            // are wrapped with two waits of 1.5 seconds and held for the end of the turn update.
            if (this.IsPlayer.Value && !this.IsAttackStart)
            {
                for (var i = 0; i < skillEffects.Length; i++)
                {
                    skillEffects[i].SpawnEffectAction();
                }
            }
            else
            {
                this._allPartySkillExecutionRoutines.Add(this.BattleManager.ConvertToCoroutine(
                    () =>
                    {
                        for (var i = 0; i < skillEffects.Length; i++)
                        {
                            skillEffects[i].SpawnEffectAction();
                        }
                    },
                    BattleYielders.WaitForSeconds(1.5f),
                    BattleYielders.WaitForSeconds(1.5f)));
            }

            // The log entry is written when the skill is received, even if its effect plays later.
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateRaidLogSkill(roomUser.UserName, skillMaster.Name, skillMaster.Description);
        }

        /// <summary>
        /// Broadcasts this client's enemy hit points, keyed by deck position, with the pending raid
        /// log and the current raid timestamp, then empties the log so the next broadcast carries
        /// only new entries. Deck positions must be unique, as ToDictionary throws on a duplicate
        /// key.
        /// </summary>
        public void SendEnemyTurnResult()
        {
            var enemyHitPoint = SingletonMonoBehaviour<BattleManager>.Instance.Enemies.ToDictionary(x => x.Character.DeckPosition, y => y.Character.HitPoint);
            SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Events.SendEnemyTurnResult(enemyHitPoint, SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.GetRaidLogList(), this._raidTimeStatmp);
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.ClearRaidLogList();
        }

        /// <summary>
        /// Handles another player's reported enemy hit points and writes the peer's log lines and
        /// an attack log entry at once, whatever the turn state.
        /// </summary>
        public override void ReceiveRaidEnemyTurnResult(
            int leaderCharacterId,
            string userName,
            Dictionary<DeckPosition, int> playerTurnResult,
            List<string> playerLogList,
            long raidTimeStamp)
        {
            if (this.IsPlayer.Value && !this.IsAttackStart)
            {
                // While this player is idle on its own turn, the full update is queued for
                // LateUpdate to apply.
                this._enemyHitPointResultRoutines.Add(this.UpdateEnemyTurnResult(leaderCharacterId, userName, playerTurnResult, raidTimeStamp));
            }
            else
            {
                // Otherwise only the banner is queued, and the reported hit points are not applied
                // on this path.
                this._attackSliceInRoutines.Add(this.BattleManager.ConvertToCoroutine(
                    () =>
                    {
                        SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(
                            BattleConstBase.PlayerType.Player,
                            $"{userName}の攻撃",
                            null,
                            leaderCharacterId);
                    },
                    null,
                    BattleYielders.WaitForSeconds(1.5F)));
            }

            for (var i = 0; i < playerLogList.Count; i++)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateRaidLogFree(userName, playerLogList[i]);
            }

            // The attack amount is measured against local hit points before any queued update
            // applies them; e.g. local 1000 and 500 reported as 800 and 500 give offsets -200 and
            // 0, logged as 200.
            var offsetHitPoint = new Dictionary<DeckPosition, int>();

            foreach (var deckPosition in playerTurnResult.Keys)
            {
                var enemyCharacterController = this.BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);

                // Positions with no local enemy are left out of both the sum and the log
                // condition.
                if (enemyCharacterController == null)
                {
                    continue;
                }

                offsetHitPoint.Add(deckPosition, playerTurnResult[deckPosition] - enemyCharacterController.Character.HitPoint);
            }

            // Any matching position logs an entry, so a report equal to the local state logs an
            // attack of zero.
            if (offsetHitPoint.Any())
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateRaidLogAttack(userName, -offsetHitPoint.Sum(x => x.Value));
            }
        }

        #endregion - 公開メソッド -

        #region - 非公開メソッド -

        /// <summary>
        /// Applies one peer report: it shows the banner and waits 1.5 seconds, then drops the
        /// report if newer state was applied meanwhile. Otherwise it writes each changed enemy's
        /// hit points and state and plays all their animations together.
        /// </summary>
        private IEnumerator UpdateEnemyTurnResult(int leaderCharacterId, string userName, Dictionary<DeckPosition, int> playerTurnResult, long raidTimeStamp)
        {
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(
                BattleConstBase.PlayerType.Player,
                $"{userName}の攻撃",
                null,
                leaderCharacterId);
            yield return BattleYielders.WaitForSeconds(1.5F);

            // The check runs after the wait, so it also sees timestamps set by other routines
            // during the banner; an equal timestamp is still applied.
            if (this._raidTimeStatmp > raidTimeStamp)
            {
                yield break;
            }

            var offsetHitPoints = new Dictionary<DeckPosition, int>();
            var animationTypess = new Dictionary<DeckPosition, AnimationTypes>();

            foreach (var deckPosition in playerTurnResult.Keys)
            {
                var enemyCharacterController = this.BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);

                if (enemyCharacterController == null)
                {
                    continue;
                }

                // Unchanged enemies get no animation and no entry.
                if (enemyCharacterController.Character.HitPoint == playerTurnResult[deckPosition])
                {
                    continue;
                }

                var offsetHitPoint = playerTurnResult[deckPosition] - enemyCharacterController.Character.HitPoint;

                // Death is tested before damage and revival before heal, so crossing zero decides
                // the type; e.g. 300 reported as 0 gives offset -300 and Died, and 0 reported as
                // 150 gives Revive, not Heal.
                if (enemyCharacterController.Character.HitPoint > 0 && playerTurnResult[deckPosition] <= 0)
                {
                    // A peer-reported kill feeds the enemy-side limit gauge with the negative
                    // offset here; the server path in UpdateEnemyStatus sets the gauge from the
                    // server value instead.
                    this.BattleManager.Battle.LimitGimmick.IncrementCurrentGaugeValue(offsetHitPoint, BattleConstBase.PlayerType.Enemy, false);
                    // A plain, non-critical, non-miss hit record carrying only the offset is built
                    // so the damage number can be shown; its constructor arguments are fixed
                    // values.
                    var attackResult = new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1)
                    {
                        IsCritical = false,
                        IsMiss = false,
                        IsOverKill = false,
                        ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                        EffectPoint = offsetHitPoint
                    };
                    enemyCharacterController.CharacterMotion.ShowDamagePoint(attackResult);
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    enemyCharacterController.Character.State.Value = BattleConstBase.CharacterState.死;
                    enemyCharacterController.Character.DeadCount += 1;

                    // When the current target dies, a new target is requested.
                    if (SingletonMonoBehaviour<BattleManager>.Instance.TargetDeckPosition.Value == deckPosition)
                    {
                        SingletonMonoBehaviour<BattleManager>.Instance.TrySetTargetDeckPosition();
                    }

                    animationTypess.Add(deckPosition, AnimationTypes.Died);
                }
                else if (enemyCharacterController.Character.HitPoint <= 0 && playerTurnResult[deckPosition] > 0)
                {
                    // A revived enemy gets its hit points and normal state now; OnRevive itself
                    // plays later in the animation batch.
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    enemyCharacterController.Character.State.Value = BattleConstBase.CharacterState.通常;
                    animationTypess.Add(deckPosition, AnimationTypes.Revive);
                }
                else if (offsetHitPoint < 0)
                {
                    var attackResult = new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1)
                    {
                        IsCritical = false,
                        IsMiss = false,
                        IsOverKill = false,
                        ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                        EffectPoint = offsetHitPoint
                    };
                    enemyCharacterController.CharacterMotion.ShowDamagePoint(attackResult);
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    animationTypess.Add(deckPosition, AnimationTypes.Damage);
                }
                else if (offsetHitPoint > 0)
                {
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    animationTypess.Add(deckPosition, AnimationTypes.Heal);
                }
                else
                {
                    continue;
                }

                offsetHitPoints.Add(deckPosition, offsetHitPoint);
            }

            // The timestamp advances even when nothing changed, so older reports queued behind
            // this one are dropped.
            this._raidTimeStatmp = raidTimeStamp;

            if (offsetHitPoints.Any())
            {
                // Hit points are already written; each animation runs as its own observable, and
                // the routine resumes only when all of them have signalled completion.
                yield return offsetHitPoints
                    .Select(x => Observable.FromCoroutine<Unit>(observer => this.ExecuteResultAnimationAsync(observer, x.Key, animationTypess[x.Key], x.Value)))
                    .WhenAll()
                    .StartAsCoroutine();
            }
        }

        /// <summary>
        /// Starts the enemy update coroutine and, without waiting for it, updates the ranking and
        /// broadcasts this player's HolyPoint from the result.
        /// </summary>
        public void OnSuccessTurnResult(GvGFirstRoundBattleTurnResultDto result, System.Action complete)
        {
            this.BattleManager.StartCoroutine(this.UpdateEnemyStatus(result, complete));

            SingletonMonoBehaviour<UIRootManager>.Instance.OnRaidRankingOrder(SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid, result.HolyPoint);
            SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Events.SendPlayerAttackPoint(
                SingletonMonoBehaviour<BattleDataHolder>.Instance.Uid,
                result.HolyPoint);
        }

        /// <summary>
        /// Runs after the server accepts the turn. It ends the battle for time-up or win results.
        /// Otherwise it shows the queued attack banners, applies and broadcasts the server's enemy
        /// hit points and plays their animations. It then syncs the limit gauge, resets the
        /// per-turn counters, plays the deferred all-party skills and calls complete.
        /// </summary>
        private IEnumerator UpdateEnemyStatus(GvGFirstRoundBattleTurnResultDto result, System.Action complete)
        {
            // The continued cases are checked first, so a continued result that is both time-up
            // and win gets the time-up notice.
            if (result.IsContinued && result.IsTimeUp)
            {
                NoticeManager.Instance.CreateNoticeShort(
                    "コンティニュー失敗",
                    $"時間内に討伐出来なかったので、{System.Environment.NewLine}終了致しました。",
                    "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                        BgmController.Play(BGM.聖戦ホームテーマ);
                    });
                // Every end-of-battle branch stops here. The complete callback is never invoked
                // for them; only a win ends the turn change, so the battle judges it.
                yield break;
            }
            else if (result.IsContinued && result.IsWin)
            {
                NoticeManager.Instance.CreateNoticeShort(
                    "コンティニュー失敗",
                    $"時間内に討伐することが出来ました。",
                    "OK",
                    () =>
                    {
                        var quest = SingletonMonoBehaviour<BattleManager>.Instance.Quest;
                        var param = quest.CreateQuestResultParameter();
                        quest.OnLoadResult(param);
                    });
                yield break;
            }
            else if (result.IsTimeUp)
            {
                NoticeManager.Instance.CreateNoticeShort(
                    "攻略失敗",
                    $"時間内に討伐出来なかったので、{System.Environment.NewLine}終了致しました。",
                    "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                        BgmController.Play(BGM.聖戦ホームテーマ);
                    });
                yield break;
            }
            else if (result.IsWin)
            {
                // On a win every living enemy is set dead at once; their death motion starts 0.35
                // seconds after the hit motion.
                var enemies = this.BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();

                for (var i = 0; i < enemies.Length; i++)
                {
                    enemies[i].Character.HitPoint = 0;
                    enemies[i].Character.State.Value = BattleConstBase.CharacterState.死;
                    enemies[i].CharacterMotion.DamageBackward();
                }

                yield return BattleYielders.WaitForSeconds(0.35F);
                enemies.ForEach(x => x.CharacterMotion.Died());
                this.IsChanging.Value = false;
                yield break;
            }

            // Banners play before the hit point changes, then all queued banners are cleared,
            // whether shown or not.
            if (this._attackSliceInRoutines.Any())
            {
                // Shuffle then Take picks up to three at random; with fewer queued, all of them
                // play.
                yield return this.BattleManager.StartCoroutineContinue(this._attackSliceInRoutines.Shuffle().Take(ShowSliceInCount));
                this._attackSliceInRoutines.Clear();
            }

            var enemyHitPoint = new Dictionary<DeckPosition, int>();
            var animationTypess = new Dictionary<DeckPosition, AnimationTypes>();

            for (var i = 0; i < this.BattleManager.Enemies.Length; i++)
            {
                var deckPosition = this.BattleManager.Enemies[i].Character.DeckPosition;
                // Enemies missing from the server result keep their local values.
                var enemyHpAndRevival = result.Enemies.FirstOrDefault(x => x.DeckPosition == deckPosition);

                if (enemyHpAndRevival == null)
                {
                    continue;
                }

                if (this.BattleManager.Enemies[i].Character.HitPoint == enemyHpAndRevival.HitPoint)
                {
                    continue;
                }

                // Same classification as in UpdateEnemyTurnResult; e.g. 500 reported as 320 gives
                // offset -180 and Damage.
                var offsetHitPoint = enemyHpAndRevival.HitPoint - this.BattleManager.Enemies[i].Character.HitPoint;

                if (this.BattleManager.Enemies[i].Character.HitPoint > 0 && enemyHpAndRevival.HitPoint <= 0)
                {
                    var attackResult = new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1)
                    {
                        IsCritical = false,
                        IsMiss = false,
                        IsOverKill = false,
                        ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                        EffectPoint = offsetHitPoint
                    };
                    this.BattleManager.Enemies[i].CharacterMotion.ShowDamagePoint(attackResult);
                    this.BattleManager.Enemies[i].Character.HitPoint = enemyHpAndRevival.HitPoint;
                    this.BattleManager.Enemies[i].Character.State.Value = BattleConstBase.CharacterState.死;
                    this.BattleManager.Enemies[i].Character.DeadCount += 1;

                    if (SingletonMonoBehaviour<BattleManager>.Instance.TargetDeckPosition.Value == deckPosition)
                    {
                        SingletonMonoBehaviour<BattleManager>.Instance.TrySetTargetDeckPosition();
                    }

                    animationTypess.Add(deckPosition, AnimationTypes.Died);
                }
                else if (this.BattleManager.Enemies[i].Character.HitPoint <= 0 && enemyHpAndRevival.HitPoint > 0)
                {
                    this.BattleManager.Enemies[i].Character.HitPoint = enemyHpAndRevival.HitPoint;
                    this.BattleManager.Enemies[i].Character.State.Value = BattleConstBase.CharacterState.通常;
                    animationTypess.Add(deckPosition, AnimationTypes.Revive);
                }
                else if (offsetHitPoint < 0)
                {
                    var attackResult = new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1)
                    {
                        IsCritical = false,
                        IsMiss = false,
                        IsOverKill = false,
                        ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                        EffectPoint = offsetHitPoint
                    };
                    this.BattleManager.Enemies[i].CharacterMotion.ShowDamagePoint(attackResult);
                    this.BattleManager.Enemies[i].Character.HitPoint = enemyHpAndRevival.HitPoint;
                    animationTypess.Add(deckPosition, AnimationTypes.Damage);
                }
                else if (offsetHitPoint > 0)
                {
                    this.BattleManager.Enemies[i].Character.HitPoint = enemyHpAndRevival.HitPoint;
                    animationTypess.Add(deckPosition, AnimationTypes.Heal);
                }
                else
                {
                    continue;
                }

                enemyHitPoint.Add(deckPosition, offsetHitPoint);
            }

            // The server timestamp replaces the local one, so any peer report older than this
            // result is dropped when its routine runs.
            this._raidTimeStatmp = result.RaidTimeStatmp;

            // The broadcast comes after the hit points are written, so peers receive the server
            // values and the raid log gathered since the last send.
            this.SendEnemyTurnResult();

            if (enemyHitPoint.Any())
            {
                yield return enemyHitPoint
                    .Select(x => Observable.FromCoroutine<Unit>(observer => this.ExecuteResultAnimationAsync(observer, x.Key, animationTypess[x.Key], x.Value)))
                    .WhenAll()
                    .StartAsCoroutine();
            }

            // The gauge is taken from the server when present; the per-turn damage total is reset
            // either way.
            if (result.LimitGauge != null)
            {
                this.BattleManager.Battle.LimitGimmick.SetCurrentGaugeValue(
                    result.LimitGauge.ModeType,
                    result.LimitGauge.CurrentGaugeValue,
                    BattleConstBase.PlayerType.Enemy);
            }

            this.BattleManager.Battle.LimitGimmick.ResetAddTotalDamageForTurn();
            // Waits frame by frame while every character is dead, its parent object is inactive
            // and no death action is running.
            while (this.BattleManager.AllCharacterControllers.All(x => !x.Character.IsAlive.Value && !x.transform.parent.gameObject.activeSelf && !x.IsDeadAction))
            {
                yield return null;
            }

            // The per-turn addition and revival counters are cleared only after the animations,
            // which decrement RevivalCount on revive.
            this.BattleManager.AllCharacterControllers.ForEach(x => x.Character.CurrentAddHitPoint = 0);
            this.BattleManager.AllCharacterControllers.ForEach(x => x.Character.RevivalCount = 0);

            // All-party skill effects deferred during the turn play last, in the order they were
            // received. A skill that arrives while they play stays queued for the next playback.
            if (this._allPartySkillExecutionRoutines.Any())
            {
                var executedCount = this._allPartySkillExecutionRoutines.Count;
                yield return this.BattleManager.StartCoroutineContinue(this._allPartySkillExecutionRoutines.ToArray());
                this._allPartySkillExecutionRoutines.RemoveRange(0, executedCount);
            }

            // Callers resume only after every step above, including the deferred skill playback.
            if (complete != null)
            {
                complete();
            }
        }

        #region アニメーション再生関連

        /// <summary>
        /// Plays one enemy's result animation, then signals the observer, which lets the WhenAll in
        /// the callers finish. Durations are 0.35 seconds for Damage, 2.35 for Died and 1.2 for
        /// Heal and Revive.
        /// </summary>
        private IEnumerator ExecuteResultAnimationAsync(IObserver<Unit> observer, DeckPosition deckPosition, AnimationTypes animationType, int offsetHitPoint)
        {
            // First throws if no enemy holds the position; callers only pass positions found among
            // the enemies.
            var enemy = this.BattleManager.Enemies.First(x => x.Character.DeckPosition == deckPosition);

            switch (animationType)
            {
                case AnimationTypes.Damage:
                    enemy.CharacterMotion.DamageBackward();
                    yield return BattleYielders.WaitForSeconds(0.35F);
                    break;

                case AnimationTypes.Died:
                    enemy.CharacterMotion.DamageBackward();
                    yield return BattleYielders.WaitForSeconds(0.35F);
                    enemy.CharacterMotion.Died();
                    yield return BattleYielders.WaitForSeconds(2F);
                    break;

                case AnimationTypes.Heal:
                    var healPointController = SingletonMonoBehaviour<DamagePointSpawner>.Instance.SpawnHealPoint(enemy);
                    // Errors from the popup still run its hide callback so the popup is cleaned
                    // up; normal values are ignored.
                    healPointController.ShowHideAsync(offsetHitPoint).Subscribe(_ => { }, ex => healPointController.HideCompleteAction?.Invoke());
                    SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnHeal(enemy.BasePosition);
                    yield return BattleYielders.WaitForSeconds(0.2F);
                    SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayHealSe();
                    yield return BattleYielders.WaitForSeconds(1F);
                    break;

                case AnimationTypes.Revive:
                    enemy.OnRevive(false);
                    // Revival lowers RevivalCount, which UpdateEnemyStatus resets to zero after
                    // the turn.
                    enemy.Character.RevivalCount -= 1;
                    SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnHeal(enemy.BasePosition);
                    yield return BattleYielders.WaitForSeconds(0.2F);
                    SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayHealSe();
                    yield return BattleYielders.WaitForSeconds(1F);
                    break;
            }

            // Both calls are needed: OnNext supplies the value, and WhenAll completes only when
            // every observable has completed.
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        #endregion アニメーション再生関連

        #endregion - 非公開メソッド -
    }
}
