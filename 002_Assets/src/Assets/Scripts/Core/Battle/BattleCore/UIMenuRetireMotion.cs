/*
 * Handles the retire button: it shows a confirmation notice, and on OK, LoadHome settles AP or
 * ticket use through the battle manager before loading the home scene. Escape is empty in this
 * class.
 */
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// UIメニューリタイア機能
    /// </summary>
    public class UIMenuRetireMotion
    {
        protected void LoadHome()
        {
            // 受け取りが確定していない報酬を持って帰ることを避ける
            BattleManager.Instance.UseApOrTicket(
                BattleManager.Instance.Quest.ShouldUseApOrTicketByJudgedBattle,
                () =>
                {
                    // The scene loads only inside the completion callback, after the AP or ticket
                    // call has finished.
                    GlobalNavigatorController.Instance.LoadScene("HomeScene", 0f, null);
                });
        }

        /// <summary>
        /// リタイア実行
        /// </summary>
        public virtual void OnClickRetire()
        {
            //Homeへ戻る
            NoticeManager.Instance.CreateNoticeShort("リタイア確認",
                string.Join(System.Environment.NewLine, new[]
                {
                    "クエストを放棄しホーム画面に戻ります",
                    "<color=red>バトル中に入手したものは全て失われます</color>",
                    System.Environment.NewLine,
                    "本当によろしいですか？"
                }),
                "OK",
                LoadHome,
                "キャンセル");
        }

        /// <summary>
        /// 一時中断。中断できるバトル（レイド、聖戦）だけが行う
        /// </summary>
        public virtual void OnClickEscape()
        {
        }
    }
}
