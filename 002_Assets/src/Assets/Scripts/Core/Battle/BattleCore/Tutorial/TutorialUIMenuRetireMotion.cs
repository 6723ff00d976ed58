/*
 * Retire button for tutorial battles that only shows a notice saying retiring is not possible
 * during the tutorial. The OK callback is null, so no retire takes place.
 */
using System;
using System.Linq;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialUIMenuRetireMotion : UIMenuRetireMotion
    {
        public TutorialUIMenuRetireMotion()
        {
        }

        /// <summary>
        /// リタイアボタン押下アクション
        /// </summary>
        public override void OnClickRetire()
        {
            // string.Join puts NewLine between the parts, and the middle part is itself NewLine,
            // so two blank lines separate the text.
            NoticeManager.Instance.CreateNoticeShort(
                "リタイア確認",
                string.Join(Environment.NewLine, "チュートリアル中なので、", Environment.NewLine, "<color=red>リタイア出来ません。</color>"),
                "OK",
                null);
        }
    }
}
