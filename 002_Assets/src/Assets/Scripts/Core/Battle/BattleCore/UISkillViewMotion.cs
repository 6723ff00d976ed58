/*
 * Switches the skill view's controls between states: it enables or greys out the use button, and
 * it shows the target confirm panel coloured and labelled for party or enemy skills. All of this
 * state lives on the UISkillViewController passed to the constructor.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UISkillViewMotion
    {
        public UISkillViewMotion(UISkillViewController viewController)
        {
            ViewController = viewController;
        }

        public UISkillViewController ViewController { get; set; }

        public void OnSkillUseButton()
        {
            // Colour and interactable are set as a pair, here and in OffSkillUseButton, which
            // keeps the white-and-clickable and grey-and-disabled looks in step.
            ViewController.SkillUseBtnImage.color = Color.white;
            ViewController.SkillUseBtn.interactable = true;
        }

        public void OffSkillUseButton()
        {
            ViewController.SkillUseBtnImage.color = Color.gray;
            ViewController.SkillUseBtn.interactable = false;
        }

        /// <summary>
        /// パーティスキル使用時のボタン類の変更
        /// </summary>
        /// <param name="isAlltarget"> AoEかどうか</param>
        public void PartySkillTarget(bool isAlltarget)
        {
            ViewController.SelectSkillConfirm.SetActive(true);
            ViewController.SkillTargetBg.color = Color.blue;
            ViewController.SkillTargetLabel.text = "PARTY";
            // The rich-text tags colour only the frame words white. With isAlltarget the label
            // names the whole side; otherwise it asks for one pick. EnemySkillTarget differs only
            // in its colour, header text and 敵全体.
            ViewController.TargetCountLabel.text = isAlltarget ? "<color=white>▼ 使用対象：</color>味方全体<color=white> ▼</color>" : "<color=white>▼ 使用対象：</color>1 <color=white>名選択 ▼</color>";
        }

        /// <summary>
        /// エネミースキル使用時のボタン類の変更
        /// </summary>
        /// <param name="isAlltarget"> AoEかどうか</param>
        public void EnemySkillTarget(bool isAlltarget)
        {
            ViewController.SelectSkillConfirm.SetActive(true);
            ViewController.SkillTargetBg.color = Color.red;
            ViewController.SkillTargetLabel.text = "ENEMY";
            ViewController.TargetCountLabel.text = isAlltarget ? "<color=white>▼ 使用対象：</color>敵全体<color=white> ▼</color>" : "<color=white>▼ 使用対象：</color>1 <color=white>名選択 ▼</color>";
        }
    }
}
