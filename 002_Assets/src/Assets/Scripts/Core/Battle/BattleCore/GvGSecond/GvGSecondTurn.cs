/*
 * Drives the enemy side of a GvG second-round battle turn from a battle API result instead of
 * local simulation. On a fresh enemy turn, Init defers the base turn initialisation behind
 * SendTurnResult, and UpdateEnemyStatus applies a GvGSecondRoundBattleTurnResultDto to the live
 * enemy controllers. For each enemy it works out the hit point change, picks a damage, death, heal
 * or revive reaction and caps skill and burst cast turns. ExecuteResultAnimationAsync then plays
 * all the reactions in parallel. Afterwards the per-side snapshots of hit points, cast turns and
 * revival counts, keyed by deck position and first filled by the constructor, are rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.GvG;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public partial class GvGSecondTurn : Turn
    {
        /// <summary>
        /// Singleton battle data captured once at construction; its GvG second API model supplies
        /// the timestamp and the attack turn count.
        /// </summary>
        private readonly BattleDataHolder _battleData;
        /// <summary>
        /// Read at construction and never changed; GetGvGSecondTimeStamp returns this value, not
        /// the one updated after each result.
        /// </summary>
        private readonly long _timeStamp;
        /// <summary>
        /// Hit point snapshot per side, keyed by deck position. Built from battle data in the
        /// constructor and rebuilt from the live controllers at the end of UpdateEnemyStatus.
        /// </summary>
        private readonly Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>> _beforeHitPoints;
        /// <summary>
        /// Burst cast turn snapshot with the same side and position layout; a character without a
        /// burst motion is stored as 0.
        /// </summary>
        private readonly Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>> _beforeBurstCastTurns;
        /// <summary>
        /// Skill cast turn snapshot with the same layout; a character without a skill is stored as
        /// 0.
        /// </summary>
        private readonly Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>> _beforeSkillCastTurns;
        /// <summary>
        /// Revival count snapshot with the same layout.
        /// </summary>
        private readonly Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>> _beforeRevivalCounts;
        /// <summary>
        /// Starts equal to _timeStamp but is overwritten with each result's LastAttackTimeStatmp
        /// once that result's animations have finished.
        /// </summary>
        private long _lastAttackTimeStatmp;
        /// <summary>
        /// Reaction chosen per enemy in UpdateEnemyStatus and played by
        /// ExecuteResultAnimationAsync; the values start at 1.
        /// </summary>
        private enum AnimationTypes
        {
            Damage = 1,
            Died,
            Heal,
            Revive,
        }

        /// <summary>
        /// One flag per attack turn, keyed 1 through AttackTurnCount; a turn outside that range has
        /// no entry.
        /// </summary>
        private readonly Dictionary<int, bool> _sendTurnResults;

        public GvGSecondTurn(int turnCount) : base(turnCount)
        {
            _battleData = BattleDataHolder.Instance;
            _timeStamp = _battleData.BattleApiModel.GvGSecondApiModel.LastAttackTimeStatmp;
            _lastAttackTimeStatmp = _battleData.BattleApiModel.GvGSecondApiModel.LastAttackTimeStatmp;
            // With AttackTurnCount 3 this yields {1: false, 2: false, 3: false}, so every turn
            // starts unflagged.
            _sendTurnResults = Enumerable.Range(1, (int)_battleData.BattleApiModel.GvGSecondApiModel.AttackTurnCount)
                .ToDictionary(x => x, y => false);
            // Enemy snapshots come from the first battle master of the quest, not from live
            // controllers; First throws if the quest has none.
            var battleMaster = BattleDataHolder.Instance.QuestMaster.BattleMasters.First();
            // ToDictionary throws if two characters on one side share a deck position, so
            // positions must be unique per side.
            _beforeHitPoints = new Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>>
            {
                {
                    BattleConstBase.PlayerType.Player,
                    _battleData.Players.ToDictionary(
                        x => x.DeckPosition,
                        y => y.HitPoint)
                },
                {
                    BattleConstBase.PlayerType.Enemy,
                    battleMaster.Enemies.ToDictionary(
                        x => x.DeckPosition,
                        y => y.HitPoint)
                },
            };
            // A null BurstAttackMotion is stored as cast turn 0.
            _beforeBurstCastTurns = new Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>>
            {
                {
                    BattleConstBase.PlayerType.Player,
                    _battleData.Players.ToDictionary(
                        x => x.DeckPosition,
                        y => y.BurstAttackMotion?.FirstCastTurn ?? 0)
                },
                {
                    BattleConstBase.PlayerType.Enemy,
                    battleMaster.Enemies.ToDictionary(
                        x => x.DeckPosition,
                        y => y.BurstAttackMotion?.FirstCastTurn ?? 0)
                },
            };
            _beforeSkillCastTurns = new Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>>
            {
                {
                    BattleConstBase.PlayerType.Player,
                    _battleData.Players.ToDictionary(
                        x => x.DeckPosition,
                        y => y.Skill?.FirstCastTurn ?? 0)
                },
                {
                    BattleConstBase.PlayerType.Enemy,
                    battleMaster.Enemies.ToDictionary(
                        x => x.DeckPosition,
                        y => y.Skill?.FirstCastTurn ?? 0)
                },
            };
            _beforeRevivalCounts = new Dictionary<BattleConstBase.PlayerType, Dictionary<DeckPosition, int>>
            {
                {
                    BattleConstBase.PlayerType.Player,
                    _battleData.Players.ToDictionary(
                        x => x.DeckPosition,
                        y => y.RevivalCount)
                },
                {
                    BattleConstBase.PlayerType.Enemy,
                    battleMaster.Enemies.ToDictionary(
                        x => x.DeckPosition,
                        y => y.RevivalCount)
                },
            };
        }

        public override long GetGvGSecondTimeStamp()
        {
            return _timeStamp;
        }

        public override void Init(bool isPlayer, bool isShowCutIn, bool isBattleStart, bool isRestart, Action completeAction = null)
        {
            // IsChanging is set true before any branch, including the one whose base
            // initialisation is deferred.
            IsChanging.Value = true;
            // Player turns and enemy restarts go straight to the base initialisation; only a fresh
            // enemy turn goes through SendTurnResult.
            if (isPlayer)
            {
                base.Init(true, isShowCutIn, isBattleStart, isRestart, completeAction);
            }
            else if (isRestart)
            {
                base.Init(false, isShowCutIn, isBattleStart, true, completeAction);
            }
            else
            {
                // The enemy-side base Init is wrapped so it runs only when SendTurnResult invokes
                // this callback, with completeAction passed through unchanged.
                var complete = new Action(() =>
                {
                    base.Init(false, isShowCutIn, isBattleStart, false, completeAction);
                });
                SendTurnResult(complete, false);
            }
        }


        public override bool IsSendTurnResult(int turnCount)
        {
            // Returns false both for a turn outside 1..AttackTurnCount and for a known turn that
            // is still unflagged.
            return _sendTurnResults.ContainsKey(turnCount) && _sendTurnResults[turnCount];
        }

        private void AddSendTurnResult(int turnCount)
        {
            // A turn count outside the constructor's range leaves the table untouched.
            if (!_sendTurnResults.ContainsKey(turnCount))
            {
                return;
            }

            _sendTurnResults[Count.Value] = true;
        }

        /// <summary>
        /// Applies one turn result to the enemies and plays their reactions, then refreshes the
        /// snapshots. Finally it either invokes complete or, on the last attack turn, shows the
        /// to-be-continued motion.
        /// </summary>
        private IEnumerator UpdateEnemyStatus(GvGSecondRoundBattleTurnResultDto result, Action complete)
        {
            // 失敗
            if (result.ErrorCode == BattleApiErrorCode.終了済み)
            {
                // On 終了済み the notice's OK loads GvGTopScene and plays the home theme; complete is
                // never invoked for this result.
                NoticeManager.Instance.CreateNoticeShort(
                    "失敗",
                    result.ErrorMessage,
                    "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene", 0f);
                        BgmController.Play(BGM.聖戦ホームテーマ, 0, 0, 0);
                    },
                    string.Empty,
                    null);
                // Leaving here keeps every enemy and snapshot as it was before the result.
                yield break;
            }

            // 終了ターン
            if (result.ErrorCode == BattleApiErrorCode.時間外)
            {
                // On 時間外 the OK button opens the GvG second result screen built from the current
                // quest state, again without invoking complete.
                NoticeManager.Instance.CreateNoticeShort(
                    "失敗",
                    result.ErrorMessage,
                    "OK",
                    () =>
                    {
                        var p = BattleManager.Quest.CreateGvGSecondResultParameter();
                        BattleManager.Quest.OnLoadGvGSecondResult(p);
                    },
                    string.Empty,
                    null);
                yield break;
            }

            if (result.ShouldShowSliceIn)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(
                    BattleConstBase.PlayerType.Player,
                    "メンバーの攻撃", null, null);
            }

            // Holds only enemies whose hit points changed; its keys decide which reactions are
            // played below.
            var offsetHitPoints = new Dictionary<DeckPosition, int>();
            var animationTypess = new Dictionary<DeckPosition, AnimationTypes>();
            for (int i = 0; i < BattleManager.Enemies.Length; i++)
            {
                // Enemies are matched to result entries by deck position; an enemy absent from the
                // result keeps its hit points and cast turns.
                var deckPosition = BattleManager.Enemies[i].Character.DeckPosition;
                var resultEnemy = result.Enemies.FirstOrDefault(x => x.DeckPosition == deckPosition);
                if (resultEnemy == null)
                {
                    continue;
                }

                if (BattleManager.Enemies[i].Character.HitPoint != resultEnemy.HitPoint)
                {
                    // The offset is the result minus the current value: current 800 and result 300
                    // gives -500, a damage; current 300 and result 500 gives +200, a heal.
                    var offsetHitPoint = resultEnemy.HitPoint - BattleManager.Enemies[i].Character.HitPoint;
                    // Going from above 0 to 0 or below counts as a death. It is checked before
                    // plain damage so a lethal hit gets the Died reaction.
                    if (BattleManager.Enemies[i].Character.HitPoint > 0 && resultEnemy.HitPoint <= 0)
                    {
                        // Only EffectPoint carries the result; the negative offset makes the shown
                        // number equal the hit points lost.
                        var attackResult = new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1)
                        {
                            IsCritical = false,
                            IsMiss = false,
                            IsOverKill = false,
                            ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                            EffectPoint = offsetHitPoint,
                        };
                        BattleManager.Enemies[i].CharacterMotion.ShowDamagePoint(attackResult);
                        BattleManager.Enemies[i].Character.HitPoint = resultEnemy.HitPoint;

                        // Marks the enemy dead and counts the death; if it was the current target,
                        // a new target is chosen.
                        BattleManager.Enemies[i].Character.State.Value = BattleConstBase.CharacterState.死;
                        ++BattleManager.Enemies[i].Character.DeadCount;
                        if (BattleManager.Instance.TargetDeckPosition.Value == deckPosition)
                        {
                            BattleManager.Instance.TrySetTargetDeckPosition();
                        }
                        animationTypess.Add(deckPosition, AnimationTypes.Died);
                    }
                    else if (BattleManager.Enemies[i].Character.HitPoint <= 0 && resultEnemy.HitPoint > 0)
                    {
                        // Going from 0 or below to above 0 is a revive: state returns to 通常 and no
                        // damage number is shown.
                        BattleManager.Enemies[i].Character.HitPoint = resultEnemy.HitPoint;
                        BattleManager.Enemies[i].Character.State.Value = BattleConstBase.CharacterState.通常;
                        animationTypess.Add(deckPosition, AnimationTypes.Revive);
                    }
                    else if (offsetHitPoint < 0)
                    {
                        // A plain hit above 0 shows its damage number here, like the lethal case.
                        var attackResult = new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1)
                        {
                            IsCritical = false,
                            IsMiss = false,
                            IsOverKill = false,
                            ElementAffinityType = BattleConstBase.ElementAffinityType.普通,
                            EffectPoint = offsetHitPoint,
                        };
                        BattleManager.Enemies[i].CharacterMotion.ShowDamagePoint(attackResult);
                        BattleManager.Enemies[i].Character.HitPoint = resultEnemy.HitPoint;
                        animationTypess.Add(deckPosition, AnimationTypes.Damage);
                    }
                    else if (offsetHitPoint > 0)
                    {
                        // A gain without a revive is a heal; its number is spawned later in
                        // ExecuteResultAnimationAsync, not here.
                        BattleManager.Enemies[i].Character.HitPoint = resultEnemy.HitPoint;
                        animationTypess.Add(deckPosition, AnimationTypes.Heal);
                    }
                    else
                    {
                        continue;
                    }

                    offsetHitPoints.Add(deckPosition, offsetHitPoint);
                }

                if (resultEnemy.BurstAttackMotion != null)
                {
                    // The result's FirstCastTurn plus one, capped at the character's configured
                    // CastTurn. With a cap of 3, a result of 1 gives 2 and a result of 4 gives 5,
                    // capped to 3. This runs even when hit points did not change.
                    var burstCastTurn = resultEnemy.BurstAttackMotion.FirstCastTurn + 1;

                    BattleManager.Enemies[i].BurstAttack.CastTurn.Value = burstCastTurn <= BattleManager.Enemies[i].Character.BurstAttackMotion.CastTurn
                        ? burstCastTurn
                        : BattleManager.Enemies[i].Character.BurstAttackMotion.CastTurn;
                }

                if (resultEnemy.Skill != null)
                {
                    // Skill cast turns use the same plus-one-and-cap rule as the burst.
                    var skillCastTurn = resultEnemy.Skill.FirstCastTurn + 1;
                    BattleManager.Enemies[i].Skill.CastTurn.Value = skillCastTurn <= BattleManager.Enemies[i].Character.Skill.CastTurn
                        ? skillCastTurn
                        : BattleManager.Enemies[i].Character.Skill.CastTurn;
                }
            }

            if (offsetHitPoints.Any())
            {
                // All enemy animations run in parallel. This coroutine continues only after every
                // one of them has sent OnCompleted, once its reaction has played.
                yield return Observable.StartAsCoroutine(
                    offsetHitPoints.Select(
                        x =>
                            Observable.FromCoroutine<Unit>(
                                (observer, cancel) => ExecuteResultAnimationAsync(observer, cancel, x.Key, animationTypess[x.Key], x.Value)))
                        .WhenAll());
            }

            // Yields one frame at a time while every character is dead, has an inactive parent
            // object and is not in its death action; one character failing any condition ends the
            // wait.
            while (BattleManager.AllCharacterControllers.All(x =>
                    !x.Character.IsAlive.Value
                    && !x.transform.parent.gameObject.activeSelf
                    && !x.IsDeadAction))
            {
                yield return null;
            }

            // Snapshots are rebuilt from the live controllers after the reactions, so they hold
            // the state as shown, including capped cast turns.
            _lastAttackTimeStatmp = result.LastAttackTimeStatmp;
            _beforeHitPoints[BattleConstBase.PlayerType.Player] = BattleManager.Players.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.Character.HitPoint);
            _beforeHitPoints[BattleConstBase.PlayerType.Enemy] = BattleManager.Enemies.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.Character.HitPoint);

            // A controller without a burst attack is stored as 0, matching the constructor's rule.
            _beforeBurstCastTurns[BattleConstBase.PlayerType.Player] = BattleManager.Players.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.BurstAttack?.CastTurn.Value ?? 0);
            _beforeBurstCastTurns[BattleConstBase.PlayerType.Enemy] = BattleManager.Enemies.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.BurstAttack?.CastTurn.Value ?? 0);

            _beforeSkillCastTurns[BattleConstBase.PlayerType.Player] = BattleManager.Players.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.Skill?.CastTurn.Value ?? 0);
            _beforeSkillCastTurns[BattleConstBase.PlayerType.Enemy] = BattleManager.Enemies.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.Skill?.CastTurn.Value ?? 0);

            _beforeRevivalCounts[BattleConstBase.PlayerType.Player] = BattleManager.Players.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.Character.RevivalCount);
            _beforeRevivalCounts[BattleConstBase.PlayerType.Enemy] = BattleManager.Enemies.ToDictionary(
                x => x.Character.DeckPosition,
                y => y.Character.RevivalCount);


            // Clears the pending heal amounts for the next turn.
            BattleManager.AllCharacterControllers.ForEach(x => x.Character.CurrentAddHitPoint = 0);

            // On the last attack turn, unless the battle has already been judged ended, the
            // to-be-continued motion plays and complete is not invoked. For example, with
            // AttackTurnCount 5 this happens when Count is 5.
            if (BattleManager.Turn.Count.Value == (int)_battleData.BattleApiModel.GvGSecondApiModel.AttackTurnCount
                && !BattleManager.Battle.IsJudgeEnd)
            {
                BattleManager.BattleResultCutInController.BattleResultMotion.ExecuteToBeContinued();
            }
            else
            {
                complete?.Invoke();
            }
        }

        /// <summary>
        /// Plays one enemy's reaction as a coroutine observable; the WhenAll in UpdateEnemyStatus
        /// waits for its OnCompleted.
        /// </summary>
        private IEnumerator ExecuteResultAnimationAsync(
            IObserver<Unit> observer,
            CancellationToken cancel,
            DeckPosition deckPosition,
            AnimationTypes animationType,
            int offsetHitPoint)
        {
            // Looks up the controller by deck position, the same key used to build the reaction
            // list.
            var controller = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == deckPosition);
            // The damage numbers were shown and the hit points set by UpdateEnemyStatus; this
            // plays the enemy's reaction, as the first round does.
            switch (animationType)
            {
                case AnimationTypes.Damage:
                    controller.CharacterMotion.DamageBackward();
                    yield return BattleYielders.WaitForSeconds(0.35F);
                    break;
                // A death plays the hit reaction first and then the death motion, taking 2.35
                // seconds in total.
                case AnimationTypes.Died:
                    controller.CharacterMotion.DamageBackward();
                    yield return BattleYielders.WaitForSeconds(0.35F);
                    controller.CharacterMotion.Died();
                    yield return BattleYielders.WaitForSeconds(2F);
                    break;
                case AnimationTypes.Heal:
                    // The heal number shows the positive offset, for example +200.
                    var healPointController = SingletonMonoBehaviour<DamagePointSpawner>.Instance.SpawnHealPoint(controller);
                    healPointController.Init(offsetHitPoint);
                    yield return BattleYielders.WaitForSeconds(1.2F);
                    break;
                case AnimationTypes.Revive:
                    // Revive plays the controller's revive handling with false and waits 1.2
                    // seconds.
                    controller.OnRevive(false);
                    yield return BattleYielders.WaitForSeconds(1.2F);
                    break;
            }

            // A cancelled run stops without OnNext or OnCompleted, so nothing is signalled to the
            // waiting WhenAll.
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }
}
