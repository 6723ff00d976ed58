/*
 * After the base initialization, enables the stamp button and tints it white, hides the raid
 * escape and ranking buttons, and shows the mission panel.
 */
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiUIMenuViewMotion : UIMenuViewMotion
    {
        public MultiUIMenuViewMotion(UIMenuViewController uiMenuViewController) : base(uiMenuViewController)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // スタンプ機能を有効化
            UIMenuViewController.StampViewButton.interactable = true;
            UIMenuViewController.StampViewButton.GetComponent<Image>().color = Color.white;

            // レイド用のボタンを見えなくする
            UIMenuViewController.RaidEscapeButton.gameObject.SetActive(false);
            UIMenuViewController.RaidRankingButton.gameObject.SetActive(false);

            UIMenuViewController.MissionPanel.SetActive(true);
        }
    }
}
