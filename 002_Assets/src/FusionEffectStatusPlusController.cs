/*
 * Fills the stat panel for a plus upgrade in one Initialize call. For HP, attack and defense it
 * shows the base stat from before, the before plus bonus, the gain and the after bonus. The skill
 * gain and skill level follow the same rules as the fusion panel.
 */
using Burst.Shared.Dto.Character;
using Assets.Scripts.Core.Character;
using UnityEngine;
using UnityEngine.UI;

public class FusionEffectStatusPlusController : MonoBehaviour
{
    [SerializeField] 
    public GameObject PlusPanel;
    [SerializeField]
    public Text HpBaseText;
    [SerializeField]
    public Text PlusHpBaseText;
    [SerializeField]
    public Text PlusHpUpText;
    [SerializeField]
    public Text PlusHpAfterText;
    [SerializeField]
    public Text AttackBaseText;
    [SerializeField]
    public Text PlusAttackBaseText;
    [SerializeField]
    public Text PlusAttackUpText;
    [SerializeField]
    public Text PlusAttackAfterText;
    [SerializeField]
    public Text DefenseBaseText;
    [SerializeField]
    public Text PlusDefenseBaseText;
    [SerializeField]
    public Text PlusDefenseUpText;
    [SerializeField]
    public Text PlusDefenseAfterText;
    [SerializeField] 
    public Text SkillUpText;
    [SerializeField] 
    public Text SkillAfterText;

    public void Initialize(UserEquipCharacterDto before, UserEquipCharacterDto after)
    {
        HpBaseText.text = before.HitPoint.ToString();
        PlusHpBaseText.text = $"+{before.PlusHitPoint}";
        // Gain is after minus before: a plus HP of 4 to 9 shows "+5" and "+9".
        PlusHpUpText.text = $"+{after.PlusHitPoint - before.PlusHitPoint}";
        PlusHpAfterText.text = $"+{after.PlusHitPoint}";
        
        AttackBaseText.text = before.AttackPower.ToString();
        PlusAttackBaseText.text = $"+{before.PlusAttack}";
        PlusAttackUpText.text = $"+{after.PlusAttack - before.PlusAttack}";
        PlusAttackAfterText.text = $"+{after.PlusAttack}";
        
        DefenseBaseText.text = before.Defense.ToString();
        PlusDefenseBaseText.text = $"+{before.PlusDefense}";
        PlusDefenseUpText.text = $"+{after.PlusDefense - before.PlusDefense}";
        PlusDefenseAfterText.text = $"+{after.PlusDefense}";
        
        // Skill max comes from before's master data.
        var skill = before.CharacterMasterDto.SkillMasterDto;
        SkillUpText.text = $"+{after.SkillLevel - before.SkillLevel}";
        // Empty without a skill, "MAX" at the skill's max level, else after's level.
        SkillAfterText.text = skill != null ? after.SkillLevel != skill.MaxLevel ? after.SkillLevel.ToString() : "MAX" : string.Empty;
    }
}
