/*
 * Resets the battle menu to its default layout. It shows stage progress, the button panel and the
 * mission panel, moves the button panel to a fixed offset, disables and grays the stamp button,
 * and hides the raid escape and ranking buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// UIメニュー 表示機能
    /// </summary>
    public class UIMenuViewMotion
    {
        protected readonly UIMenuViewController UIMenuViewController;

        private readonly Vector2 _offsetPosition = new Vector2(0, 410f);

        public UIMenuViewMotion(UIMenuViewController uiMenuViewController)
        {
            UIMenuViewController = uiMenuViewController;
        }

        /// <summary>
        /// メニュー初期化
        /// </summary>
        public virtual void Initialize()
        {
            UIMenuViewController.StageProgress.SetActive(true);
            UIMenuViewController.ButtonPanel.SetActive(true);
            // The panel sits 410 units above its anchor.
            UIMenuViewController.ButtonPanel.GetComponent<RectTransform>().anchoredPosition = _offsetPosition;
            // Besides being non-interactable, the stamp button is tinted gray so it looks
            // disabled.
            UIMenuViewController.StampViewButton.interactable = false;
            UIMenuViewController.StampViewButton.GetComponent<Image>().color = Color.gray;
            UIMenuViewController.RaidEscapeButton.gameObject.SetActive(false);
            UIMenuViewController.RaidRankingButton.gameObject.SetActive(false);
            UIMenuViewController.MissionPanel.SetActive(true);
        }
    }
}
