/*
 * Adapts command buttons so only the client whose turn it is can act. A guard is sent over the
 * network and applied on receipt through the base ExecuteGuard, and burst attacks go through
 * BurstAttack.SendExecute. Buttons start disabled, and on other users' turns they stay disabled
 * unless option mode is on.
 */
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiUICommandMotion : UICommandMotion
    {
        public MultiUICommandMotion(UICommandController commandController, UICommandAnimation uiAnimation)
            : base(commandController, uiAnimation)
        {
        }

        public override void InitTurn()
        {
            base.InitTurn();

            // 期限が来て勝手に終了した時のボタン
            if (!BattleManager.Turn.IsMine) ChangeCommandDisabled(isForced: true);
        }

        public override bool TryExecuteBurstAttack()
        {
            return CharacterController.BurstAttack.SendExecute(false);
        }

        public override void ExecuteGuard()
        {
            if (!BattleManager.Turn.IsMine) return;
            // A guard is allowed only before any attack is used, when AttackNum still equals
            // MaxAttackNum.
            if (MaxAttackNum != AttackNum) return;
            if (!BattleManager.Battle.IsBattleLoaded) return;

            SendExecuteGuard(Character.DeckPosition);
        }

        public override void BurstAttackStart()
        {
            if (!BattleManager.Turn.IsMine) return;

            CommandController.BurstEffectGameObject.SetActive(true);
            UiAnimation.BurstEffectStart();
            UiAnimation.Normal();
        }

        public override void BurstAttackEnd()
        {
            UiAnimation.BurstEffectEnd();
            CommandController.BurstEffectGameObject.SetActive(false);

            if (BattleManager.Turn.IsMine)
            {
                // On this client's turn, the button is disabled after a burst only if no attacks
                // remain.
                if (AttackNum == 0) UiAnimation.Disable();
            }
            else
            {
                // On other users' turns, the button returns to its disabled look after the burst.
                ChangeCommandDisabled(isForced: false);
            }
        }

        // 自分のターンじゃないときの通常攻撃は活性化できないように
        public override void ChangeCommandEnabled(bool isForced = false)
        {
            // In option mode the turn and null-controller checks are skipped.
            if (!UiRootManager.IsOptionMode)
            {
                if (!BattleManager.Turn.IsMine || CharacterController == null) return;
            }
            base.ChangeCommandEnabled(isForced);
        }

        public override void Start()
        {
            // Replaces the base start entirely: commands begin disabled until a turn enables them.
            CommandController.OnChangeCommandDisabled(true);
        }

        public override void SendExecuteGuard(DeckPosition deckPosition)
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>
                .Instance.Events.SendExecuteGuard(deckPosition);
        }

        public override void ReceiveExecuteGuard()
        {
            base.ExecuteGuard();
        }
    }
}
