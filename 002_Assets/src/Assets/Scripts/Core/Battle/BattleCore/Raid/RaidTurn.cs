/*
 * Drives one turn of a multi-player raid battle, keeping local enemy hit points in step with
 * results from the server and from other players over Photon events. During the local player's
 * turn before attacking starts, other players' results are queued as coroutines, and LateUpdate
 * plays them in batches about every five seconds; at other times only their attack banners are
 * queued. When the server confirms a turn result, UpdateEnemyStatus either handles a time-up or
 * win outcome, or applies the server's enemy hit points. On that ordinary path it broadcasts them
 * with SendEnemyTurnResult, plays the queued banners and all-party skill effects, and then calls
 * the completion callback. A shared raid time stamp, advanced by each applied result, lets older
 * results from other players be dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Skills;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public partial class RaidTurn : Turn
    {
        #region プロパティ

        /// <summary>
        /// Upper bound on how many queued attack banners UpdateEnemyStatus plays per server result;
        /// any beyond this count are discarded when the queue is cleared.
        /// </summary>
        private const int ShowSliceInCount = 3;

        /// <summary>
        /// All-party skill effects that could not be spawned when received; UpdateEnemyStatus plays
        /// them at the end of the next server result.
        /// </summary>
        private readonly List<IEnumerator> _allPartySkillExecutionRoutines = new List<IEnumerator>();
        /// <summary>
        /// Coroutines from UpdateEnemyTurnResult for other players' results received during the
        /// local player's turn before attacking. Being iterators, they do nothing until LateUpdate
        /// starts them in a batch.
        /// </summary>
        private readonly List<IEnumerator> _enemyHitPointResultRoutines = new List<IEnumerator>();
        /// <summary>
        /// Banner-only coroutines for other players' attacks received outside that window; their
        /// hit point changes are not applied from the broadcast but come from the server result in
        /// UpdateEnemyStatus.
        /// </summary>
        private readonly List<IEnumerator> _attackSliceInRoutines = new List<IEnumerator>();
        /// <summary>
        /// True while a LateUpdate batch is playing, which freezes the timer and stops a second
        /// batch from starting.
        /// </summary>
        private bool _isUpdatingPlayerTurnResults;
        /// <summary>
        /// Seconds accumulated by LateUpdate since the last batch ended or the last empty check; a
        /// batch is considered once it exceeds 5.
        /// </summary>
        private float _updatePlayerTurnResult;
        /// <summary>
        /// Time stamp of the last applied raid result. UpdateEnemyTurnResult drops results with a
        /// smaller stamp, and both update paths advance it to the stamp they apply.
        /// </summary>
        private long _raidTimeStatmp;

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// Starts from the raid time stamp held by the battle data, so results older than the
        /// battle's current state are dropped from the first turn on.
        /// </summary>
        public RaidTurn(int turnCount) : base(turnCount)
        {
            _raidTimeStatmp = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.RaidTimeStamp;
        }

        public override void Init(bool isPlayer,
                                  bool isShowCutIn,
                                  bool isBattleStart,
                                  bool isRestart,
                                  Action completeAction = null
        )
        {
            // Set before branching, so it is already true while the enemy-turn path waits for
            // SendTurnResult's callback.
            IsChanging.Value = true;

            if (isPlayer)
            {
                base.Init(true, isShowCutIn, isBattleStart, isRestart, completeAction: completeAction);
            }
            else
            {
                // On a restart the enemy turn starts directly without sending a turn result;
                // otherwise base.Init runs only inside the callback passed to SendTurnResult, so
                // the turn begins after that call reports back.
                if (isRestart)
                    base.Init(false, isShowCutIn, isBattleStart, true, completeAction: completeAction);
                else
                    SendTurnResult(() =>
                                   {
                                       base.Init(false,
                                                 isShowCutIn,
                                                 isBattleStart,
                                                 false,
                                                 completeAction: completeAction);
                                   },
                                   false);
            }
        }

        public override void LateUpdate()
        {
            // Flushes queued results of other players only during the local player's turn before
            // its attack starts, and never while a previous batch is still playing.
            if (IsPlayer.Value && !IsAttackStart && !_isUpdatingPlayerTurnResults)
            {
                _updatePlayerTurnResult += Time.deltaTime;

                // Example: at 60 frames per second the timer passes 5.0 after about 300 frames;
                // with an empty queue it is just reset, so the check repeats every five seconds.
                if (_updatePlayerTurnResult > 5.0f)
                {
                    if (_enemyHitPointResultRoutines.Any())
                    {
                        // The list handed to StartCoroutineContinue is ordered as: set the busy
                        // flag, the queued results, then a final step that clears the flag, resets
                        // the timer and drops the played entries.
                        var list = new List<IEnumerator>
                                   {
                                       BattleManager.ConvertToCoroutine(() => { _isUpdatingPlayerTurnResults = true; })
                                   };

                        // Captured before playback, because the queue can grow while the batch
                        // plays.
                        var flushedCount = _enemyHitPointResultRoutines.Count;
                        list.AddRange(_enemyHitPointResultRoutines);
                        list.Add(BattleManager.ConvertToCoroutine(() =>
                                                                  {
                                                                      _isUpdatingPlayerTurnResults = false;
                                                                      _updatePlayerTurnResult = 0.0f;
                                                                      // The flushed routines leave the queue only after
                                                                      // they have finished. A result that arrives during
                                                                      // playback stays queued for the next batch.
                                                                      _enemyHitPointResultRoutines.RemoveRange(0, flushedCount);
                                                                  }));

                        // The timer is not reset here; it resets in the final step, and the busy
                        // flag keeps it frozen until then.
                        BattleManager.StartCoroutineContinue(list);
                    }
                    else
                    {
                        // Nothing to play, so the five-second wait starts over.
                        _updatePlayerTurnResult = 0.0f;
                    }
                }
            }

            // Base behavior runs every frame, whether or not a batch was started.
            base.LateUpdate();
        }

        /// <summary>
        /// Handles a skill triggered by a raid room member: fires it at once against every local
        /// player character the skill can target, shows a banner naming the user and skill, and for
        /// all-party skills spawns the effects now or defers them.
        /// </summary>
        public override void AddAllPartySkillExecution(RaidRoomUserDto roomUser,
                                                       BattleSkillMasterDto skillMaster,
                                                       bool canExecute
        )
        {
            var skill = SkillEffectFactory.CreateInstance(skillMaster);
            var targetCharacterControllers = BattleManager.Players.Where(x => skill.CanTarget(x)).ToArray();
            // Fire runs immediately with the targets as they are now, even when spawning the
            // visual effects is deferred below.
            var skillEffects = skill.Fire(targetCharacterControllers, canExecute);

            // The banner shows the leader character only when its id is positive; an id of 0 or
            // less passes null.
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(PlayerType.Player,
                                                                                             roomUser.UserName + "が",
                                                                                             skillMaster.Name + "を発動",
                                                                                             roomUser.LeaderCharacterId > 0
                                                                                             ? (int?)roomUser.LeaderCharacterId
                                                                                             : null);

            // Skills that are not all-party stop after the banner, with no effect spawning and no
            // battle log entry.
            if (!skillMaster.IsAllParty)
                return;

            // Effects spawn immediately during the local player's turn before attacking; in any
            // other phase they are queued for UpdateEnemyStatus.
            if (IsPlayer.Value && !IsAttackStart)
            {
                for (var i = 0; i < skillEffects.Length; i++)
                {
                    skillEffects[i].SpawnEffectAction();
                }
            }
            else
            {
                // The queued coroutine spawns every effect and carries two 1.5 second waits from
                // BattleYielders.
                _allPartySkillExecutionRoutines.Add(BattleManager.ConvertToCoroutine(() =>
                                                                                     {
                                                                                         for (var i = 0; i < skillEffects.Length; i++)
                                                                                         {
                                                                                             skillEffects[i]
                                                                                                 .SpawnEffectAction();
                                                                                         }
                                                                                     },
                                                                                     BattleYielders.WaitForSeconds(1.5f),
                                                                                     BattleYielders.WaitForSeconds(1.5f)));
            }

            // Logged at receipt time for both the immediate and the deferred case.
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog
                                                 .CreateRaidLogSkill(roomUser.UserName,
                                                                     skillMaster.Name,
                                                                     skillMaster.Description);
        }

        /// <summary>
        /// Broadcasts this client's current enemy hit points keyed by deck position, together with
        /// the pending raid log and the current time stamp, so other players can apply them.
        /// </summary>
        public void SendEnemyTurnResult()
        {
            // ToDictionary throws if two enemies share a deck position, so positions must be
            // unique here.
            var enemyHitPointByDeckPosition = SingletonMonoBehaviour<BattleManager>.Instance.Enemies
                                                                                   .ToDictionary(x => x.Character.DeckPosition,
                                                                                                 y => y.Character.HitPoint);

            SingletonMonoBehaviour<RaidBattlePhotonManager>
                .Instance.Events.SendEnemyTurnResult(enemyHitPointByDeckPosition,
                                                     SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog
                                                                                          .GetRaidLogList(),
                                                     _raidTimeStatmp);

            // The log is cleared after sending, so the next broadcast carries only entries added
            // since.
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.ClearRaidLogList();
        }

        /// <summary>
        /// Handles another player's broadcast result: queues its playback or banner, copies its log
        /// lines into the local battle log, and logs the total damage it implies against the
        /// current local hit points.
        /// </summary>
        public override void ReceiveRaidEnemyTurnResult(int leaderCharacterId,
                                                        string userName,
                                                        Dictionary<DeckPosition, int> playerTurnResult,
                                                        List<string> playerLogList,
                                                        long raidTimeStamp)
        {
            // Within the player's turn before attacking, the full result is queued for LateUpdate
            // to apply; otherwise only a 1.5 second banner is queued, and local enemies keep their
            // hit points until the server result arrives.
            if (IsPlayer.Value && !IsAttackStart)
                _enemyHitPointResultRoutines.Add(UpdateEnemyTurnResult(leaderCharacterId,
                                                                       userName,
                                                                       playerTurnResult,
                                                                       raidTimeStamp));
            else
                _attackSliceInRoutines.Add(BattleManager.ConvertToCoroutine(() =>
                                                                            {
                                                                                SingletonMonoBehaviour<UIRootManager>
                                                                                .Instance.UiSliceInController
                                                                                .CreateSliceIn(PlayerType.Player,
                                                                                               $"{userName}の攻撃",
                                                                                               null,
                                                                                               leaderCharacterId);
                                                                            },
                                                                            BattleYielders.WaitForSeconds(1.5f)));

            // Each log line from the sender is added under the sender's name.
            for (var i = 0; i < playerLogList.Count; i++)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog
                                                     .CreateRaidLogFree(userName, playerLogList[i]);
            }

            // Damage is measured now against local hit points, not when the queued result plays.
            // Example: reported 700 against a local 1000 gives -300; with a second enemy reported
            // 400 against 500 the sum is -400 and the log gets 400.
            var playerTotalAttackDamages = new Dictionary<DeckPosition, int>();

            foreach (var deckPosition in playerTurnResult.Keys)
            {
                var enemyCharacterController = BattleManager.Enemies
                                                            .FirstOrDefault(x => x.Character.DeckPosition ==
                                                                                 deckPosition);

                // Positions with no local enemy are skipped.
                if (enemyCharacterController == null)
                    continue;

                playerTotalAttackDamages.Add(deckPosition,
                                             playerTurnResult[deckPosition] -
                                             enemyCharacterController.Character.HitPoint);
            }

            // The sum is negated so damage is logged as a positive amount; a net heal would log a
            // negative one. Nothing is logged when no reported position matched a local enemy.
            if (playerTotalAttackDamages.Any())
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog
                                                     .CreateRaidLogAttack(userName,
                                                                          -playerTotalAttackDamages.Sum(x => x.Value));
            }
        }

        /// <summary>
        /// Applies one other player's enemy hit points after showing their attack banner, then
        /// plays every hit point change at once and finishes when all of them have ended.
        /// </summary>
        private IEnumerator UpdateEnemyTurnResult(int leaderCharacterId,
                                                  string userName,
                                                  Dictionary<DeckPosition, int> playerTurnResult,
                                                  long raidTimeStatmp
        )
        {
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController
                                                 .CreateSliceIn(PlayerType.Player,
                                                                $"{userName}の攻撃",
                                                                null,
                                                                leaderCharacterId);

            yield return BattleYielders.WaitForSeconds(1.5f);

            // Checked after the 1.5 second banner wait, so a newer result applied meanwhile makes
            // this one stale; an equal stamp still applies.
            if (_raidTimeStatmp > raidTimeStatmp)
                yield break;

            var offsetHitPoints = new Dictionary<DeckPosition, int>();
            var animationTypess = new Dictionary<DeckPosition, AnimationTypes>();

            // Hit points are assigned at once; the animations below only show the change. Example:
            // local 1000 and reported 0 gives offset -1000 and the died path; local 0 and reported
            // 300 gives the revive path with offset 300.
            foreach (var deckPosition in playerTurnResult.Keys)
            {
                var enemyCharacterController = BattleManager.Enemies
                                                            .FirstOrDefault(x => x.Character.DeckPosition ==
                                                                                 deckPosition);

                if (enemyCharacterController == null)
                    continue;

                // Unchanged positions get no animation.
                if (enemyCharacterController.Character.HitPoint == playerTurnResult[deckPosition])
                    continue;

                var offsetHitPoint = playerTurnResult[deckPosition] - enemyCharacterController.Character.HitPoint;

                // Alive-to-dead is tested before the sign of the offset, so a kill plays the died
                // animation rather than the damage one.
                if (enemyCharacterController.Character.HitPoint > 0 && playerTurnResult[deckPosition] <= 0)
                {
                    // Only this path feeds the enemy-side limit gauge, with the negative offset;
                    // the server path sets the gauge from its result instead.
                    BattleManager.Battle.LimitGimmick.IncrementCurrentGaugeValue(offsetHitPoint,
                                                                                 PlayerType.Enemy,
                                                                                 false);

                    // The attack result is built only to show the damage number; EffectPoint is
                    // its one field taken from the change.
                    var attackResult = new AttackResultDto(DeckPosition.Position1,
                                                           PlayerType.Player,
                                                           1,
                                                           1)
                                       {
                                           IsCritical           = false,
                                           IsMiss               = false,
                                           IsOverKill           = false,
                                           ElementAffinityType  = ElementAffinityType.普通,
                                           EffectPoint          = offsetHitPoint
                                       };

                    enemyCharacterController.CharacterMotion.ShowDamagePoint(attackResult);
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    // State, dead count and targeting are updated before the animation runs.
                    enemyCharacterController.Character.State.Value =
                        CharacterState.死;

                    enemyCharacterController.Character.DeadCount += 1;

                    // If the killed enemy was the current target, BattleManager is asked to pick
                    // another.
                    if (SingletonMonoBehaviour<BattleManager>.Instance.TargetDeckPosition.Value == deckPosition)
                        SingletonMonoBehaviour<BattleManager>.Instance.TrySetTargetDeckPosition();

                    animationTypess.Add(deckPosition, AnimationTypes.Died);
                }
                else if (enemyCharacterController.Character.HitPoint <= 0 && playerTurnResult[deckPosition] > 0)
                {
                    // Hit point and normal state are restored at once; the revive animation sets
                    // the state again when it ends.
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    enemyCharacterController.Character.State.Value =
                        CharacterState.通常;

                    animationTypess.Add(deckPosition, AnimationTypes.Revive);
                }
                else if (offsetHitPoint < 0)
                {
                    // Ordinary damage shows the number and leaves the state unchanged.
                    var attackResult = new AttackResultDto(DeckPosition.Position1,
                                                           PlayerType.Player,
                                                           1,
                                                           1)
                                       {
                                           IsCritical           = false,
                                           IsMiss               = false,
                                           IsOverKill           = false,
                                           ElementAffinityType  = ElementAffinityType.普通,
                                           EffectPoint          = offsetHitPoint
                                       };

                    enemyCharacterController.CharacterMotion.ShowDamagePoint(attackResult);
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];

                    animationTypess.Add(deckPosition, AnimationTypes.Damage);
                }
                else if (offsetHitPoint > 0)
                {
                    // Heal only sets the hit point here; the number and heal effect come from the
                    // animation.
                    enemyCharacterController.Character.HitPoint = playerTurnResult[deckPosition];
                    animationTypess.Add(deckPosition, AnimationTypes.Heal);
                }
                else
                {
                    continue;
                }

                // Only positions that took one of the four paths get an offset and an animation.
                offsetHitPoints.Add(deckPosition, offsetHitPoint);
            }

            // The stamp advances even when no position changed.
            _raidTimeStatmp = raidTimeStatmp;

            if (offsetHitPoints.Any())
            {
                // Each change runs as its own UniRx coroutine, all started together; WhenAll waits
                // for all of them, so ExecuteResultAnimationAsync must complete on every path.
                yield return Observable.WhenAll(offsetHitPoints
                                                   .Select(x =>
                                                              Observable
                                                                  .FromCoroutine<Unit>(observer =>
                                                                                     ExecuteResultAnimationAsync(observer,
                                                                                                                 x
                                                                                                                     .Key,
                                                                                                                 animationTypess
                                                                                                                 [
                                                                                                                     x
                                                                                                                         .Key],
                                                                                                                 x
                                                                                                                     .Value))))
                                        .StartAsCoroutine();
            }
        }

        /// <summary>
        /// Called with the server's result for this player's turn: starts applying it, then updates
        /// the ranking with this user's new total attack points and broadcasts that total.
        /// </summary>
        public void OnSuccessTurnResult(RaidTurnResultDto result, Action complete)
        {
            // Started rather than awaited, so the ranking update and broadcast happen right away
            // while the enemy update plays.
            BattleManager.StartCoroutine(UpdateEnemyStatus(result, complete));

            SingletonMonoBehaviour<UIRootManager>.Instance.OnRaidRankingOrder(SingletonMonoBehaviour<BattleDataHolder>
                                                                              .Instance.Uid,
                                                                              result.NowTotalAtkPoint);

            SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Events
                                                       .SendPlayerAttackPoint(SingletonMonoBehaviour
                                                                              <BattleDataHolder>.Instance.Uid,
                                                                              result.NowTotalAtkPoint);
        }

        /// <summary>
        /// Applies the server's turn result. The first four branches end the coroutine without
        /// calling complete; only the ordinary path reaches complete at the end.
        /// </summary>
        private IEnumerator UpdateEnemyStatus(RaidTurnResultDto result, Action complete)
        {
            // Order matters: a continued battle that timed out is checked first, and when both
            // IsTimeUp and IsWin are set the time-up branch is taken.
            if (result.IsContinued && result.IsTimeUp)
            {
                // コンティニュー失敗

                NoticeManager.Instance.CreateNoticeShort("コンティニュー失敗",
                                                         string.Format("時間内に討伐出来なかったので、{0}終了致しました。",
                                                                       Environment.NewLine),
                                                         "OK",
                                                         () =>
                                                         {
                                                             // Confirming the notice returns to the raid mode
                                                             // scene with the home theme.
                                                             SingletonMonoBehaviour<GlobalNavigatorController>
                                                                 .Instance
                                                                 .LoadScene("RaidModeScene");

                                                             BgmController.Play(BGM.ホームテーマ);
                                                         });

                yield break;
            }
            else if (result.IsContinued && result.IsWin)
            {
                NoticeManager.Instance.CreateNoticeShort("コンティニュー失敗",
                                                         "時間内に討伐することが出来ました。",
                                                         "OK",
                                                         () =>
                                                         {
                                                             // Confirming the notice loads the quest result built
                                                             // from the current quest.
                                                             var questModel = SingletonMonoBehaviour<BattleManager>
                                                                              .Instance.Quest;

                                                             var dto = questModel.CreateQuestResultParameter();
                                                             questModel.OnLoadResult(dto);
                                                         });

                yield break;
            }
            else if (result.IsTimeUp)
            {
                // 攻略失敗

                NoticeManager.Instance.CreateNoticeShort("攻略失敗",
                                                         string.Format("時間内に討伐出来なかったので、{0}終了致しました。",
                                                                       Environment.NewLine),
                                                         "OK",
                                                         () =>
                                                         {
                                                             // Same exit as the continued time-up case.
                                                             SingletonMonoBehaviour<GlobalNavigatorController>
                                                                 .Instance
                                                                 .LoadScene("RaidModeScene");

                                                             BgmController.Play(BGM.ホームテーマ);
                                                         });

                yield break;
            }
            else if (result.IsWin)
            {
                // On a win every enemy still alive is set to 0 hit points and knocked back, then
                // after 0.35 seconds plays its death; no server hit points are read.
                var aliveEnemies = BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();

                for (var x = 0; x < aliveEnemies.Length; x++)
                {
                    aliveEnemies[x].Character.HitPoint = 0;
                    aliveEnemies[x].CharacterMotion.DamageBackward();
                }

                yield return BattleYielders.WaitForSeconds(0.35f);
                aliveEnemies.ForEach(x => x.CharacterMotion.Died(null));

                yield break;
            }

            if (_attackSliceInRoutines.Count > 0)
            {
                // Up to ShowSliceInCount banners play, in the order Shuffle gives; the whole queue
                // is then cleared, so with five queued, two are never shown.
                yield return BattleManager.StartCoroutineContinue(_attackSliceInRoutines.Shuffle().Take(ShowSliceInCount));
                _attackSliceInRoutines.Clear();
            }

            var offsetHitPoints = new Dictionary<DeckPosition, int>();
            var animationTypess = new Dictionary<DeckPosition, AnimationTypes>();

            // Same update rules as UpdateEnemyTurnResult, driven by local enemies and the server's
            // entries for their deck positions; enemies without an entry are left as they are, and
            // there is no stale-stamp check or gauge increment here.
            for (var i = 0; i < BattleManager.Enemies.Length; i++)
            {
                var deckPosition = BattleManager.Enemies[i].Character.DeckPosition;

                var updateResult =
                    result.Enemies.FirstOrDefault(x => x.DeckPosition == deckPosition);

                if (updateResult == null)
                    continue;

                if (BattleManager.Enemies[i].Character.HitPoint == updateResult.HitPoint)
                    continue;

                var offsetHitPoint = updateResult.HitPoint -
                                     BattleManager.Enemies[i].Character.HitPoint;

                // As in UpdateEnemyTurnResult, a kill updates state, dead count and target before
                // the animation.
                if (BattleManager.Enemies[i].Character.HitPoint > 0 && updateResult.HitPoint <= 0)
                {
                    var attackResult = new AttackResultDto(DeckPosition.Position1,
                                                           PlayerType.Player,
                                                           1,
                                                           1)
                                       {
                                           IsCritical           = false,
                                           IsMiss               = false,
                                           IsOverKill           = false,
                                           ElementAffinityType  = ElementAffinityType.普通,
                                           EffectPoint          = offsetHitPoint
                                       };

                    BattleManager.Enemies[i].CharacterMotion.ShowDamagePoint(attackResult);
                    BattleManager.Enemies[i].Character.HitPoint = updateResult.HitPoint;
                    BattleManager.Enemies[i].Character.State.Value =
                        CharacterState.死;

                    BattleManager.Enemies[i].Character.DeadCount += 1;

                    if (SingletonMonoBehaviour<BattleManager>.Instance.TargetDeckPosition.Value == deckPosition)
                        SingletonMonoBehaviour<BattleManager>.Instance.TrySetTargetDeckPosition();

                    animationTypess.Add(deckPosition, AnimationTypes.Died);
                }
                else if (BattleManager.Enemies[i].Character.HitPoint <= 0 && updateResult.HitPoint > 0)
                {
                    BattleManager.Enemies[i].Character.HitPoint = updateResult.HitPoint;
                    BattleManager.Enemies[i].Character.State.Value =
                        CharacterState.通常;

                    animationTypess.Add(deckPosition, AnimationTypes.Revive);
                }
                else if (offsetHitPoint < 0)
                {
                    var attackResult = new AttackResultDto(DeckPosition.Position1,
                                                           PlayerType.Player,
                                                           1,
                                                           1)
                                       {
                                           IsCritical           = false,
                                           IsMiss               = false,
                                           IsOverKill           = false,
                                           ElementAffinityType  = ElementAffinityType.普通,
                                           EffectPoint          = offsetHitPoint
                                       };

                    BattleManager.Enemies[i].CharacterMotion.ShowDamagePoint(attackResult);
                    BattleManager.Enemies[i].Character.HitPoint = updateResult.HitPoint;

                    animationTypess.Add(deckPosition, AnimationTypes.Damage);
                }
                else if (offsetHitPoint > 0)
                {
                    BattleManager.Enemies[i].Character.HitPoint = updateResult.HitPoint;
                    animationTypess.Add(deckPosition, AnimationTypes.Heal);
                }
                else
                {
                    continue;
                }

                offsetHitPoints.Add(deckPosition, offsetHitPoint);
            }

            // Stored before broadcasting so SendEnemyTurnResult sends the new stamp with the
            // server's hit points, which are already assigned while the animations have not yet
            // played.
            _raidTimeStatmp = result.RaidTimeStatmp;
            SendEnemyTurnResult();

            if (offsetHitPoints.Any())
            {
                // Waits until every change animation has completed.
                yield return Observable.WhenAll(offsetHitPoints
                                                   .Select(x =>
                                                              Observable
                                                                  .FromCoroutine<Unit>(observer =>
                                                                                     ExecuteResultAnimationAsync(observer,
                                                                                                                 x
                                                                                                                     .Key,
                                                                                                                 animationTypess
                                                                                                                 [
                                                                                                                     x
                                                                                                                         .Key],
                                                                                                                 x.Value)
                                                                  )))
                                        .StartAsCoroutine();
            }

            // The enemy gauge is taken from the server only when provided; the per-turn damage
            // total is reset in every case.
            if (result.LimitGauge != null)
            {
                BattleManager.Battle.LimitGimmick.SetCurrentGaugeValue(result.LimitGauge.ModeType,
                                                                       result.LimitGauge.CurrentGaugeValue,
                                                                       PlayerType.Enemy);
            }

            BattleManager.Battle.LimitGimmick.ResetAddTotalDamageForTurn();

            // Waits frame by frame while every character is at once not alive, hidden under an
            // inactive parent and not in a death action.
            while (BattleManager.AllCharacterControllers.All(c => !c.Character.IsAlive.Value &&
                                                                  !c.transform.parent.gameObject.activeSelf &&
                                                                  !c.IsDeadAction))
            {
                yield return null;
            }

            // Per-turn hit point additions and revival counts are reset for every character.
            BattleManager.AllCharacterControllers.ForEach(o => { o.Character.CurrentAddHitPoint = 0; });
            BattleManager.AllCharacterControllers.ForEach(o => { o.Character.RevivalCount = 0; });

            // Deferred all-party skill effects play after the enemy state settles, and complete is
            // called only after they finish. A skill that arrives while they play stays queued for
            // the next playback.
            if (_allPartySkillExecutionRoutines.Any())
            {
                var executedCount = _allPartySkillExecutionRoutines.Count;
                yield return BattleManager.StartCoroutineContinue(_allPartySkillExecutionRoutines.ToArray());
                _allPartySkillExecutionRoutines.RemoveRange(0, executedCount);
            }

            // complete is optional.
            if (complete != null)
            {
                complete();
            }
        }

        /// <summary>
        /// 敵ヒットポイントのUIの演出を再生させる
        /// </summary>
        private IEnumerator ExecuteResultAnimationAsync(IObserver<Unit> observer,
                                                        DeckPosition deckPosition,
                                                        AnimationTypes animationType,
                                                        int offsetHitPoint
        )
        {
            // The enemy is looked up again by deck position when the animation starts.
            var enemyCharacterController = BattleManager.Enemies
                                                        .FirstOrDefault(x => x.Character.DeckPosition ==
                                                                             deckPosition);

            // Completing here keeps the callers' WhenAll from waiting forever when no enemy holds
            // this position.
            if (enemyCharacterController == null)
            {
                observer.OnCompleted();

                yield break;
            }

            // The hit point change is shown by a heal point number spawned over the enemy.
            var healPointController = SingletonMonoBehaviour<DamagePointSpawner>.Instance.SpawnHealPoint(enemyCharacterController);

            // Timings: damage and died take 0.6 seconds, heal spawns its number and effect with no
            // wait, and revive takes 1.6 seconds and sets the normal state at its end. A value
            // with no case skips the switch and completes at once.
            switch (animationType)
            {
                case AnimationTypes.Damage:
                    enemyCharacterController.CharacterAnimation.DamageStart();
                    yield return BattleYielders.WaitForSeconds(0.4f);

                    // The number appears 0.4 seconds into the hit reaction.
                    healPointController.Init(offsetHitPoint);

                    yield return BattleYielders.WaitForSeconds(0.2f);
                    enemyCharacterController.CharacterMotion.DamageBackward();

                    break;

                case AnimationTypes.Died:
                    enemyCharacterController.CharacterAnimation.DamageStart();
                    yield return BattleYielders.WaitForSeconds(0.4f);

                    healPointController.Init(offsetHitPoint);

                    yield return BattleYielders.WaitForSeconds(0.2f);
                    enemyCharacterController.CharacterMotion.Died();

                    break;

                case AnimationTypes.Heal:
                    healPointController.Init(offsetHitPoint);
                    // The heal effect spawns at the enemy's base position.
                    SingletonMonoBehaviour<ItemSpawnerController>.Instance.SpawnHeal(enemyCharacterController.BasePosition);

                    break;

                case AnimationTypes.Revive:
                    enemyCharacterController.OnRevive(false);
                    yield return BattleYielders.WaitForSeconds(0.4f);

                    healPointController.Init(offsetHitPoint);
                    yield return BattleYielders.WaitForSeconds(0.2f);

                    yield return BattleYielders.WaitForSeconds(1.0f);
                    enemyCharacterController.Character.State.Value = CharacterState.通常;

                    break;
            }

            // Signals completion on every path that reaches the end.
            observer.OnCompleted();
        }

        #endregion メソッド

        #region AnimationTypes

        /// <summary>
        /// Which change animation ExecuteResultAnimationAsync plays for a position; numbering
        /// starts at 1, so the default value 0 matches no member and plays nothing.
        /// </summary>
        private enum AnimationTypes
        {
            Damage = 1,
            Died   = 2,
            Heal   = 3,
            Revive = 4
        }

        #endregion AnimationTypes
    }
}
