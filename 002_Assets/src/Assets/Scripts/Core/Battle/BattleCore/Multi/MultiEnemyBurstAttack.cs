/*
 * Lets only the host start an enemy burst attack in a multiplayer quest, and blocks another start
 * while one is still being sent.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiEnemyBurstAttack : EnemyBurstAttack
    {
        private bool _isSending;

        public MultiEnemyBurstAttack() { }

        // ----------------------------------------
        // 実行可能判定
        // 受信中のイベントがいない＆実行自体も可能
        // ---------------------------------------- 
        public override bool CanExecute
        {
            get
            {
                // False while a send is in progress, so the host cannot start a second burst until
                // SetSendingState(false) is called.
                return SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost
                    && !this._isSending
                    && base.CanExecute;
            }
        }

        // ----------------------------------------
        // ターン遷移可能判定
        // 実行できないこと
        // ホスト判定は、テクターターン終了処理側でのを制御
        // ---------------------------------------- 
        public override bool CanTurnChange
        {
            get
            {
                // Ignores both the host flag and the sending flag. Turn change is allowed once the
                // base rules find no burst that can execute.
                return !base.CanExecute;
            }
        }

        // ----------------------------------------
        // バーストアタックの実行
        // 敵を一体選択
        // ---------------------------------------- 
        public override void Execute()
        {
            // 対象者のバーストゲージを取得
            var enemy = this.BattleManager.Enemies
                .Where(x => x.Character.IsAlive.Value)
                .First(x => x.BurstAttack != null && x.BurstAttack.CanExecute);

            enemy.BurstAttack.SendExecute(false);
        }

        // ----------------------------------------
        // バーストアタック送信中のセッター
        // ---------------------------------------- 
        public override void SetSendingState(bool isSending)
        {
            this._isSending = isSending;
        }
    }
}
