/*
 * Implements a stage gimmick in which chosen living enemies carry a barrier that reduces or fully
 * blocks damage from player attacks made during the player's turn. At battle start and on each
 * player turn, up to BarrierCount stakeholder enemies are picked, stored in
 * MasterCharacterControllers, and each gets an area effect tracked by deck position. Both attack
 * delegates built in the constructor go through TryExecuteAddResult, which rewrites the
 * AttackResultDto in place; only the real result path also adds a hit effect and a slice-in. Enemy
 * turns remove the effects, and once every holder of the current set has died, the gimmick marks
 * itself cleared and stops acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using PlayerType = Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType;
using CharacterAttackType = Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType;
using StageGimmickMemberType = Burst.Shared.Dto.Battle.Const.BattleConstBase.StageGimmickMemberType;
using StageGimmickCategory = Burst.Shared.Dto.Battle.Const.BattleConstBase.StageGimmickCategory;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Barrier
{
    /// <summary>
    /// ギミック「聖なる障壁」
    /// </summary>
    public class GimmickFullBarrier : AbstractStageGimmick
    {
        #region Variables

        /// <summary>
        /// フィールドギミックのマスタ情報
        /// </summary>
        protected readonly StageGimmickMasterDto StageGimmickMaster;

        /// <summary>
        /// ギミック起動条件判定に必要キャラクター
        /// </summary>
        private readonly DeckPosition[] _stakeholders;

        /// <summary>
        /// バトルマネージャー
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// エフェクト生成
        /// </summary>
        private readonly StageGimmickSpawner _stageGimmickSpawner;

        /// <summary>
        /// エリアエフェクトID
        /// </summary>
        private readonly int _areaEffectId;

        /// <summary>
        /// ダメージエフェクトID
        /// </summary>
        private readonly int _damageEffectId;

        #endregion

        #region Properties

        /// <summary>
        /// ギミック無効化させるキャラクターを示すキャラクター情報
        /// </summary>
        public AbstractCharacterController[] MasterCharacterControllers { get; protected set; }
        #endregion


        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GimmickFullBarrier(StageGimmickMasterDto stageGimmickMaster)
        {
            BattleManager = BattleManager.Instance;
            _stageGimmickSpawner = StageGimmickSpawner.Instance;
            StageGimmickMaster = stageGimmickMaster;
            // Only deck positions whose member type is Stakeholder can ever be chosen as barrier
            // holders.
            _stakeholders = stageGimmickMaster.MemberTypes.Where(x => x.Value == StageGimmickMemberType.Stakeholder).Select(x => x.Key).ToArray();

            // Effect detail 1 is the barrier area effect; if no such entry exists, the id stays at
            // the int default of 0.
            var effect = StageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (effect != null)
            {
                _areaEffectId = effect.EffectId;
            }
            // Effect detail 2 is the per-hit damage effect, with the same default-to-0 rule as the
            // area effect.
            var damageEffect = StageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (damageEffect != null)
            {
                _damageEffectId = damageEffect.EffectId;
            }

            AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
            {
                if (TryExecuteAddResult(attackResult, attackType) == false)
                {
                    return;
                }
                // First cannot fail here, because TryExecuteAddResult has already returned false
                // when either the attacker or the target was missing.
                var attacker = BattleManager.Players.First(x => x.Character.DeckPosition == attackResult.DeckPosition);
                var target = BattleManager.Enemies.First(x => x.Character.DeckPosition == attackResult.TargetDeckPosition);

                // The hit effect is deferred until the damage is actually applied, so it plays in
                // sync with the damage display rather than at calculation time.
                attackResult.AddDamageAction(isDied =>
                {
                    _stageGimmickSpawner.SpawnEffect(_damageEffectId, target, Vector3.zero);
                });

                // The slice-in plays only on the first hit, so a multi-hit attack announces the
                // gimmick once.
                if (attackResult.CurrentHitCount == 1)
                {
                    OnExecutionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attacker.Character.CharacterId, attacker.Character.DeckPosition);
                }
            };

            // The prediction path applies the same in-place reduction so predicted damage matches
            // the real result, but it spawns no effects and no slice-in.
            AttackAddResultPredictAction = (attackResult, isAffected, isLastHit, attackType) =>
            {
                TryExecuteAddResult(attackResult, attackType);
            };
        }
        #endregion

        #region private fields
        /// <summary>
        /// 障壁エフェクト
        /// </summary>
        private readonly Dictionary<DeckPosition, BattleParticleController> _barrierEffects =
            new Dictionary<DeckPosition, BattleParticleController>();

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        #endregion
        
        #region Override methods

        /// <summary>
        /// Set by Dead once the last barrier of the current set is gone, and never reset
        /// afterwards, so it permanently disables IsActivating and CanExecute.
        /// </summary>
        private bool _isClear;

        /// <summary>
        /// ギミックが有効かどうかを返す
        /// </summary>
        public override bool IsActivating
        {
            get { return _isClear == false && IsExtinct == false; }
        }

        public override bool CanExecuteForSkillAttackCalculation
        {
            get
            {
                // The gimmick never alters the damage calculation itself; it only rewrites
                // finished attack results.
                return false;
            }
        }

        public override bool CanExecuteForSkillAttackResult
        {
            get { return true; }
        }

        /// <summary>
        /// 指定したディックポジションに対して実行可能な状態か
        /// </summary>
        /// <param name="deckPosition"></param>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            // Requires that MasterCharacterControllers has been assigned by OnChangePalyerTurn; a
            // target counts as protected only if it is one of the current holders.
            return !_isClear && MasterCharacterControllers.Any(x => x.Character.DeckPosition == deckPosition);
        }

        /// <summary>
        /// バリア数
        /// </summary>
        protected int BarrierCount
        {
            get
            {
                // 5体指定の時は全体から
                if (StageGimmickMaster.ExecutionCount == 5)
                {
                    // An execution count of 5 means every living enemy receives a barrier.
                    return BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);
                }
                // それ以下の時は現在設置数から
                var aliveCount = BattleManager.Enemies.Count(x => x.Character.IsAlive.Value);
                // When there are no more living enemies than the execution count, one enemy is
                // left unprotected. For example, with an execution count of 2: 4 alive gives 2, 2
                // alive gives 1, 1 alive gives 0, and 0 alive gives -1, which is clamped to 0.
                var count = aliveCount > StageGimmickMaster.ExecutionCount ?
                    StageGimmickMaster.ExecutionCount : aliveCount - 1;

                return count >= 0 ? count : 0;
            }
        }


        /// <summary>
        /// 攻撃結果に対してギミック効果を加算可能かどうか
        /// </summary>
        private bool TryExecuteAddResult(AttackResultDto attackResult, CharacterAttackType attackType)
        {
            // Barriers only react to player-turn attacks on a current holder, and a result flagged
            // as a burst attack is never reduced.
            if (BattleManager.Turn.IsPlayer.Value == false || CanExecute(attackResult.TargetDeckPosition) == false || attackResult.IsBurstAttack)
            {
                return false;
            }

            // 通常 & 奥義 & フィールドスキル以外は無効
            if (attackType != CharacterAttackType.通常攻撃 &&
                attackType != CharacterAttackType.バーストアタック &&
                attackType != CharacterAttackType.攻撃スキル)
            {
                return false;
            }

            var attacker = BattleManager.Players.FirstOrDefault(x => x.Character.DeckPosition == attackResult.DeckPosition);
            var target = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == attackResult.TargetDeckPosition);
            if (attacker == null || target == null)
            {
                return false;
            }

            // 自分とのダメージがパッシブにより0の場合は無効
            if (attacker.Character.PassiveSkill != null && attacker.Character.PassiveSkill.ShouldInvalidStageGimmick(StageGimmickMaster))
            {
                return false;
            }

            // 補正がかからない場合もパス
            if (attackResult.EffectPoint == 0)
            {
                return false;
            }


            // An EffectValue1 of 1 or more blocks the hit completely: damage becomes 0, the
            // shield-break, overkill and critical flags are cleared, and the result is marked as a
            // guard.
            if (StageGimmickMaster.EffectValue1 >= 1)
            {
                attackResult.EffectPoint = 0;
                attackResult.IsShieldBreak = false;
                attackResult.IsOverKill = false;
                attackResult.IsCritical = false;
                attackResult.IsGuardShield = true;
            }
            else
            {
                // Otherwise damage is scaled and truncated. For example, 150 × 0.3 gives 45, while
                // 3 × 0.3 = 0.9 truncates to 0 and is then set to -1 so the result is not left at
                // zero.
                attackResult.EffectPoint = (int)(attackResult.EffectPoint * StageGimmickMaster.EffectValue1);
                if (attackResult.EffectPoint == 0)
                {
                    attackResult.EffectPoint = -1;
                }
            }
            return true;
        }

        /// <summary>
        /// 死亡処理
        /// </summary>
        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, PlayerType targetType, bool isMine)
        {
            // Player deaths, enemies that are not current holders, and holders whose effect has
            // already been removed are all ignored.
            if (targetType == PlayerType.Player || CanExecute(targetDeckPosition) == false ||
                _barrierEffects.ContainsKey(targetDeckPosition) == false)
            {
                return;
            }

            _barrierEffects[targetDeckPosition].CompleteAction();
            _barrierEffects.Remove(targetDeckPosition);
            // The gimmick is cleared only when the last barrier effect of the current set has been
            // removed by a death.
            if (_barrierEffects.Any())
            {
                return;
            }

            OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, isMine: isMine);
            _isClear = true;

        }

        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            // The target's shield-break rate may always be reduced, whether or not that target
            // holds a barrier.
            return true;
        }


        /// <summary>
        /// ギミックが成功したかどうか
        /// </summary>
        public override bool CanExecuteSucceess
        {
            // The gimmick never reports a success state.
            get { return false; }
        }

        /// <summary>
        /// バトル開始時の初期化処理
        /// </summary>
        public override IEnumerator OnBattleStart()
        {
            // At battle start, holders are chosen deterministically as the living stakeholders
            // with the largest BasePosition.x, limited to BarrierCount.
            var enemies = BattleManager.Enemies
                .Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                .OrderByDescending(x => x.BasePosition.x)
                .Take(BarrierCount)
                .Select(x => x.Character.DeckPosition)
                .ToArray();

            OnChangePalyerTurn(enemies);
            // The fixed 2-second wait gives the barrier effects time to appear before play
            // continues.
            yield return BattleYielders.WaitForSeconds(2f);
        }


        /// <summary>
        /// プレイヤー設置ターンの処理
        /// </summary>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            // ---- ここから先はプレイヤータイミングのみ
            var masters = BattleManager.Turn.Count.Value != 1
                ? BattleManager.Enemies
                        .Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                        .Shuffle()
                        .Take(BarrierCount)
                        .Select(x => x.Character.DeckPosition)
                        .ToArray()
                    : BattleManager.Enemies
                        .Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                        .Take(BarrierCount)
                        .Select(x => x.Character.DeckPosition)
                        .ToArray();

            // With no eligible holders, the holder list is emptied so CanExecute rejects every
            // target, and the routine ends without the wait.
            if (masters.Any() == false)
            {
                MasterCharacterControllers = new AbstractCharacterController[0];
                yield break;
            }

            OnChangePalyerTurn(masters);
            yield return BattleYielders.WaitForSeconds(2f);
        }


		protected void OnChangePalyerTurn(DeckPosition[] masterDeckPositions)
		{ 
			// BarrierCount is evaluated again here, so if alive counts have since dropped it to 0,
			// no barriers are placed even when positions were passed in.
			if (BarrierCount == 0)
			{
				MasterCharacterControllers = new AbstractCharacterController[0];
				return;
			}
			// Holders keep the order of BattleManager.Enemies, not the order of
			// masterDeckPositions.
			MasterCharacterControllers = BattleManager.Enemies.Where(x => masterDeckPositions.Contains(x.Character.DeckPosition)).ToArray();
            // If no enemy matches, existing effects are left untouched.
            if (MasterCharacterControllers.Any() == false)
            {
                return;
            }
            // The dictionary is only emptied here, not completed; effects from the previous player
            // turn are expected to have been completed already by OnChangeEnemyTurn.
            _barrierEffects.Clear();
            for (var i = 0; i < MasterCharacterControllers.Length; i++)
            {
                var effect = _stageGimmickSpawner.SpawnEffect(_areaEffectId, MasterCharacterControllers[i], Vector3.zero);
                _barrierEffects[MasterCharacterControllers[i].Character.DeckPosition] = effect;

                // Layerを監視する
                MasterCharacterControllers[i].Layer
                    .TakeUntilDisable(effect)
                    .Subscribe(layer =>
                    {
                        // The effect object and all of its children follow the holder's layer, so
                        // the barrier renders on the same layer as the enemy; the subscription
                        // ends when the effect is disabled, and errors are ignored by the empty
                        // handler.
                        effect.gameObject.layer = layer;
                        foreach (var child in effect.gameObject.GetChildren(true))
                        {
                            child.layer = layer;
                        }
                    }, ex => { });
            }
        }

        /// <summary>
        /// エネミーターンの処理
        /// </summary>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            // If no barriers remain, for example because every holder died and the gimmick
            // cleared, there is nothing to tear down.
            if (_barrierEffects.Any() == false)
            {
                yield break;
            }
            // Barriers exist only for one player turn: every effect is completed and the map is
            // emptied, so Dead ignores deaths during the enemy turn. MasterCharacterControllers is
            // not reset, but TryExecuteAddResult still refuses to act because it is not the
            // player's turn.
            _barrierEffects.ForEach(x =>
            {
                x.Value.CompleteAction();
            });
            _disposables.Dispose();
            _barrierEffects.Clear();
        }

        public override void OnExtinct(StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // IsExtinct turns IsActivating false, but unlike _isClear it is not checked by
            // CanExecute.
            IsExtinct = true;
            OnExtinctionGimmickSliceIn(PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, isMine: isMine);
        }

        /// <summary>
        /// 攻撃開始時の処理
        /// </summary>
        public override Action AttackStartAction { get; protected set; }

        /// <summary>
        /// 攻撃計算時の処理
        /// </summary>
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>
        /// 攻撃結果予測時の処理
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackAddResultPredictAction { get; protected set; }

        /// <summary>
        /// 攻撃結果時の処理
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, CharacterAttackType> AttackResultAction { get; protected set; }

        /// <summary>
        /// ターン切り替え時の送信処理
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, UniRx.CancellationToken cancel, PlayerType playerType)
        {
            // No data is sent on a turn change.
            yield break;
        }
        #endregion
    }
}
