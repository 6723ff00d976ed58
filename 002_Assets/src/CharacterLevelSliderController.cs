/*
 * Shows a character's progress toward its next level on a slider, using per-rarity level tables
 * from GlobalObject. Set ranges the slider from the current level's exp to the next level's exp,
 * and Reset empties the slider and texts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;

public class CharacterLevelSliderController : MonoBehaviour
{
    public Slider Slider;
    public Text LevelText;
    public Text ExpText;

    public void Set(UserEquipCharacterDto data, int currentExp)
    {
        var currentLevel = data.Level;
        // At max level there is no next level to measure against, so the slider is shown full over
        // 0 to 1 and the exp text reads 0.
        if (currentLevel == data.MaxLevel)
        {
            Slider.minValue = 0;
            Slider.maxValue = 1;
            Slider.value = Slider.maxValue;

            if (LevelText != null) LevelText.text = $"Lv：<color=yellow>MAX</color>";
            if (ExpText != null) ExpText.text = "0";

            return;
        }

        var rarity = (Rarity)data.CharacterMasterDto.Rarity;
        LevelMasterDto[] levelMasters;
        // With no table for this rarity the method returns and leaves the slider and texts as they
        // were.
        if (!GlobalObject.Instance.LevelMasters.TryGetValue(rarity, out levelMasters)) return;

        var currentLevelMaster = levelMasters.First(x => x.Level == currentLevel);
        // First throws if the table lacks the current level or the one after it.
        var nextLevelMaster = levelMasters.First(x => x.Level == currentLevel + 1);

        Slider.minValue = currentLevelMaster.Exp;
        Slider.maxValue = nextLevelMaster.Exp;
        Slider.value = currentExp;

        if (LevelText != null) LevelText.text = $"Lv：<color=white>{currentLevel}</color>/{data.MaxLevel}";
        if (ExpText != null) ExpText.text = CharacterStatusManager.CalcNeedExp(levelMasters, currentLevel, currentExp).ToString();
    }

    public void Reset()
    {
        Slider.minValue = 0;
        Slider.maxValue = 1;
        Slider.value = 0;

        if (LevelText != null) LevelText.text = string.Empty;
        if (ExpText != null) ExpText.text = string.Empty;
    }
}
