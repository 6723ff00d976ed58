/*
 * Buffs the enemy at Position5 each time another enemy dies, and ends the gimmick when that enemy
 * dies. At construction it records which enemy positions are already dead, and the number of dead
 * positions picks an attack and defense buff from a fixed table. Dead drives all state changes: it
 * marks each enemy position once, then either reapplies the buff and shows an effect and slice-in,
 * or calls OnExtinct when the Position5 enemy falls. The battle-start and turn routines do
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.PhaseChange
{
    public class GimmickPhaseChange : AbstractStageGimmick
    {
        /// <summary>
        /// The enemy at this position is the one that gets buffed. Dead compares against
        /// DeckPosition.Position5 directly, so the two must stay equal.
        /// </summary>
        private const DeckPosition MasterDeckPosition = DeckPosition.Position5;

        /// <summary>
        /// 敵スポーン時の管理を行うクラス
        /// </summary>
        private readonly StageGimmickSpawner _stageGimmickSpawner;

        protected readonly StageGimmickMasterDto StageGimmickMaster;
        private readonly AbstractCharacterController _master;
        protected readonly BattleManager BattleManager;
        private readonly int _effectId;
        /// <summary>
        /// Maps the number of dead enemy positions to the amount added to attack and defense.
        /// Counts outside 1 to 4 give no buff.
        /// </summary>
        private readonly Dictionary<int, int> _buff = new Dictionary<int, int> { { 1, 100 }, { 2, 200 }, { 3, 300 }, { 4, 400 } };
        /// <summary>
        /// Keyed by each enemy's deck position at construction. Enemies that are already dead start
        /// as true and count toward the first buff.
        /// </summary>
        private readonly Dictionary<DeckPosition, bool> _isAlreadyDeads;

        public GimmickPhaseChange(StageGimmickMasterDto stageGimmickMaster)
        {
            this.BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            this._stageGimmickSpawner = SingletonMonoBehaviour<StageGimmickSpawner>.Instance;
            this.StageGimmickMaster = stageGimmickMaster;
            this._isAlreadyDeads = this.BattleManager.Enemies.ToDictionary(x => x.Character.DeckPosition, y => !y.Character.IsAlive.Value);
            this._master = this.BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == MasterDeckPosition);
            // Without a living leader there is nothing to buff, so the gimmick is spent from the
            // start. The effect id stays at its default and no starting buff is applied.
            if (this._master == null || !this._master.Character.IsAlive.Value)
            {
                this.IsExtinct = true;
                return;
            }

            // The effect master with DetailId 1 supplies the id used for the death effect and the
            // buff effect ids. If there is no such entry, the id keeps its default.
            var dto = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (dto != null)
            {
                this._effectId = dto.EffectId;
            }
            // A starting buff is added only if some enemies are already dead. For example, one
            // dead enemy gives DeadCount 1 and a buff of 100.
            AddBuff();
        }

        /// <summary>
        /// With five or more dead positions, ContainsKey fails and the buff is 0.
        /// </summary>
        private int Buff => !this._buff.ContainsKey(DeadCount) ? 0 : this._buff[DeadCount];

        private int DeadCount { get; set; }

        /// <summary>
        /// 収束中か
        /// </summary>
        public override bool IsActivating => !this.IsExtinct ||
            (this._master != null && this._master.Character.IsAlive.Value);

        /// <summary>
        /// The deck position is ignored, and the result always equals IsActivating.
        /// </summary>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            return IsActivating;
        }

        /// <summary>
        /// 通常攻撃演算処理実行
        /// </summary>
        public override bool CanExecuteForSkillAttackCalculation => false;

        /// <summary>
        /// 通常攻撃結果処理実行
        /// </summary>
        public override bool CanExecuteForSkillAttackResult => false;

        /// <summary>
        /// 対象のキャラクターの弱点の状態異常が軽減されるかどうか
        /// </summary>
        /// <param name="targetDeckPosition">対象のキャラクターの立ち位置</param>
        /// <returns>弱点の状態異常が軽減されるかどうかの判定</returns>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            // Never blocks the reduction, whatever the target position.
            return true;
        }

        /// <summary>
        /// 成功カウントダウンステージギミック実行
        /// </summary>
        public override bool CanExecuteSucceess => false;

        /// <summary>
        /// 初回のみ実行されるステージギミック実行
        /// </summary>
        public override IEnumerator OnBattleStart()
        {
            yield break;
        }

        /// <summary>
        /// プレイヤーフェイズ更新時に実行されるもの。
        /// BattleStart時にも実行される。
        /// </summary>
        /// <param name="isBattleStart">BattleStart時に実行されたかのフラグ。</param>
        /// <param name="stageGimmickId">実行対象のID。falseだと全部実行</param>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            yield break;
        }

        /// <summary> 
        /// エネミーフェイズ更新時に実行されるもの
        /// </summary>
        /// <param name="stageGimmickId">実行対象のID。falseだと全部実行</param>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            yield break;
        }

        /// <summary>
        /// どちらかのステージギミックが終了するで実行
        /// </summary>
        /// <param name="stageGimmickCategory">発動条件カテゴリ</param>
        /// <param name="deckPosition">キャラ位置(キャラが対象の場合のみ)</param>
        /// <param name="isMine">MultiQuestの反対側もギミックをフェードアウトするかどうかのフラグ</param>
        public override void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // After this, IsActivating stays true only while the Position5 enemy is alive.
            this.IsExtinct = true;
            // The slice-in is shown on the player side, whose attack ended the gimmick.
            OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, this.StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
        }

        /// <summary>
        /// 通常攻撃開始
        /// </summary>
        public override Action AttackStartAction { get; protected set; }

        /// <summary>
        /// 通常攻撃演算処理実行
        /// </summary>
        public override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>
        /// 通常攻撃結果処理実行 予測
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackAddResultPredictAction { get; protected set; }

        /// <summary>
        /// 通常攻撃結果処理実行
        /// </summary>
        public override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType> AttackResultAction { get; protected set; }

        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, BattleConstBase.PlayerType targetType, bool isMine)
        {
            // Player deaths are ignored.
            if (targetType == BattleConstBase.PlayerType.Player) return;
            if (!this.IsActivating) return;
            // Each position is handled once, so a repeated death report for the same position
            // returns here.
            if (this._isAlreadyDeads[targetDeckPosition]) return;

            this._isAlreadyDeads[targetDeckPosition] = true;

            // This enemy was marked dead above, so later reports for it are ignored.
            if (targetDeckPosition == DeckPosition.Position5)
            {
                OnExtinct(this.StageGimmickMaster.GimmickCategory, attackerCharacterId, targetDeckPosition, isMine);
            }
            else
            {
                // AddBuff recounts from the map, so the buff follows the total number of dead, not
                // this call. With two earlier deaths, this one makes DeadCount 3 and a buff of
                // 300.
                AddBuff();
                // The effect and the slice-in point at the Position5 enemy on the enemy side, not
                // at the enemy that died.
                this._stageGimmickSpawner.SpawnEffect(this._effectId, this._master, Vector3.zero);
                OnExecutionGimmickSliceIn(
                    BattleConstBase.PlayerType.Enemy,
                    StageGimmickMaster.SliceTitle,
                    _master.Character.CharacterId,
                    _master.Character.DeckPosition,
                    true);
            }
        }

        private void AddBuff()
        {
            this.DeadCount = this._isAlreadyDeads.Values.Count(x => x);
            // No buff is added when the count falls outside the table, zero included.
            if (this.Buff == 0) return;

            // Both buffs use the table amount, last for an infinite number of turns, and pass the
            // effect id for both id arguments.
            this._master.Character.AddAttackPowerBuff(this._master.Character.PlayerType, this.Buff, BattleConst.InfinityTurn, this._effectId, this._effectId);
            this._master.Character.AddDefenseBuff(this._master.Character.PlayerType, this.Buff, BattleConst.InfinityTurn, this._effectId, this._effectId);
        }

        /// <summary>
        /// The send and receive turn-change routines finish at once, and
        /// ReceiveCompleteStageGimmick does nothing.
        /// </summary>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            yield break;
        }

        public override IEnumerator ReceiveExecuteTurnChangeRoutine(StageGimmickExecution stageGimmickExecution)
        {
            yield break;
        }

        public override void ReceiveCompleteStageGimmick()
        {
        }
    }
}
