/*
 * Drives the look of one character's skill-select button from that character's skill and abnormal
 * states. The constructor takes the button controller and caches its CharacterController, so that
 * controller must already hold a character when this object is built. InitButton chooses one of
 * three stylings: enabled, sealed or silenced with a turn count, or unavailable. It then resets
 * the button's scale, position and alpha and marks it ready. OnSelectStart and OnSelectEnd switch
 * the selected styling on and off and pass the character's DeckPosition to the skill view
 * controller to select or cancel.
 */
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class UISkillSelectMotion
    {
        public UISkillSelectMotion(UISkillSelectButtonController selectController)
        {
            SelectController = selectController;
            // CharacterController is read only once, here. A later change to
            // SelectController.CharacterController does not reach this object, and reassigning
            // SelectController keeps the old cached value.
            CharacterController = SelectController.CharacterController;
        }

        public UISkillSelectButtonController SelectController { get; set; }

        public AbstractCharacterController CharacterController { get; private set; }

        /// <summary>
        /// ボタン初期化
        /// </summary>
        public virtual void InitButton()
        {
            // The first branch wins: a skill that can execute gets the enabled style even when the
            // character also carries スキル封印 or 沈黙.
            if (CharacterController.Skill != null && CharacterController.Skill.CanExecute)
            {
                //スキル発動可能
                SelectController.SkillSelectButton.interactable = true;
                SelectController.SkillCharacterImage.color = Color.white;
                SelectController.SkillSelectBackGround.color = new Color(240, 240, 240);
                SelectController.SkillSelectIcon.sprite = SelectController.SelectOff;
                SelectController.SkillCountText.text = string.Empty;
            }
            else if (CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印)
                || CharacterController.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙))//気絶
            {
                var skillSeal = CharacterController.Character.GetAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印);
                var silence = CharacterController.Character.GetAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙);
                // Returning here skips the scale, position, alpha and IsReady reset at the end of
                // the method.
                if (skillSeal == null && silence == null)
                {
                    return;
                }

                // When both states are present, a tie goes to 沈黙, and a chosen count above 100
                // shows as blank. For example, seal 3 and silence 5 show "5", while seal 3 and
                // silence 150 pick silence and show nothing.
                if (skillSeal != null && silence != null)
                {
                    //表示するターン数を残りターン数が長い方にする。
                    SelectController.SkillCountText.text = skillSeal.Value.EffectTurn <= silence.Value.EffectTurn
                        ? silence.Value.EffectTurn <= 100 ? silence.Value.EffectTurn.ToString() : string.Empty
                        : skillSeal.Value.EffectTurn <= 100 ? skillSeal.Value.EffectTurn.ToString() : string.Empty;
                }
                else
                {
                    // Only one state is present here, so the null check picks the other one; its
                    // turns are printed only if they are 100 or fewer.
                    SelectController.SkillCountText.text = skillSeal == null
                        ? silence.Value.EffectTurn <= 100 ? silence.Value.EffectTurn.ToString() : string.Empty
                        : skillSeal.Value.EffectTurn <= 100 ? skillSeal.Value.EffectTurn.ToString() : string.Empty;
                }
                SelectController.SkillSelectButton.interactable = false;
                SelectController.SkillCharacterImage.color = Color.gray;
                SelectController.SkillSelectBackGround.color = Color.gray;
                SelectController.SkillSelectIcon.sprite = SelectController.SkillOff;
            }
            else //アビリティ・アビリティサポート
            {
                SelectController.SkillSelectButton.interactable = false;
                SelectController.SkillCharacterImage.color = Color.gray;
                SelectController.SkillSelectBackGround.color = Color.gray;
                SelectController.SkillSelectIcon.sprite = SelectController.SkillOff;
                // Without a skill the count reads "-". Otherwise CastTurn.Value is printed with no
                // 100 cap, unlike the state counts above.
                SelectController.SkillCountText.text = CharacterController.Skill != null ? CharacterController.Skill.CastTurn.Value.ToString() : "-";
            }

            // A y scale of 0 collapses the button vertically at OffSetPosition with full alpha.
            // IsReady is raised only after this reset is done.
            SelectController.CurrentTransform.localScale = new Vector2(1, 0);
            SelectController.CurrentTransform.localPosition = SelectController.OffSetPosition;
            SelectController.CurrentCanvas.alpha = 1f;
            SelectController.IsReady = true;
        }

        public void OnSelectStart()
        {
            // IsSelected is set before the view is notified, so anything run by OnSelectSkill
            // already sees this button as selected.
            SelectController.IsSelected = true;
            SelectController.SkillSelectBackGround.color = Color.yellow;
            SelectController.SkillSelectIcon.sprite = SelectController.SelectOn;
            SelectController.UiSkillViewController.OnSelectSkill(CharacterController.Character.DeckPosition);
        }

        public void OnSelectEnd()
        {
            SelectController.IsSelected = false;
            SelectController.SkillSelectBackGround.color = new Color(240, 240, 240);
            SelectController.SkillSelectIcon.sprite = SelectController.SelectOff;
            // Restores the background and SelectOff icon that InitButton gives an enabled button,
            // then cancels using the same DeckPosition that OnSelectStart sent.
            SelectController.UiSkillViewController.OnSelectSkillCancel(CharacterController.Character.DeckPosition);
        }
    }
}
