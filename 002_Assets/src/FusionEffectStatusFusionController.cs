/*
 * Fills the stat panel for a fusion result from before and after snapshots of one character.
 * Initialize shows the before level, HP, attack and defense with empty gain texts, the plus
 * bonuses from after, and the skill and luck gains. SetUpStatuses and SetFinish then write the HP,
 * attack and defense gains and their after values into those same texts. The owning screen calls
 * Initialize when it is prepared and SetFinish when the effect ends.
 */
using Burst.Shared.Dto.Character;
using Assets.Scripts.Core.Character;
using UnityEngine;
using UnityEngine.UI;

public class FusionEffectStatusFusionController : MonoBehaviour
{
    [SerializeField] 
    public GameObject FusionPanel;
    [SerializeField] 
    public Text LevelText;
    [SerializeField] 
    public Text HpBaseText;
    [SerializeField] 
    public Text HpUpText;
    [SerializeField] 
    public Text HpAfterText;
    [SerializeField] 
    public Text PlusHpBaseText;
    [SerializeField] 
    public Text AttackBaseText;
    [SerializeField] 
    public Text AttackUpText;
    [SerializeField] 
    public Text AttackAfterText;
    [SerializeField] 
    public Text PlusAttackBaseText;
    [SerializeField] 
    public Text DefenseBaseText;
    [SerializeField] 
    public Text DefenseUpText;
    [SerializeField] 
    public Text DefenseAfterText;
    [SerializeField] 
    public Text PlusDefenseBaseText;
    [SerializeField] 
    public Text SkillUpText;
    [SerializeField] 
    public Text SkillAfterText;
    [SerializeField] 
    public Text LuckUpText;
    [SerializeField] 
    public Text LuckAfterText;

    public void Initialize(UserEquipCharacterDto before, UserEquipCharacterDto after)
    {
        // Shows "MAX" when the before level equals its cap, else the number.
        LevelText.text = before.Level != before.MaxLevel ? before.Level.ToString() : "MAX";
        HpBaseText.text = before.HitPoint.ToString();
        // Gain texts start empty; SetUpStatuses or SetFinish fill them later.
        HpUpText.text = string.Empty;
        HpAfterText.text = before.HitPoint.ToString();
        // Plus bonus texts take after's values, not before's.
        PlusHpBaseText.text = $"+{after.PlusHitPoint}";
        
        AttackBaseText.text = before.AttackPower.ToString();
        AttackUpText.text = string.Empty;
        AttackAfterText.text = before.AttackPower.ToString();
        PlusAttackBaseText.text = $"+{after.PlusAttack}";
        
        DefenseBaseText.text = before.Defense.ToString();
        DefenseUpText.text = string.Empty;
        DefenseAfterText.text = before.Defense.ToString();
        PlusDefenseBaseText.text = $"+{after.PlusDefense}";
        
        var skill = before.CharacterMasterDto.SkillMasterDto;
        // Skill gain is after minus before: level 3 to 5 shows "+2".
        SkillUpText.text = $"+{after.SkillLevel - before.SkillLevel}";
        // Empty when the character has no skill; "MAX" when after reaches the skill's max level;
        // else the number.
        SkillAfterText.text = skill != null ? after.SkillLevel != skill.MaxLevel ? after.SkillLevel.ToString() : "MAX" : string.Empty;
        
        // Luck gain comes from PlusLuck: 10 to 15 shows "+5".
        LuckUpText.text = $"+{after.PlusLuck - before.PlusLuck}";
        // The after luck text comes from CharacterUtil using rarity and PlusLuck.
        LuckAfterText.text = CharacterUtil.GetLuckString(after.CharacterMasterDto.Rarity, after.PlusLuck, false);
    }

    public void SetUpStatuses(UserEquipCharacterDto before, UserEquipCharacterDto after)
    {
        // For example 1200 to 1350 HP shows "+150" and "1350".
        HpUpText.text = $"+{after.HitPoint - before.HitPoint}";
        HpAfterText.text = after.HitPoint.ToString();
        AttackUpText.text = $"+{after.AttackPower - before.AttackPower}";
        AttackAfterText.text = after.AttackPower.ToString();
        DefenseUpText.text = $"+{after.Defense - before.Defense}";
        DefenseAfterText.text = after.Defense.ToString();
    }

    public void SetFinish(UserEquipCharacterDto before, UserEquipCharacterDto after)
    {
        // Writes the same gain and after texts as SetUpStatuses.
        HpUpText.text = $"+{after.HitPoint - before.HitPoint}";
        HpAfterText.text = after.HitPoint.ToString();
        AttackUpText.text = $"+{after.AttackPower - before.AttackPower}";
        AttackAfterText.text = after.AttackPower.ToString();
        DefenseUpText.text = $"+{after.Defense - before.Defense}";
        DefenseAfterText.text = after.Defense.ToString();
    }
}
