/*
 * Adapts the battle result motion for multiplayer. Continuing is routed through a room event
 * instead of running locally, and the lose sequence differs between the host and other clients.
 * Winning has no completion action.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiBattleResultMotion : BattleResultMotion
    {
        public MultiBattleResultMotion(BattleResultCutInController battleResultCutInController) : base(battleResultCutInController)
        {
        }

        protected override System.Action WinCompleteAction => null;

        /// <summary>
        /// A successful continue only sends the event; the local continue logic runs from
        /// ReceiveContinue.
        /// </summary>
        protected override UnityAction ContinueSucceedAction => SendContinue;

        public override void ExecuteLose()
        {
            // The host runs the base lose flow. Other clients instead set a LoseAction that, when
            // the quest allows continuing, flags IsConfirmingContinue and shows a waiting notice.
            if (SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost) {
                base.ExecuteLose();
            } else {
                // ホストじゃないときのゲームオーバー文章の直下に表示
                LoseAction = () =>
                {
                    if (!BattleManager.QuestMaster.CanContinue)
                    {
                        return;
                    }

                    IsConfirmingContinue = true;
                    NoticeManager.Instance.CreateNoticeShort(
                        "ゲームオーバー", "コンティニュー確認中...", false, null);
                };    
            }

            // ゲームオーバー後に、リザルトを表示
            Lose.CompleteAction = LoseAction;

            // Both branches reach this point: the lose panel is activated after a 3 second wait,
            // and its completion runs LoseAction.
            BattleResultCutInController.StartCoroutine(BattleResultCutInController.WaitCoroutine(BattleYielders.WaitForSeconds(3.0f),
                () =>
                {
                    Lose.gameObject.SetActive(true);
                }));
        }

        public override void SendContinue()
        {
            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendContinue();
        }

        public override void ReceiveContinue()
        {
            // ホスト以外は、表示をクリアする
            if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost
                && NoticeManager.Instance) 
            {
                NoticeManager.Instance.HideIfActive();
            }

            // Calls the base property rather than this class's override, so receiving a continue
            // runs the local continue instead of sending the event again.
            base.ContinueSucceedAction.Invoke();
        }
    }
}
