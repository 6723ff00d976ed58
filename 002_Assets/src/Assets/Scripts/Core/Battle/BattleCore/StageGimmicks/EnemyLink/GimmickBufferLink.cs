/*
 * Makes master enemies stronger while any linked stakeholder enemy lives: a master gets +4 defense
 * when the player hits it and +4 attack power when it attacks. On each player turn change, a ring
 * is spawned under every alive master, with a line from it to every alive stakeholder, through the
 * shared StageGimmickSpawner. These are hidden again when an attack starts. During the player
 * turn, a hit on an alive master either spawns a ring effect on that master or is handed to the
 * attacker's passive skill. When a death leaves no stakeholder alive, or OnExtinct is called, the
 * gimmick is marked extinct and an extinction slice-in is shown, guarded by a flag that
 * OnChangePalyerTurn clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using ValueType=Burst.Shared.Dto.Battle.Const.BattleConstBase.StageGimmickMemberType;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.EnemyLink
{
    /// <summary>
    /// バッファリンク
    /// </summary>
    public class GimmickBufferLink : AbstractStageGimmick
    {
        #region フィールド

        protected readonly BattleManager BattleManager;
        protected readonly StageGimmickMasterDto StageGimmickMaster;

        /// <summary>
        /// True only for the enemy-link category. Without it, IsActivating and CanExecute both
        /// return false, so no buff is ever applied.
        /// </summary>
        private readonly bool _isTargetStageGimmick;

        /// <summary>
        /// Deck positions whose member type is Master; these enemies receive the buffs, the rings
        /// and the hit effect.
        /// </summary>
        private readonly DeckPosition[] _masters;
        /// <summary>
        /// Deck positions whose member type is Stakeholder; while any enemy at one of them is
        /// alive, the masters keep their buffs.
        /// </summary>
        private readonly DeckPosition[] _stakeholders;

        private readonly StageGimmickSpawner _stageGimmickSpawner;
        private readonly int _enemyLinkLineEffectId;
        private readonly int _enemyLinkRingEffectId;
        private readonly int _enemyLinkEffectRingEffectId;

        #endregion


        #region コンストラクタ

        public GimmickBufferLink(StageGimmickMasterDto stageGimmickMaster)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            StageGimmickMaster = stageGimmickMaster;
            _stageGimmickSpawner = SingletonMonoBehaviour<StageGimmickSpawner>.Instance;
            _isTargetStageGimmick = stageGimmickMaster.GimmickCategory == BattleConstBase.StageGimmickCategory.エネミーリンク;
            _masters = stageGimmickMaster.MemberTypes.Where(x => x.Value == ValueType.Master).Select(x => x.Key).ToArray();
            _stakeholders = stageGimmickMaster.MemberTypes.Where(x => x.Value == ValueType.Stakeholder).Select(x => x.Key).ToArray();

            // Detail ids 1 to 3 give the link line, the ring under a master and the ring shown on a
            // hit; a missing detail leaves its id at 0.
            var lineEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (lineEffect != null) _enemyLinkLineEffectId = lineEffect.EffectId;
            var ringEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (ringEffect != null) _enemyLinkRingEffectId = ringEffect.EffectId;
            var effectRingEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 3);
            if (effectRingEffect != null) _enemyLinkEffectRingEffectId = effectRingEffect.EffectId;

            // The links drawn for the turn are taken down when the attack starts.
            AttackStartAction = DisableStageGimmickObject;
            // AttackStartActionCallback is the method that adds the buffs, so it is wired to
            // attack calculation, not to AttackStartAction.
            AttackCalculateAction = AttackStartActionCallback;
            // Hit results on a master are handled by AttackAddResultPredictActionCallback.
            AttackAddResultPredictAction = AttackAddResultPredictActionCallback;
        }

        #endregion


        #region プロパティ

        public sealed override Action AttackStartAction { get; protected set; }
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }
        public sealed override Action<AttackResultDto, bool, bool, Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType> AttackAddResultPredictAction { get; protected set; }
        public sealed override Action<AttackResultDto, bool, bool, Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType> AttackResultAction { get; protected set; }

        /// <summary>
        /// Set after an extinction slice-in so that Dead and OnExtinct do not show it again. It is
        /// cleared when OnChangePalyerTurn finds an alive master.
        /// </summary>
        private bool IsShowExtinctionGimmickSliceIn { get; set; }
        #endregion


        #region メソッド(public)

        public override System.Collections.IEnumerator SendExecuteTurnChangeRoutine(IObserver<UniRx.Unit> observer,
            CancellationToken cancel, Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType playerType)
        {
            // Nothing is sent for this gimmick on turn change.
            yield break;
        }

        /// <summary>
        /// ギミックが発動中かどうか判定
        /// </summary>
        public override bool IsActivating
        {
            get
            {
                // Every condition must hold: the category matches, the gimmick is not extinct, and
                // at least one stakeholder and at least one master are alive. If either side is
                // all dead, the link reports inactive.
                return _isTargetStageGimmick && !IsExtinct && BattleManager.Enemies.Where(x => _stakeholders.Contains(x.Character.DeckPosition))
                    .Where(x => x.Character.IsAlive.Value)
                    .Any()
                    && BattleManager.Enemies.Where(x => _masters.Contains(x.Character.DeckPosition))
                        .Where(x => x.Character.IsAlive.Value)
                        .Any();
            }
        }
        /// <summary>
        /// スキルによる攻撃計算時に使用可能か
        /// </summary>
        public override bool CanExecuteForSkillAttackCalculation
        {
            get { return false; }
        }

        /// <summary>
        /// スキルによる攻撃結果時に使用可能か
        /// </summary>
        public override bool CanExecuteForSkillAttackResult
        {
            get { return false; }
        }
        
        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType targetType, bool isMine)
        {
            // Deaths on the player side never affect the link.
            if (targetType == Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player)
            {
                return;
            }

            var aliveMasters = BattleManager.Enemies.Where(x => _masters.Contains(x.Character.DeckPosition))
                .Where(x => x.Character.IsAlive.Value).ToArray();
            // Nothing changes while no master is alive, when the dead enemy was not a stakeholder,
            // or while the link still counts as active, for example because another stakeholder is
            // alive.
            if (!aliveMasters.Any() || !_stakeholders.Contains(targetDeckPosition) || IsActivating)
            {
                return;
            }

            // Checks every stakeholder enemy, alive or dead. For example, with stakeholders at two
            // positions, the gimmick becomes extinct only after both have died.
            if (BattleManager.Enemies.Where(x => _stakeholders.Contains(x.Character.DeckPosition)).All(x => !x.Character.IsAlive.Value))
            {
                IsExtinct = true;
            }

            if (IsShowExtinctionGimmickSliceIn)
            {
                return;
            }

            // Shown on the player side with the attacker's id and position. It is then flagged so
            // that another death in the same turn does not repeat it.
            OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, isMine: isMine);
            IsShowExtinctionGimmickSliceIn = true;
        }

        /// <summary>
        /// シールド妨害率の減算を行えるか
        /// </summary>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            // Returns true for every target, so this gimmick never blocks the decrement.
            return true;
        }

        /// <summary>
        /// スキルの成功率を変動を行える状態かどうか
        /// </summary>
        public override bool CanExecuteSucceess
        {
            get { return false; }
        }

        /// <summary>
        /// 戦闘開始時に処理するべきこと
        /// </summary>
        public override System.Collections.IEnumerator OnBattleStart()
        {
            // With no master alive, no slice-in or link visuals are shown at battle start.
            var aliveMasters = BattleManager.Enemies.Where(x => _masters.Contains(x.Character.DeckPosition)).Where(x => x.Character.IsAlive.Value).ToArray();
            if (!aliveMasters.Any())
            {
                yield break;
            }

            // The first alive master supplies the character id and position for the execution
            // slice-in, shown on the enemy side.
            AbstractCharacterController aliveMaster = aliveMasters.FirstOrDefault();
            if (aliveMaster != null)
            {
                OnExecutionGimmickSliceIn(BattleConstBase.PlayerType.Enemy, StageGimmickMaster.SliceTitle,
                    aliveMaster.Character.CharacterId,
                    aliveMaster.Character.DeckPosition);
            }

            // Draws the first rings and lines through the same routine as a player turn change and
            // waits for their show animations, then pauses 1.5 seconds.
            yield return BattleManager.StartCoroutine(OnChangePalyerTurn(true));
            yield return BattleYielders.WaitForSeconds(1.5f);
        }

        /// <summary>
        /// プレイヤーのターンが切り替わった際に処理するべきこと
        /// </summary>
        public override System.Collections.IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId = null)
        {
            var aliveMasters = BattleManager.Enemies.Where(x => _masters.Contains(x.Character.DeckPosition)).Where(x => x.Character.IsAlive.Value).ToArray();
            if (!aliveMasters.Any())
            {
                yield break;
            }

            // A new player turn allows the extinction slice-in to be shown again.
            IsShowExtinctionGimmickSliceIn = false;

            List<IEnumerator> animations = new List<IEnumerator>();
            for (int i = 0; i < aliveMasters.Length; i++)
            {
                // Per-iteration copy of i, captured by the Select lambda below.
                var j = i;
                _stageGimmickSpawner.SpawnEnemyLinkRing(StageGimmickMaster.GimmickEffectType, _enemyLinkRingEffectId, aliveMasters[i]);
                // Alive stakeholders are gathered again for each master. For example, 2 alive
                // masters and 3 alive stakeholders give 2 rings and 6 lines, and all 6 line show
                // animations run in parallel below.
                var stakeholders = BattleManager.Enemies.Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition)).ToArray();
                animations.AddRange(stakeholders.Select(x => _stageGimmickSpawner.SpawnEnemyLinkLine(StageGimmickMaster.GimmickEffectType, _enemyLinkLineEffectId, aliveMasters[j], x).OnShow()));
            }
            yield return BattleManager.StartCoroutineParallel(animations.ToArray());
        }

        /// <summary>
        /// 敵のターンが切り替わった際に処理するべきこと
        /// </summary>
        public override System.Collections.IEnumerator OnChangeEnemyTurn(int? stageGimmickId = null)
        {
            // The link does nothing when the enemy turn starts.
            yield break;
        }

        public override void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // Unlike Dead, this marks the gimmick extinct without checking whether any stakeholder
            // is still alive.
            IsExtinct = true;

            if (IsShowExtinctionGimmickSliceIn)
            {
                return;
            }

            OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, isMine: isMine);
            IsShowExtinctionGimmickSliceIn = true;
        }
     
        #endregion

        #region メソッド(private)

        /// <summary>
        /// True when the category matches, the position belongs to a master, and at least one
        /// stakeholder enemy is alive. The master's own alive state is not checked here.
        /// </summary>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            if (!_isTargetStageGimmick)
            {
                return false;
            }

            return _masters.Contains(deckPosition) &&
                   BattleManager.Enemies.Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value);
        }

        private void AttackStartActionCallback(BattleArithmeticParameter parameter)
        {
            // On the player turn, the target is checked as the defending master; on the enemy
            // turn, the attacker is checked as the master. Either way a flat 4 is added to the
            // buff already in the parameter.
            if (BattleManager.Turn.IsPlayer.Value)
            {
                if (CanExecute(parameter.TargetDeckPosition))
                {
                    parameter.DefenseBuff += 4;
                }
            }
            else
            {
                if (CanExecute(parameter.DeckPosition))
                {
                    parameter.AttackPowerBuff += 4;
                }
            }
        }

        private void AttackAddResultPredictActionCallback(AttackResultDto attackResult, bool isAffected, bool isLastHit, Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType attackType)
        {
            // Only player-turn hits register anything, and only when the result is present and its
            // target is an alive master.
            if (!BattleManager.Turn.IsPlayer.Value)
            {
                return;
            }

            if (attackResult == null)
            {
                return;
            }

            if (!_masters.Contains(attackResult.TargetDeckPosition))
            {
                return;
            }

            // The first enemy at the target position is taken as the hit master.
            var master = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == attackResult.TargetDeckPosition);
            if (master == null || !master.Character.IsAlive.Value)
            {
                return;
            }

            // Registers a callback on the attack result through AddDamageAction; the checks inside
            // use the master and attack type captured here.
            attackResult.AddDamageAction(isDied =>
            {
                if (attackType != Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType.バーストチェイン) //マルチアルティメット表示中は以下処理を行わない
                {
                    // When the attacker's passive skill claims this gimmick for this master, the
                    // skill handles the result and no ring effect is spawned.
                    AbstractCharacterController attackCharacter = BattleManager.GetAttackCharacterController(attackResult.DeckPosition);
                    if (attackCharacter.Character.PassiveSkill != null &&
                        attackCharacter.Character.PassiveSkill.ShouldExecuteStageGimmickAttackResult(StageGimmickMaster) &&
                        attackResult.TargetDeckPosition == master.Character.DeckPosition)
                    {
                        attackCharacter.Character.PassiveSkill.ExecuteStageGimmickAttackResult(StageGimmickMaster,attackCharacter.Character.CharacterId, attackCharacter.Character.DeckPosition, true);
                        return;
                    }
                }

                // Otherwise, the hit ring is spawned on the master using the effect id from detail
                // 3.
                if (_masters.Contains(attackResult.TargetDeckPosition))
                {
                    SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEnemyLinkEffectRing(StageGimmickMaster.GimmickEffectType, _enemyLinkEffectRingEffectId, master);
                }
            });
        }

        private void DisableStageGimmickObject()
        {
            // Line hide animations are started in parallel without waiting, and the list is
            // cleared at once, so a later call finds no lines to hide.
            if (_stageGimmickSpawner.EnemyLinkLines.Any())
            {
                var animations = _stageGimmickSpawner.EnemyLinkLines.Select(x => x.OnHide()).ToArray();
                
                BattleManager.StartCoroutineParallel(animations);
                _stageGimmickSpawner.EnemyLinkLines.Clear();
            }

            if (_stageGimmickSpawner.EnemyLinkRings.Any())
            {
                // OnHide is called on each ring, and the ring list is cleared as well.
                _stageGimmickSpawner.EnemyLinkRings.ForEach(x => { x.OnHide(); });
                _stageGimmickSpawner.EnemyLinkRings.Clear();
            }
        }
        #endregion
    }
}
