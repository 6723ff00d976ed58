/*
 * Burst-ready alert for tutorial battles. It marks the burst state as checking for cancel, shows
 * the alert area and the burst ring, and writes a fixed cancel time. It then sets the animator's
 * IsBurst flag from that state.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialUIBurstAlertMotion : UIBurstAlertMotion
    {
        public TutorialUIBurstAlertMotion(UIBurstAlertController alertController, UIBurstGaugeController gaugeController)
            : base(alertController, gaugeController)
        {
        }

        /// <summary>
        /// ゲージが溜まった時の予告演出
        /// </summary>
        public override void MoveBurstOn()
        {
            // IsCheckingCancel is set first, because the animator flag on the last line is read
            // from it and so is always true here.
            this.BattleManager.BurstAttackState.IsCheckingCancel = true;
            AlertController.BurstAlertArea.SetActive(true);
            SingletonMonoBehaviour<UIRootManager>.Instance.UiBurstRing.RingRectTransform.gameObject.SetActive(true);
            // 5f.ToString() gives "5"; this method writes the text once and does not count it
            // down.
            AlertController.CancelTime.text = 5f.ToString();
            Animator.SetBool("IsBurst", this.BattleManager.BurstAttackState.IsCheckingCancel);
        }
    }
}
