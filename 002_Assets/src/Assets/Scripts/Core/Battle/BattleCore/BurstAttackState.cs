/*
 * Tracks the burst-attack state of one battle: the gauge, which deck positions have burst in the
 * current chain, whether a burst may start, and a cancel flag. CanExecute is recomputed whenever
 * the gauge's BurstPoint changes, through the subscription made in Initialize, and whenever the
 * chain history changes. It in turn blocks turn changes through CanTurnChange. Initialize must run
 * before CanExecute follows the gauge, since the subscription exists only after it.
 */
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using System;
using System.Collections.Generic;
using UniRx;
using System.Linq;
using PlayerType = Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// BURSTアタックの挙動や設定を制御するクラス
    /// </summary>
    public class BurstAttackState
    {
        /// <summary>
        /// Writable backing for IsCancelBurstAttack; outside code reads the read-only view and
        /// changes the value only through SetCancelBurstAttack.
        /// </summary>
        private readonly IReactiveProperty<bool> _isCancelBurstAttack;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="battleManager"></param>
        /// <param name="maxContinueCount"></param>
        public BurstAttackState(BattleManager battleManager, int maxContinueCount)
        {
            UiRootManager = SingletonMonoBehaviour<UIRootManager>.Instance;
            BattleManager = battleManager;
            MaxContinueCount = maxContinueCount;
            BurstAttackExecuteList = new List<DeckPosition>();
            // The gauge comes from the battle's activator and is cast to BurstGauge, so the
            // activator must return that type for InstanceType.BurstGauge.
            BurstGauge = (BurstGauge)battleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.BurstGauge);
            IsExecuting = new ReactiveProperty<bool>(false);
            var resourceManager = SingletonMonoBehaviour<BattleResourceManager>.Instance;
            // BurstAttackCutIns is already built by its field initializer when this body runs. One
            // cut-in is spawned per side under the shared parent, and adding the same side twice
            // would throw.
            BurstAttackCutIns.Add(PlayerType.Player, resourceManager.Spawn<ObservableFullCutInAnimationTrigger>(resourceManager.FullCutinPlayerPrefab, resourceManager.FullCutinParent));
            BurstAttackCutIns.Add(PlayerType.Enemy, resourceManager.Spawn<ObservableFullCutInAnimationTrigger>(resourceManager.FullCutinEnemyPrefab, resourceManager.FullCutinParent));
            _isCancelBurstAttack = new ReactiveProperty<bool>(false);
            IsCancelBurstAttack = _isCancelBurstAttack.ToReadOnlyReactiveProperty();
            CanExecute = new ReactiveProperty<bool>(false);
        }

        /// <summary>
        /// UI管理クラス
        /// </summary>
        protected UIRootManager UiRootManager { get; set; }

        /// <summary>
        /// バトル管理クラス
        /// </summary>
        protected BattleManager BattleManager { get; set; }

        /// <summary>
        /// ゲージ管理クラス
        /// </summary>
        public BurstGauge BurstGauge { get; private set; }

        /// <summary>
        /// BURSTアタックを発動したキャラのリスト
        /// </summary>
        public List<DeckPosition> BurstAttackExecuteList { get; private set; }

        /// <summary>
        /// 最大発動連数
        /// </summary>
        public int MaxContinueCount { get; private set; }

        /// <summary>
        /// バースト攻撃中フラグ
        /// </summary>
        public IReactiveProperty<bool> IsExecuting { get; set; }

        /// <summary>
        /// バーストアタックキャンセル中フラグ
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsCancelBurstAttack { get; set; }

        /// <summary>
        /// プレイヤーが完全オートの解除が必要な状態かどうか
        /// </summary>
        public IReactiveProperty<bool> CanExecute { get; protected set; }

        /// <summary>
        /// BURSTアタックキャンセル判定中フラグ (カットイン中フラグも兼ねる)
        /// </summary>
        public bool IsCheckingCancel { get; set; }

        /// <summary>
        /// BURSTアタック発動数
        /// </summary>
        public int BurstAttackExecuteCount { get { return BurstAttackExecuteList.Count(); } }

        /// <summary>
        /// ターンを変更することができるかどうか
        /// </summary>
        public virtual bool CanTurnChange
        {
            get
            {
                // Turns stay locked while a cancel check or cut-in is running, or while a burst
                // could still be started.
                return !IsCheckingCancel && !CanExecute.Value;
            }
        }

        /// <summary>
        /// Burstアタックカットインの辞書
        /// </summary>
        public readonly Dictionary<PlayerType, ObservableFullCutInAnimationTrigger> BurstAttackCutIns = new Dictionary<PlayerType, ObservableFullCutInAnimationTrigger>();

        /// <summary>
        /// バトル開始時の初期化：履歴とフラグを戻し、ゲージに合わせてバーストアタックの可否を更新する
        /// </summary>
        public void Initialize()
        {
            ResetHistory();
            IsCheckingCancel = false;
            IsExecuting.Value = false;
            SetCancelBurstAttack(false);

            // The old subscription is disposed first, so repeated Initialize calls leave only one
            // handler on BurstPoint.
            Disposable?.Dispose();
            Disposable = BurstGauge.BurstPoint.Subscribe(_ => UpdateCanExecute());
        }

        /// <summary>
        /// A full gauge opens the burst attacks; once one has run, the others may follow while
        /// points are left and a living player who may burst is not yet in the history. Recomputed
        /// when the points or the history change.
        /// </summary>
        private void UpdateCanExecute()
        {
            // Because && binds tighter than ||, a full gauge alone is enough; otherwise all three
            // chain conditions must hold. For example, with one player in the history and 2 points
            // left, it stays true only if another player whose BurstAttack.CanExecute is true is
            // not yet in the history.
            CanExecute.Value = BurstGauge.IsMaxBurstGauge.Value || BurstAttackExecuteCount > 0 && BurstGauge.BurstPoint.Value > 0
                && BattleManager.Players.Any(x => x.BurstAttack != null && x.BurstAttack.CanExecute && !IsBurstAttackExecuteCharacter(x.Character.DeckPosition));
        }

        /// <summary>
        /// 指定したキャラは連結中かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsBurstAttackExecuteCharacter(DeckPosition deckPosition)
        {
            return BurstAttackExecuteList.Contains(deckPosition);
        }

        /// <summary>
        /// 指定した攻撃した人のバーストアタックをリストに追加
        /// </summary>
        /// <param name="deckPosition"></param>
        public void AddBurstAttackExecuteList(DeckPosition deckPosition)
        {
            // A position already in the chain is ignored, so the list holds each position once and
            // CanExecute is not recomputed for it.
            if (BurstAttackExecuteList.Contains(deckPosition))
            {
                return;
            }

            BurstAttackExecuteList.Add(deckPosition);
            UpdateCanExecute();

            // MaxContinueCount only grows. With a max of 3, a fourth distinct entry raises it to
            // 4, and ResetHistory leaves it unchanged.
            if (MaxContinueCount < BurstAttackExecuteCount)
                MaxContinueCount = BurstAttackExecuteCount;
        }

        /// <summary>
        /// 発動履歴をクリア
        /// </summary>
        public void ResetHistory()
        {
            // Clearing an already empty list is skipped, so CanExecute is recomputed only when the
            // history actually changes.
            if (BurstAttackExecuteList.Any())
            {
                BurstAttackExecuteList.Clear();
                UpdateCanExecute();
            }
        }

        /// <summary>
        /// BURSTアタックキャンセルのキャンセルフラグをセットする
        /// </summary>
        public virtual void SetCancelBurstAttack(bool isCancel)
        {
            _isCancelBurstAttack.Value = isCancel;
        }

        /// <summary>
        /// プレイヤーの完全オートの状態を監視して、ボタン制御などを行うクラス
        /// </summary>
        protected IDisposable Disposable;

        public virtual void SendCancelBurstAttack()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveCancelBurstAttack(int cancelUid)
        {
            throw new NotImplementedException();
        }
    }
}
