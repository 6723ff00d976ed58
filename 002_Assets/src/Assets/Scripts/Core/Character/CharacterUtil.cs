/*
 * Formats a character's Luck for display and checks whether a user's equipped character has
 * reached its caps. GetLuckString reads the rarity's max Luck from CharacterStatusManager. The
 * three Is... checks compare the user's values with the limits in the character's master data.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;

namespace Assets.Scripts.Core.Character
{
    public class CharacterUtil
    {
        /// <summary>
        /// 現在のLuck、Luck枠数から文字列を返します。
        /// </summary>
        /// <param name="rarity">レアリティ</param>
        /// <param name="luck">その時のLuck値</param>
        /// <param name="withColor">色付けを行うかどうか</param>
        /// <returns>"★2/★★3"などの文字列を返します。(色付けあり)</returns>
        public static string GetLuckString(int rarity, int luck, bool withColor = true)
        {
            int maxLuck = CharacterStatusManager.GetMaxLuck(rarity);
            // Below SuperRarePlus the number is always shown: blue while under max, yellow at or
            // above it. SuperRarePlus instead shows MAX once luck reaches max. For example, if max
            // is 5, luck 3 gives a blue 3, and luck 5 gives a yellow 5, or a yellow MAX for
            // SuperRarePlus.
            switch ((Rarity)rarity)
            {
                case Rarity.Normal: 
                case Rarity.NormalPlus: 
                case Rarity.Rare:
                case Rarity.RarePlus:
                case Rarity.SuperRare:
                    return withColor ? maxLuck > luck ? string.Format("<color=#00A0FF>{0}</color>", luck) : string.Format("<color=yellow>{0}</color>", luck) : luck.ToString();
                case Rarity.SuperRarePlus:
                    return withColor ? maxLuck > luck ? string.Format("<color=#00A0FF>{0}</color>", luck) : "<color=yellow>MAX</color>" : maxLuck > luck ? luck.ToString() : "MAX";
                default:
                    // A rarity outside the six listed cases throws here, unless GetMaxLuck above
                    // has already failed on it.
                    throw new System.ApplicationException("レアリティが不正です。");
            }
        }

        public static bool IsMaxFusionParameters(UserEquipCharacterDto character)
        {
            var characterMasterDto = character.CharacterMasterDto;

            // Every check must pass. A master with no SkillMasterDto makes the result false, and
            // the null check stops SkillMasterDto.MaxLevel from being read.
            return character.MaxLevel <= character.Level && CharacterStatusManager.GetMaxLuck(characterMasterDto.Rarity) <= character.PlusLuck &&
                    characterMasterDto.MaxPlusHp <= character.PlusHitPoint && characterMasterDto.MaxPlusAttack <= character.PlusAttack && characterMasterDto.MaxPlusDefense <= character.PlusDefense
                && characterMasterDto.SkillMasterDto != null && characterMasterDto.SkillMasterDto.MaxLevel <= character.SkillLevel;
        }

        public static bool IsMaxPlusParameters(UserEquipCharacterDto character)
        {
            var characterMasterDto = character.CharacterMasterDto;

            // The same as IsMaxFusionParameters, but without the level and Luck checks.
            return characterMasterDto.MaxPlusHp <= character.PlusHitPoint && characterMasterDto.MaxPlusAttack <= character.PlusAttack && characterMasterDto.MaxPlusDefense <= character.PlusDefense
                && characterMasterDto.SkillMasterDto != null && characterMasterDto.SkillMasterDto.MaxLevel <= character.SkillLevel;
        }

        public static bool IsMaxLevelAndPlus(UserEquipCharacterDto character)
        {
            var characterMasterDto = character.CharacterMasterDto;

            // The same as IsMaxFusionParameters, but without the Luck check.
            return character.MaxLevel <= character.Level && characterMasterDto.MaxPlusHp <= character.PlusHitPoint && characterMasterDto.MaxPlusAttack <= character.PlusAttack &&
                   characterMasterDto.MaxPlusDefense <= character.PlusDefense && characterMasterDto.SkillMasterDto != null && characterMasterDto.SkillMasterDto.MaxLevel <= character.SkillLevel;
        }
    }
}
