/*
 * Fills a character detail row's icon and text fields from one equipped-character record; a null
 * record leaves every field as it was. HP, attack and defence are shown as base plus bonus, the
 * level reads "MAX" once it reaches the cap, and rarity becomes a row of stars.
 */
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.UI;

public class CharaDetailSimpleController : MonoBehaviour
{
    public CharacterIconController CharacterIconController;
    public GameObject DetailPanel;

    public Text CharacterIdText;
    public Text CharacterNameText;
    public Text CharacterRankText;
    public Text CharacterTypeText;
    public Text LevelText;
    public Text HpText;
    public Text CostText;
    public Text OffenseText;
    public Text DefenseText;
    public Text SkillLevelText;
    public Text SkillNameText;
    public Text PassiveSkillNameText;
    public Text LuckText;

    public void Set(UserEquipCharacterDto character)
    {
        // Returning early keeps whatever text the row showed before, so a reused row is not
        // cleared by a null record.
        if (character == null)
        {
            return;
        }

        //character pic
        CharacterIconController.Set(character, false);
        //column
        CharacterIdText.text = character.CharacterMasterDto.Id.ToString("000");
        CharacterTypeText.text = "タイプ:" + character.CharacterStatusType;
        CharacterNameText.text = character.CharacterMasterDto.Name;
        // Level 20 with MaxLevel 50 gives "20/50"; when Level equals MaxLevel the text is "MAX".
        LevelText.text = character.Level != character.MaxLevel
            ? string.Format("{0}/{1}", character.Level, character.MaxLevel)
            : "MAX";
        HpText.text = (character.HitPoint + character.PlusHitPoint).ToString();
        OffenseText.text = (character.AttackPower + character.PlusAttack).ToString();
        DefenseText.text = (character.Defense + character.PlusDefense).ToString();

        if (character.CharacterMasterDto.SkillMasterDto == null)
        {
            SkillNameText.text = "なし";
            SkillLevelText.text = "スキル\u3000:";
        }
        else
        {
            SkillNameText.text = character.CharacterMasterDto.SkillMasterDto.Name + " Lv" + character.SkillLevel;
            SkillLevelText.text = "スキル\u3000:";
        }

        CostText.text = character.CharacterMasterDto.Cost.ToString();

        // The star loop below appends, so the text must be cleared first or a reused row would
        // keep the previous character's stars.
        CharacterRankText.text = string.Empty;

        // One star per rarity point, e.g. Rarity 3 gives "★★★"; zero or negative rarity leaves the
        // text empty.
        for (int j = 0; j < character.CharacterMasterDto.Rarity; j++)
        {
            CharacterRankText.text += "★";
        }

        // Only the first passive skill's name is shown; a null list shows "なし".
        PassiveSkillNameText.text = character.CharacterMasterDto.PassiveSkillMasters != null
            ? character.CharacterMasterDto.PassiveSkillMasters[0].Name
            : "なし";

        LuckText.text = CharacterUtil.GetLuckString(character.CharacterMasterDto.Rarity, character.PlusLuck);
    }
}
