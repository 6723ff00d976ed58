/*
 * Implements an enemy-link stage gimmick: enemies at master deck positions take no damage from the
 * player's burst attacks while any enemy at a stakeholder position is alive. The constructor
 * splits the master data's member table into the two position sets and assigns the attack hooks.
 * At battle start and on each player turn, the gimmick spawns a ring under every living master and
 * a line from it to each living stakeholder. The attack-start hook hides and clears these through
 * the lists shared on StageGimmickSpawner. When stakeholders die, Dead or OnExtinct marks the
 * gimmick extinct and plays the extinction slice-in, guarded by a flag that OnChangePalyerTurn
 * resets.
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

namespace Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.EnemyLink
{
    /// <summary>
    /// 敵連動型バースト
    /// </summary>
    public class GimmickBurstLink : AbstractStageGimmick
    {
        /// <summary>
        /// ステージギミック対象かどうか
        /// </summary>
        private readonly bool _isTargetStageGimmick;

        /// <summary>
        /// 攻撃した場合にバフが掛かる側
        /// </summary>
        private readonly DeckPosition[] _masters;

        /// <summary>
        /// ギミックの対象
        /// </summary>
        private readonly DeckPosition[] _stakeholders;

        /// <summary>
        /// ステージギミックのスポナー
        /// </summary>
        private readonly StageGimmickSpawner _stageGimmickSpawner;

        /// <summary>
        /// バフが掛かるときのエフェクト
        /// </summary>
        private readonly int _enemyLinkLineEffectId;

        /// <summary>
        /// 攻撃可能になったときのエフェクト
        /// </summary>
        private readonly int _enemyLinkRingEffectId;

        /// <summary>
        /// 攻撃後の追加エフェクト
        /// </summary>
        private readonly int _enemyLinkEffectRingEffectId;

        /// <summary>
        /// バトルマネージャー
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// ステージギミックのマスタ
        /// </summary>
        protected readonly StageGimmickMasterDto StageGimmickMaster;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GimmickBurstLink(StageGimmickMasterDto stageGimmickMaster)
        {
            // The manager and spawner are fetched once here, so both singletons must exist before
            // the gimmick is constructed.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            StageGimmickMaster = stageGimmickMaster;
            _stageGimmickSpawner = SingletonMonoBehaviour<StageGimmickSpawner>.Instance;
            // Only the enemy-link category enables the gimmick; for any other category CanExecute
            // and IsActivating both return false, so the hooks never alter an attack.
            _isTargetStageGimmick = stageGimmickMaster.GimmickCategory == BattleConstBase.StageGimmickCategory.エネミーリンク;
            // Each member entry pairs a deck position with a role; positions whose role is neither
            // Master nor Stakeholder go into neither array.
            _masters = stageGimmickMaster.MemberTypes.Where(x => x.Value == BattleConstBase.StageGimmickMemberType.Master).Select(x => x.Key).ToArray();
            _stakeholders = stageGimmickMaster.MemberTypes.Where(x => x.Value == BattleConstBase.StageGimmickMemberType.Stakeholder).Select(x => x.Key).ToArray();

            // Detail ids 1 to 3 give the link line, the ring under a master and the ring shown on a
            // hit; a missing detail leaves its id at 0.
            var lineEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 1);
            // FirstOrDefault takes the first match, so if several details share an id, only the
            // first one's effect is used.
            if (lineEffect != null) _enemyLinkLineEffectId = lineEffect.EffectId;
            var ringEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (ringEffect != null) _enemyLinkRingEffectId = ringEffect.EffectId;
            var effectRingEffect = stageGimmickMaster.StageGimmickEffectMasters.FirstOrDefault(x => x.DetailId == 3);
            if (effectRingEffect != null) _enemyLinkEffectRingEffectId = effectRingEffect.EffectId;

            // The links drawn for the turn are taken down when the attack starts.
            AttackStartAction = () =>
            {
                if (_stageGimmickSpawner.EnemyLinkLines.Any())
                {
                    // The hide routines for all lines are started together; the action does not
                    // wait on them, and clearing the list at once leaves it empty for the next
                    // player turn's spawns.
                    BattleManager.StartCoroutineParallel(_stageGimmickSpawner.EnemyLinkLines.Select(x => x.OnHide()).ToArray());
                    _stageGimmickSpawner.EnemyLinkLines.Clear();
                }

                if (_stageGimmickSpawner.EnemyLinkRings.Any())
                {
                    // Rings are hidden with a plain OnHide call on each, then the list is emptied.
                    _stageGimmickSpawner.EnemyLinkRings.ForEach(x => x.OnHide());
                    _stageGimmickSpawner.EnemyLinkRings.Clear();
                }
            };

            // While a stakeholder lives, the player's burst attacks deal no damage to a living
            // master; the ring effect shows on the master when the hit lands.
            AttackResultAction = (attackResult, isAffected, isLastHit, attackType) =>
            {
                // The hit is left untouched on the enemy turn, for a null result, for any attack
                // type other than burst, or when the target is not a protected master. Example:
                // with stakeholders B and C, a burst on master A while C lives passes this check;
                // once both are dead, CanExecute fails and the burst damages A normally.
                if (!BattleManager.Turn.IsPlayer.Value || attackResult == null
                    || attackType != BattleConstBase.CharacterAttackType.バーストアタック
                    || !CanExecute(attackResult.TargetDeckPosition))
                {
                    return;
                }

                // CanExecute looks only at the position, so the master's own liveness is checked
                // here, and a result against a dead master is not altered.
                var master = BattleManager.Enemies.FirstOrDefault(x => x.Character.DeckPosition == attackResult.TargetDeckPosition);
                if (master == null || !master.Character.IsAlive.Value)
                {
                    return;
                }

                // Zeroing EffectPoint removes the damage, and clearing the three flags keeps the
                // blocked hit from carrying a shield break, overkill or critical outcome.
                attackResult.EffectPoint = 0;
                attackResult.IsShieldBreak = false;
                attackResult.IsOverKill = false;
                attackResult.IsCritical = false;
                // The ring spawn is deferred to the result's damage action so it plays when the
                // hit is applied; the isDied argument is ignored.
                attackResult.AddDamageAction(isDied => _stageGimmickSpawner.SpawnEnemyLinkEffectRing(StageGimmickMaster.GimmickEffectType, _enemyLinkEffectRingEffectId, master));
            };
        }

        /// <summary>
        /// 攻撃開始時の処理
        /// </summary>
        public sealed override Action AttackStartAction { get; protected set; }

        /// <summary>
        /// 攻撃計算時の処理
        /// </summary>
        public sealed override Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }

        /// <summary>
        /// 攻撃結果の予測追加時の処理
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType>
            AttackAddResultPredictAction { get; protected set; }

        /// <summary>
        /// 攻撃結果反映時の処理
        /// </summary>
        public sealed override Action<AttackResultDto, bool, bool, BattleConstBase.CharacterAttackType>
            AttackResultAction { get; protected set; }

        /// <summary>
        /// ギミック(絶滅)演出を再生したかどうか
        /// </summary>
        private bool IsShowExtinctionGimmickSliceIn { get; set; }

        /// <summary>
        /// ターン変更時にコルーチン
        /// </summary>
        /// <param name="observer"></param>
        /// <param name="cancel"></param>
        /// <param name="playerType"></param>
        /// <returns></returns>
        public override IEnumerator SendExecuteTurnChangeRoutine(IObserver<Unit> observer, CancellationToken cancel, BattleConstBase.PlayerType playerType)
        {
            // No turn-change work is needed; the routine ends at once.
            yield break;
        }

        /// <summary>
        /// ギミック発動条件判定
        /// </summary>
        /// <returns>発動条件</returns>
        public override bool IsActivating => _isTargetStageGimmick && !IsExtinct &&
                                          BattleManager.Enemies
                                              .Where(x => _stakeholders.Contains(x.Character.DeckPosition))
                                              .Any(x => x.Character.IsAlive.Value)
                                          && BattleManager.Enemies
                                              .Where(x => _masters.Contains(x.Character.DeckPosition))
                                              .Any(x => x.Character.IsAlive.Value);

        /// <summary>
        /// スキル攻撃(計算)のギミック判定
        /// </summary>
        public override bool CanExecuteForSkillAttackCalculation => false;

        /// <summary>
        /// スキル攻撃(結果)のギミック判定
        /// </summary>
        public override bool CanExecuteForSkillAttackResult => false;

        /// <summary>
        /// ギミックを実行できるか
        /// </summary>
        /// <param name="deckPosition"></param>
        /// <returns></returns>
        protected bool CanExecute(DeckPosition deckPosition)
        {
            //// ステージギミック対象外なら無効
            if (!_isTargetStageGimmick)
            {
                return false;
            }

            // True only for a master position while at least one stakeholder enemy is alive.
            // Example: masters {A}, stakeholders {B, C}, with B dead and C alive, gives true for A
            // and false for B.
            return _masters.Contains(deckPosition) && BattleManager.Enemies
                .Any(x => _stakeholders.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value);
        }

        /// <summary>
        /// 死んだとき
        /// </summary>
        /// <param name="attackerCharacterId">アタッカーのキャラクターID</param>
        /// <param name="attackerDeckPosition">アタッカーのデッキ位置</param>
        /// <param name="targetDeckPosition">死んだキャラクターのデッキのポジション</param>
        /// <param name="targetType">死んだキャラクターのプレイヤータイプ</param>
        /// <param name="isMine">アタッカーが自分かどうか</param>
        public override void Dead(int? attackerCharacterId, DeckPosition? attackerDeckPosition, DeckPosition targetDeckPosition, BattleConstBase.PlayerType targetType, bool isMine)
        {
            //// 死んだキャラクターがプレイヤーの場合は無効
            if (targetType == BattleConstBase.PlayerType.Player)
            {
                return;
            }

            //// まだ生存しているキャラクターを取得
            var masters = BattleManager.Enemies
                .Where(x => _masters.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value)
                .ToArray();

            //// まだ生存しているデータがない場合は対象外
            //// 倒したキャラクターが共闘者でない場合は無効
            //// まだ発動中なら終了
            if (!masters.Any() || !_stakeholders.Contains(targetDeckPosition) || IsActivating)
            {
                // IsActivating stays true while another stakeholder lives, so only the death that
                // leaves no living stakeholder goes on. Example: with stakeholders B and C, B
                // dying returns here, and C dying afterwards continues.
                return;
            }

            //// 全滅したかどうか
            if (BattleManager.Enemies
                .Where(x => _stakeholders.Contains(x.Character.DeckPosition))
                .All(x => !x.Character.IsAlive.Value))
            {
                // Once IsExtinct is set, IsActivating is false and nothing shown here sets it
                // back.
                this.IsExtinct = true;
            }

            // The flag keeps Dead and OnExtinct from both playing the slice-in within one player
            // turn; OnChangePalyerTurn clears it.
            if (IsShowExtinctionGimmickSliceIn)
            {
                return;
            }

            // The slice-in is shown on the player side with the attacker's id and position passed
            // through, either of which may be null.
            OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, StageGimmickMaster.SliceTitle, attackerCharacterId, attackerDeckPosition, true, isMine);
            IsShowExtinctionGimmickSliceIn = true;
        }

        /// <summary>
        /// シールドブレイク値を減らせるか
        /// </summary>
        /// <param name="targetDeckPosition">ターゲット</param>
        /// <returns>結果</returns>
        public override bool CanDecrementShieldBreakRate(DeckPosition targetDeckPosition)
        {
            // The shield-break rate may be reduced for any target.
            return true;
        }

        /// <summary>
        /// ギミック処理実行可能か
        /// </summary>
        public override bool CanExecuteSucceess => false;

        /// <summary>
        /// バトル開始時
        /// </summary>
        /// <returns>演出</returns>
        public override IEnumerator OnBattleStart()
        {
            //// 生存している守られ対象を取得
            var aliveMasters = BattleManager.Enemies
                .Where(x => _masters.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value)
                .ToArray();

            //// いないなら終了
            if (!aliveMasters.Any())
            {
                // With no living master there is nothing to announce or draw.
                yield break;
            }

            //// スキルのスライドインを表示
            var aliveMaster = aliveMasters.FirstOrDefault();
            if (aliveMaster != null)
            {
                // Only the first living master is named in the opening slice-in, which is shown on
                // the enemy side.
                OnExecutionGimmickSliceIn(BattleConstBase.PlayerType.Enemy, StageGimmickMaster.SliceTitle, aliveMaster.Character.CharacterId, aliveMaster.Character.DeckPosition, false);
            }

            //// プレイヤーターンを実行(初回実行)
            yield return BattleManager.StartCoroutine(this.OnChangePalyerTurn(true, StageGimmickMaster.Id));
            // After the first rings and lines are drawn, a fixed 1.5-second wait holds the battle
            // start before control returns.
            yield return BattleYielders.WaitForSeconds(1.5f);
        }

        /// <summary>
        /// プレイヤーターン実行時
        /// </summary>
        /// <param name="isBattleStart">バトル開始時呼ばれたもの</param>
        /// <returns>演出</returns>
        public override IEnumerator OnChangePalyerTurn(bool isBattleStart, int? stageGimmickId)
        {
            //// 生存している守られ対象を取得
            var aliveMasters = BattleManager.Enemies
                .Where(x => _masters.Contains(x.Character.DeckPosition) && x.Character.IsAlive.Value)
                .ToArray();

            //// いないなら終了
            if (!aliveMasters.Any())
            {
                // Returning here skips the flag reset. Past this point, each living master gets a
                // ring and one line per living stakeholder. For example, two masters and three
                // stakeholders give two rings and six line animations, all started in parallel and
                // awaited together. A ring is still spawned when no stakeholder lives, just with
                // no lines.
                yield break;
            }

            //// ギミック演出フラグをfalseに
            IsShowExtinctionGimmickSliceIn = false;

            //// 演出を格納
            var animations = new List<IEnumerator>();

            //// 守られ対象から順次作成
            for (var i = 0; i < aliveMasters.Length; i++)
            {
                //// 守られ対象の足元にリングを表示して演出を作成
                SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEnemyLinkRing(StageGimmickMaster.GimmickEffectType, _enemyLinkRingEffectId, aliveMasters[i]);

                //// 攻撃可能なキャラを取得
                var stakeholders = BattleManager.Enemies
                    .Where(x => x.Character.IsAlive.Value && _stakeholders.Contains(x.Character.DeckPosition))
                    .ToArray();

                //// 生存している共闘者のマスター対象のバフがかかったという演出を作成
                animations.AddRange(stakeholders.Select(x => SingletonMonoBehaviour<StageGimmickSpawner>.Instance.SpawnEnemyLinkLine(StageGimmickMaster.GimmickEffectType, _enemyLinkLineEffectId, aliveMasters[i], x).OnShow()));
            }

            //// 表示処理開始
            yield return BattleManager.StartCoroutineParallel(animations.ToArray());
        }

        /// <summary>
        /// 敵ターン実行時
        /// </summary>
        /// <returns>演出</returns>
        public override IEnumerator OnChangeEnemyTurn(int? stageGimmickId)
        {
            // No enemy-turn work is needed; the routine ends at once.
            yield break;
        }

        /// <summary>
        /// 絶滅時
        /// </summary>
        /// <param name="stageGimmickCategory">ステージギミックカテゴリー</param>
        /// <param name="attackCharacterId">バーストをした人のキャラクターID</param>
        /// <param name="deckPosition">ギミックを演出したキャラの位置</param>
        /// <param name="isMine">自分がギミックの演出をしたかどうか</param>
        public override void OnExtinct(BattleConstBase.StageGimmickCategory stageGimmickCategory, int? attackCharacterId, DeckPosition? deckPosition, bool isMine)
        {
            // IsExtinct is set here whatever the category or the number of living stakeholders,
            // which turns IsActivating false.
            this.IsExtinct = true;

            // This shares the flag with Dead, so a death followed by OnExtinct in the same turn
            // plays the slice-in once.
            if (IsShowExtinctionGimmickSliceIn)
            {
                return;
            }

            OnExtinctionGimmickSliceIn(BattleConstBase.PlayerType.Player, StageGimmickMaster.SliceTitle, attackCharacterId, deckPosition, true, isMine);
            IsShowExtinctionGimmickSliceIn = true;
        }
    }
}
