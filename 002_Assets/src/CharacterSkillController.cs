/*
 * Writes a skill's name, cast turn, level and description into whichever of the four Text fields
 * are assigned, skipping null ones.
 */
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSkillController : MonoBehaviour
{
    public Text SkillNameText;
    public Text SkillTurnText;
    public Text SkillLevelText;
    public Text SkillDescriptionText;

    public void Set(SkillMasterDto skill, int level = 1)
    {
        // A null skill fills every assigned field with the no-data text, except the description,
        // which is emptied; the method then returns early.
        if (skill == null)
        {
            if (SkillNameText != null)
            {
                SkillNameText.text = ClientConst.NoDataString;
            }

            if (SkillNameText != null)
            {
                SkillNameText.text = ClientConst.NoDataString;
            }

            if (SkillTurnText != null)
            {
                SkillTurnText.text = ClientConst.NoDataString;
            }

            if (SkillLevelText != null)
            {
                SkillLevelText.text = ClientConst.NoDataString;
            }

            if (SkillDescriptionText != null)
            {
                SkillDescriptionText.text = string.Empty;
            }

            return;
        }

        if (SkillNameText != null)
        {
            SkillNameText.text = skill.Name;
        }

        if (SkillTurnText != null)
        {
            SkillTurnText.text = skill.CastTurn.ToString();
        }

        if (SkillLevelText != null)
        {
            // Levels below MaxLevel show the number, so level 3 of 5 shows "3"; level 5 of 5, or
            // anything above it, shows a yellow MAX.
            SkillLevelText.text = level < skill.MaxLevel ? level.ToString() : "<color=yellow>MAX</color>";
        }

        if (SkillDescriptionText != null)
        {
            SkillDescriptionText.text = skill.Description;
        }
    }
}
