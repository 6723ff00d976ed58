/*
 * Result motion for tutorial battles. The constructor makes sure the result cut-in object is
 * switched on. GameOverAction is replaced by a continue notice saying that revival costs no
 * diamonds during the tutorial, and its OK button runs ContinueSucceedAction.
 */
using System;
using System.Linq;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public sealed class TutorialBattleResultMotion : BattleResultMotion
    {
        public TutorialBattleResultMotion(BattleResultCutInController battleResultCutInController)
            : base(battleResultCutInController)
        {
            // SetActive(true) runs only when the object is inactive in the hierarchy. If a parent
            // is inactive, the object stays hidden even after this call.
            if (!this.BattleResultCutInController.gameObject.activeInHierarchy)
            {
                this.BattleResultCutInController.gameObject.SetActive(true);
            }
        }

        protected override UnityEngine.Events.UnityAction GameOverAction
            => () => NoticeManager.Instance.CreateNoticeShort("コンティニュー確認",
                string.Join(Environment.NewLine, "クエストチュートリアル中なので、", "ダイヤを消費せずに復活します。", string.Empty, "<color=red>チュートリアル終了後は、</color>", "<color=red>ダイヤを3個消費して復活します。</color>"),
                "OK",
                () => { this.ContinueSucceedAction.Invoke(); });
    }
}
