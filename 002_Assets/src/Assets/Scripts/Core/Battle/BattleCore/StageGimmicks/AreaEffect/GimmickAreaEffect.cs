/*
 * Places area effects on chosen enemies during the player's turn. It then penalizes player
 * characters whose melee attacks hit an enemy inside an area, with poison, delayed paralysis, or
 * halved damage for one element. The constructor picks the hook delegates once, from the master's
 * effect type. The battle then calls OnBattleStart or OnChangePalyerTurn to choose enemies and
 * spawn areas into _areaEffects, which CanExecute reads to gate every hook. OnChangeEnemyTurn
 * removes all areas, and Dead removes a killed enemy's area, clearing the gimmick once none
 * remain; _effectedPlayerControllers limits each attacker to one trigger per player turn and is
 * reset whenever areas are placed again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;
using Burst.Shared.Dto.Battle.Core;
using Photon;
using UniRx;
using UnityEngine;
using CharacterAttackType = Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.AreaEffect
{
    public class GimmickAreaEffect : AbstractStageGimmick
    {
        #region 発動条件/発動

        #region 生成

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stageGimmickMaster"></param>
        public GimmickAreaEffect(StageGimmickMasterDto stageGimmickMaster)
            : base()
        {
            // Both managers are read once here and kept for the lifetime of the gimmick; every
            // hook below uses these stored references.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            _stageGimmickSpawner = SingletonMonoBehaviour<StageGimmickSpawner>.Instance;

            StageGimmickMaster = stageGimmickMaster;

            // Stakeholders are the deck positions the master marks with member type Stakeholder.
            // Only enemies at these positions can receive an area or keep IsActivating true.
            _stakeholders = StageGimmickMaster.MemberTypes.Where(x => x.Value == StageGimmickMemberType.Stakeholder).Select(x => x.Key).ToArray();


            // Detail 1 of the effect masters gives the particle placed on enemies, and detail 2
            // gives the effect shown on a penalized player character. A missing detail leaves the
            // matching id at 0.
            var areaEffectMasters = StageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (areaEffectMasters != null)
                _areaEffectId = areaEffectMasters.EffectId;

            var effectMasters = StageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (effectMasters != null)
                _effectId = effectMasters.EffectId;

            // Only the delegates for this instance's effect type are assigned. For a type not
            // listed here, AttackCalculateAction and AttackResultAction stay unset, so areas are
            // shown but nothing happens on hits.
            switch (StageGimmickMaster.GimmickEffectType)
            {
                #region 能力低下１

                case StageGimmickEffectType.毒:
                    // Runs for each attack result. The guards drop out in order, so poison lands
                    // only on a non-burst, affecting, melee hit by the player side on an enemy
                    // that holds an area, and only once per attacker per turn.
                    AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
                        {
                            if (!BattleManager.Turn.IsPlayer.Value)
                                return;

                            if (!CanExecute(attackResult.TargetDeckPosition))
                                return;


                            if (attackResult.IsBurstAttack) return;

                            if (!isAffected)
                                return;

                            if (attackResult.IsRanged)
                                return;

                            // Matching on the attacker's deck position blocks a second poison for
                            // the same attacker until OnChangePalyerTurn clears the list.
                            if (_effectedPlayerControllers.Any(x => x.Character.DeckPosition == attackResult.DeckPosition))
                                return;

                            var damagePlayer = BattleManager.Players.FirstOrDefault(x => x.Character.DeckPosition == attackResult.DeckPosition);
                            if (damagePlayer == null)
                                return;


                            // A passive skill that voids this gimmick exempts the attacker before
                            // any state is recorded.
                            if (damagePlayer.Character.PassiveSkill != null && damagePlayer.Character.PassiveSkill.ShouldInvalidStageGimmick(StageGimmickMaster))
                                return;


                            // Inside the poison branch the type is always 毒, so the category here
                            // is always 10. The same expression in the paralysis branch yields 0.
                            var effectCategory = StageGimmickMaster.GimmickEffectType != StageGimmickEffectType.毒 ? 0 : 10;

                            // The attacker is recorded before the state is applied, so any later
                            // hit in the same turn returns at the duplicate check.
                            _effectedPlayerControllers.Add(damagePlayer);
                            _stageGimmickSpawner.SpawnEffect(_effectId, damagePlayer, Vector3.zero);
                            // The state is attributed to the enemy side, with the detail-2 effect
                            // id in both id arguments. This call passes 3 where the paralysis call
                            // passes 2.
                            damagePlayer.Character.AddAbnormalState(CharacterAbnormalState.毒, PlayerType.Enemy, 3, effectCategory, _effectId, _effectId);

                            OnExecutionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, damagePlayer.Character.CharacterId, damagePlayer.Character.DeckPosition);
                        };
                    break;

                #endregion

                #region 行動不能１

                case StageGimmickEffectType.麻痺:
                    // Uses the same guards as poison, but the slice-in appears immediately while
                    // the paralysis itself is deferred.
                    AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
                        {
                            if (!BattleManager.Turn.IsPlayer.Value)
                                return;

                            if (!CanExecute(attackResult.TargetDeckPosition))
                                return;


                            if (attackResult.IsBurstAttack) return;

                            if (!isAffected)
                                return;

                            if (attackResult.IsRanged)
                                return;

                            if (_effectedPlayerControllers.Any(x => x.Character.DeckPosition == attackResult.DeckPosition))
                                return;

                            var damagePlayer = BattleManager.Players.FirstOrDefault(x => x.Character.DeckPosition == attackResult.DeckPosition);
                            if (damagePlayer == null)
                                return;


                            if (damagePlayer.Character.PassiveSkill != null && damagePlayer.Character.PassiveSkill.ShouldInvalidStageGimmick(StageGimmickMaster))
                                return;


                            OnExecutionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, damagePlayer.Character.CharacterId, damagePlayer.Character.DeckPosition);

                            _effectedPlayerControllers.Add(damagePlayer);
                            // The paralysis is queued on the attacker's AttackEndRoutines behind a
                            // 1.5 second wait instead of applied at once. The attacker is already
                            // recorded, so more hits before the routine runs queue nothing
                            // further.
                            damagePlayer.AttackEndRoutines.Add(SingletonMonoBehaviour<BattleManager>.Instance.WaitCoroutine(BattleYielders.WaitForSeconds(1.5f), () =>
                                {
                                    _stageGimmickSpawner.SpawnEffect(_effectId, damagePlayer, Vector3.zero);
                                    var effectCategory = StageGimmickMaster.GimmickEffectType != StageGimmickEffectType.毒 ? 0 : 10;
                                    damagePlayer.Character.AddAbnormalState(CharacterAbnormalState.麻痺, PlayerType.Enemy, 2, effectCategory, _effectId, _effectId);
                                }));
                        };
                    break;

                #endregion

                #region 火、水、雷、光、闇ダメージ低減

                // The five cut types share one body; they differ only in the element each compares
                // against.
                case StageGimmickEffectType.火属性攻撃カット:
                case StageGimmickEffectType.水属性攻撃カット:
                case StageGimmickEffectType.木属性攻撃カット:
                case StageGimmickEffectType.光属性攻撃カット:
                case StageGimmickEffectType.闇属性攻撃カット:
                    // Both lambdas below capture this value. The default branch cannot be reached
                    // from the outer labels, and if reached it would leave both delegates unset.
                    var elementType = ElementType.なし;
                    switch (StageGimmickMaster.GimmickEffectType)
                    {
                        case StageGimmickEffectType.火属性攻撃カット:
                            elementType = ElementType.火;
                            break;
                        case StageGimmickEffectType.水属性攻撃カット:
                            elementType = ElementType.水;
                            break;
                        case StageGimmickEffectType.木属性攻撃カット:
                            elementType = ElementType.木;
                            break;
                        case StageGimmickEffectType.光属性攻撃カット:
                            elementType = ElementType.光;
                            break;
                        case StageGimmickEffectType.闇属性攻撃カット:
                            elementType = ElementType.闇;
                            break;
                        default:
                            return;
                    }

                    // Runs during damage calculation. When a melee attacker of the matching
                    // element hits an enemy holding an area, the damage buff is set to 0.5. There
                    // is no once-per-turn limit here, so every qualifying hit in the turn is
                    // reduced.
                    AttackCalculateAction = parameter =>
                        {
                            if (!BattleManager.Turn.IsPlayer.Value)
                                return;

                            if (!CanExecute(parameter.TargetDeckPosition))
                                return;


                            var damagePlayer = BattleManager.Players.FirstOrDefault(x => x.Character.DeckPosition == parameter.DeckPosition);
                            if (damagePlayer == null)
                                return;


                            if (damagePlayer.Character.ElementType != elementType)
                                return;

                            // Ranged is read from the burst motion for burst attacks and from the
                            // normal motion otherwise, so burst attacks are also reduced. The
                            // poison and paralysis branches skip bursts entirely.
                            if (parameter.IsBurstAttack ? parameter.BurstAttackMotion.IsRanged : parameter.AttackMotion.IsRanged)
                                return;


                            if (damagePlayer.Character.PassiveSkill != null && damagePlayer.Character.PassiveSkill.ShouldInvalidStageGimmick(StageGimmickMaster))
                                return;


                            // The value is assigned, not multiplied, so it replaces whatever the
                            // parameter held.
                            parameter.DamageStatusBuff = 0.5;
                        };
                    // Repeats the calculation guards only to show the slice-in.
                    // _effectedPlayerControllers limits that to once per attacker per turn.
                    AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
                        {
                            if (!BattleManager.Turn.IsPlayer.Value)
                                return;

                            if (!CanExecute(attackResult.TargetDeckPosition))
                                return;


                            var damagePlayer = BattleManager.Players.FirstOrDefault(x => x.Character.DeckPosition == attackResult.DeckPosition);
                            if (damagePlayer == null)
                                return;


                            if (damagePlayer.Character.ElementType != elementType)
                                return;

                            if (attackResult.IsRanged)
                                return;


                            if (damagePlayer.Character.PassiveSkill != null && damagePlayer.Character.PassiveSkill.ShouldInvalidStageGimmick(StageGimmickMaster))
                                return;


                            // Contains compares controller instances, whereas the poison and
                            // paralysis branches match by deck position.
                            if (_effectedPlayerControllers.Contains(damagePlayer))
                                return;

                            _effectedPlayerControllers.Add(damagePlayer);
                            OnExecutionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, damagePlayer.Character.CharacterId, damagePlayer.Character.DeckPosition);
                        };
                    break;

                #endregion
            }
        }

        #endregion

        protected readonly StageGimmickMasterDto StageGimmickMaster;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly DeckPosition[] _stakeholders;
        private readonly StageGimmickSpawner _stageGimmickSpawner;

        /// <summary>
        /// 有効範囲
        /// </summary>
        private readonly Dictionary<DeckPosition, BattleParticleController> _areaEffects = new Dictionary<DeckPosition, BattleParticleController>();

        /// <summary>
        /// The particle id placed on each chosen enemy; it is used by OnChangePalyerTurn when
        /// spawning areas.
        /// </summary>
        private readonly int _areaEffectId;

        /// <summary>
        /// エフェクトのID
        /// </summary>
        private readonly int _effectId;

        /// <summary>
        /// Holds the attackers already penalized or announced in the current player turn. It is
        /// cleared only when OnChangePalyerTurn places a new set of areas.
        /// </summary>
        private readonly List<AbstractCharacterController> _effectedPlayerControllers = new List<AbstractCharacterController>();

        protected readonly BattleManager BattleManager;

        /// <summary>
        /// Becomes true in Dead when the last area disappears, and nothing here resets it. From
        /// then on CanExecute and IsActivating both return false.
        /// </summary>
        private bool _isClear = false;

        #endregion

        #region ギミック

        #region アクション

        /// <summary>
        /// AttackStartAction and AttackAddResultPredictAction are never assigned in this class, so
        /// they keep their default null. Sealing stops subclasses from overriding any of the four
        /// properties.
        /// </summary>
        public sealed override Action AttackStartAction { get; protected set; }
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackAddResultPredictAction { get; protected set; }
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackResultAction { get; protected set; }

        #endregion
        #region Photon用

        /// <summary>
        /// The network hooks do nothing: each routine ends at once and the countdown methods are
        /// empty, so this gimmick sends and receives nothing.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType playerType)
        {
            yield break;
        }

        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            yield break;
        }

        public override void ReceiveCompleteStageGimmick() { }

        public override void SendSuccessCountDown(DeckPosition deckPosition) { }

        public override void SendStopCountDown(DeckPosition deckPosition) { }

        public override void ReceiveCountDownSuccess(DeckPosition deckPosition) { }

        public override void ReceiveCountDownStop(DeckPosition deckPosition) { }

        public override IEnumerator ReceiveExecuteTarget(StageGimmickExecution stageGimmickExecution)
        {
            yield break;
        }

        #endregion

        #region 基底

        /// <summary>
        /// 発動数
        /// </summary>
        private int AreaCount
        {
            get
            {
                // An ExecutionCount of 5 puts an area on every living enemy. Otherwise the result
                // is ExecutionCount when more enemies than that are alive, and else one less than
                // the living count. With ExecutionCount 2: 4 alive gives 2, 2 alive gives 1, and 1
                // alive gives 0. The count covers all living enemies, not just stakeholders.
                if (StageGimmickMaster.ExecutionCount == 5)
                    return BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);

                var count = BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);

                if (count > StageGimmickMaster.ExecutionCount)
                    return StageGimmickMaster.ExecutionCount;

                // With no living enemies, count - 1 is -1, so the clamp returns 0.
                return count - 1 >= 0 ? count - 1 : 0;
            }
        }

        /// <summary>
        /// 発動していいかどうか
        /// </summary>
        public override bool IsActivating
        {
            get
            {
                // True while the gimmick is neither cleared nor extinct and a living stakeholder
                // exists. It does not check whether any area is currently placed.
                return
                    !_isClear
                    && !IsExtinct
                    && BattleManager.Enemies.Any(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition)); // 条件を満たした場合
            }
        }

        /// <summary>
        /// マスターのCharacterController
        /// </summary>
        public AbstractCharacterController[] MasterCharacterControllers { get; private set; }

        public override bool CanExecuteForSkillAttackCalculation { get { return false; } }

        public override bool CanExecuteForSkillAttackResult { get { return false; } }

        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType targetType, bool isMine)
        {
            // Only an enemy death at a position currently holding an area changes state. Its
            // particle is completed and removed. When the last area goes, the extinction slice-in
            // is shown and the gimmick is marked cleared.
            switch (StageGimmickMaster.GimmickEffectType)
            {
                #region 能力低下１

                case StageGimmickEffectType.毒:
                    if (targetType == PlayerType.Player)
                        return;

                    if (!CanExecute(targetDeckPosition))
                        return;

                    if (!_areaEffects.Any() || !_areaEffects.ContainsKey(targetDeckPosition))
                        return;

                    _areaEffects[targetDeckPosition].CompleteAction();
                    _areaEffects.Remove(targetDeckPosition);

                    if (_areaEffects.Any())
                        return;

                    // Passes the attacker that killed the last area-bearing enemy to the slice-in.
                    OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine);
                    _isClear = true;
                    break;

                #endregion

                #region 行動不能１

                // This label has no statements, so paralysis falls through to the element-cut
                // handling below, which matches the poison handling step for step.
                case StageGimmickEffectType.麻痺:

                #endregion

                #region 火、水、雷、光、闇ダメージ低減

                case StageGimmickEffectType.火属性攻撃カット:
                case StageGimmickEffectType.水属性攻撃カット:
                case StageGimmickEffectType.木属性攻撃カット:
                case StageGimmickEffectType.光属性攻撃カット:
                case StageGimmickEffectType.闇属性攻撃カット:
                    if (targetType == PlayerType.Player)
                        return;

                    if (!CanExecute(targetDeckPosition))
                        return;

                    if (!_areaEffects.Any() || !_areaEffects.ContainsKey(targetDeckPosition))
                        return;

                    _areaEffects[targetDeckPosition].CompleteAction();
                    _areaEffects.Remove(targetDeckPosition);

                    if (_areaEffects.Any())
                        return;

                    OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine);
                    _isClear = true;
                    break;

                #endregion
            }
        }

        /// <summary>
        /// Gates every attack hook. It returns true only if the gimmick is not cleared and the
        /// given position holds an area placed in the current player turn.
        /// </summary>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            if (_isClear)
                return false;

            return _areaEffects.Any(x => x.Key == deckPosition);
        }

        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition) { return true; }

        /// <summary>
        /// 解除条件を満たしているかどうか
        /// </summary>
        public override bool CanExecuteSucceess { get { return false; } }

        /// <summary>
        /// 初期化処理を行う
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnBattleStart()
        {
            // At battle start it takes the AreaCount living stakeholders with the largest
            // BasePosition.x, places their areas, then waits 2 seconds.
            var enemies = BattleManager.Enemies
                                       .Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                                       .OrderByDescending(x => x.BasePosition.x)
                                       .Take(AreaCount)
                                       .Select(x => x.Character.DeckPosition)
                                       .ToArray();
            OnChangePalyerTurn(enemies);
            yield return BattleYielders.WaitForSeconds(2);

            yield break;
        }

        /// <summary>
        /// プレイヤーのターンが変わった時の処理を行う
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            // On turn 1 the enemy list order is kept; on later turns the candidates are shuffled,
            // so areas move between turns. For example, with 3 living stakeholders and AreaCount
            // 2, turn 1 takes the first two listed, and later turns take any two. Take simply
            // returns fewer when AreaCount exceeds the number of stakeholders.
            var masters = BattleManager.Turn.Count.Value != 1
                ? BattleManager.Enemies.Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                               .Shuffle()
                               .Take(AreaCount)
                               .Select(x => x.Character.DeckPosition)
                               .ToArray()
                : BattleManager.Enemies.Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                               .Take(AreaCount)
                               .Select(x => x.Character.DeckPosition)
                               .ToArray();


            // With no candidate the masters are emptied and the routine ends without the 2-second
            // wait. _effectedPlayerControllers is not reset on this path.
            if (!masters.Any())
            {
                MasterCharacterControllers = new AbstractCharacterController[0];
                yield break;
            }

            OnChangePalyerTurn(masters);
            yield return BattleYielders.WaitForSeconds(2);

            yield break;
        }

        protected void OnChangePalyerTurn(DeckPosition[] masterDeckPositions)
        {
            // AreaCount is recomputed from the enemies alive now, so it can be 0 even when
            // positions were passed in.
            if (AreaCount == 0)
            {
                MasterCharacterControllers = new AbstractCharacterController[0];
                return;
            }

            MasterCharacterControllers = BattleManager.Enemies
                                                      .Where(x => masterDeckPositions.Contains(x.Character.DeckPosition))
                                                      .ToArray();

            if (!MasterCharacterControllers.Any())
                return;


            // The once-per-turn list restarts only when at least one master exists, that is, with
            // each new set of areas.
            _effectedPlayerControllers.Clear();

            // If every living attacker on the player side is paralysed, no area is placed this
            // turn, so none of the hooks can pass CanExecute. All returns true on an empty
            // sequence, so having no living attacker also skips placement.
            if (SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(x => x.Character.IsAlive.Value).All(x => x.Character.HasAbnormalState(CharacterAbnormalState.麻痺)))
                return;

            foreach (var t in MasterCharacterControllers)
            {
                var mineEffect = _stageGimmickSpawner.SpawnEffect(_areaEffectId, t, Vector3.zero);
                // The indexer replaces any existing entry for this position instead of throwing as
                // Add would.
                _areaEffects[t.Character.DeckPosition] = mineEffect;

                // Keeps the particle and all of its children on the enemy's current layer,
                // following later changes until the particle's component is disabled. Errors from
                // the stream are ignored.
                t.Layer.TakeUntilDisable(mineEffect)
                 .Subscribe(
                     layer =>
                         {
                             mineEffect.gameObject.layer = layer;
                             foreach (var child in mineEffect.gameObject.GetChildren(true))
                             {
                                 child.layer = layer;
                             }
                         },
                     ex =>
                         {
                         });
            }
        }

        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            // With no areas there is nothing to finish, so the routine ends before touching
            // _disposables.
            if (!_areaEffects.Any())
                yield break;

            // Each area particle is completed and the dictionary emptied. After this CanExecute is
            // false for every position until the next player turn places areas.
            _areaEffects.ForEach(x =>
                {
                    x.Value.CompleteAction();
                });
            _disposables.Dispose();
            _areaEffects.Clear();
        }

        public override void SuccessCountDown(AbstractCharacterController countDown) { }

        public override void StopCountDown(AbstractCharacterController countDown, bool isForced) { }

        public override void OnExtinct(StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // Unlike Dead, this neither sets _isClear nor removes areas. IsActivating turns false
            // through IsExtinct, while areas already placed keep gating the hooks until the enemy
            // turn clears them.
            IsExtinct = true;

            OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
        }

        #endregion

        #endregion
    }
}
