/*
 * Sets up a character's skill selection button for this client. The button is interactable only
 * when the character has a skill that can execute and it is this client's turn. Otherwise the
 * button is grayed out and shows the skill's cast turn count, or "-" when there is no skill. Every
 * case then resets the button to the offset position, full opacity and zero height scale.
 */
using System;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiUISkillSelectMotion : UISkillSelectMotion
    {
        public MultiUISkillSelectMotion(UISkillSelectButtonController selectController)
            : base(selectController)
        {
            // Cached once from the singleton at construction.
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
        }

        private BattleManager BattleManager { get; set; }
        
        public override void InitButton()
        {
            if (CharacterController.Skill != null && CharacterController.Skill.CanExecute)
            {
                if (BattleManager.Turn.IsMine)
                {
                    SelectController.SkillSelectButton.interactable = true;
                    SelectController.SkillCharacterImage.color = UnityEngine.Color.white;
                    SelectController.SkillSelectBackGround.color = new UnityEngine.Color(240f, 240f, 240f);
                    SelectController.SkillSelectIcon.sprite = SelectController.SelectOff;
                    SelectController.SkillCountText.text = String.Empty;
                }
                else
                {
                    SelectController.SkillSelectButton.interactable = false;
                    SelectController.SkillCharacterImage.color = UnityEngine.Color.gray;
                    SelectController.SkillSelectBackGround.color = UnityEngine.Color.gray;
                    SelectController.SkillSelectIcon.sprite = SelectController.SkillOff;
                    // On other users' turns a ready skill still shows its cast turn count instead
                    // of being blank.
                    SelectController.SkillCountText.text = CharacterController.Skill.CastTurn.Value.ToString();
                }
            }
            else
            {
                SelectController.SkillSelectButton.interactable = false;
                SelectController.SkillCharacterImage.color = UnityEngine.Color.gray;
                SelectController.SkillSelectBackGround.color = UnityEngine.Color.gray;
                SelectController.SkillSelectIcon.sprite = SelectController.SkillOff;
                SelectController.SkillCountText.text = CharacterController.Skill != null ? CharacterController.Skill.CastTurn.Value.ToString() : "-";
            }

            // With a height scale of 0, the button stays flattened until something else scales it
            // up.
            SelectController.CurrentTransform.localScale    = new UnityEngine.Vector2(1f, 0f);
            SelectController.CurrentTransform.localPosition = SelectController.OffSetPosition;
            SelectController.CurrentCanvas.alpha            = 1f;
        }
    }
}
