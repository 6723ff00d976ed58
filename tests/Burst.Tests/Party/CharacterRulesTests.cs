using System;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core.Party;
using Burst.Shared.Dto.Character;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    /// <summary>
    /// The luck text of the character screens, the "fully enhanced" checks that keep a character from
    /// being a fusion or plus base, and the "already enhanced" check of the fusion and sell confirms.
    /// </summary>
    public class CharacterRulesTests
    {
        [Theory]
        [InlineData(Rarity.Normal, 12, true, "<color=#00A0FF>12</color>")]          // below the cap of 30
        [InlineData(Rarity.RarePlus, 60, true, "<color=yellow>60</color>")]         // at the cap of 60
        [InlineData(Rarity.SuperRare, 95, false, "95")]                             // above the cap, plain
        [InlineData(Rarity.SuperRarePlus, 99, false, "99")]
        [InlineData(Rarity.SuperRarePlus, 100, true, "<color=yellow>MAX</color>")]  // the top rarity says MAX
        [InlineData(Rarity.SuperRarePlus, 100, false, "MAX")]
        public void LuckStringShowsTheLuckAgainstTheRaritysCap(Rarity rarity, int luck, bool withColor, string expected)
        {
            Assert.Equal(expected, CharacterUtil.GetLuckString((int)rarity, luck, withColor));
        }

        [Fact]
        public void LuckStringOfAnUnknownRarityThrows()
        {
            Assert.ThrowsAny<Exception>(() => CharacterUtil.GetLuckString(7, 1));
        }

        private static UserEquipCharacterDto Maxed()
        {
            // Normal: max level 15, max luck 30.
            return new UserEquipCharacterDto
            {
                Level = 15, PlusLuck = 30, PlusHitPoint = 10, PlusAttack = 20, PlusDefense = 30, SkillLevel = 5,
                CharacterMasterDto = new CharacterMasterDto
                {
                    Rarity = (int)Rarity.Normal, MaxPlusHp = 10, MaxPlusAttack = 20, MaxPlusDefense = 30,
                    SkillMasterDto = new SkillMasterDto { MaxLevel = 5 }
                }
            };
        }

        [Theory]
        [InlineData("none", true, true, true)]
        [InlineData("level", false, true, false)]    // level only counts for fusion and level+plus
        [InlineData("luck", false, true, true)]      // luck only counts for fusion
        [InlineData("attack", false, false, false)]
        [InlineData("skill", false, false, false)]
        [InlineData("no skill", false, false, false)] // a character without a skill is never maxed
        public void MaxChecksLookAtTheirOwnParameters(string below, bool fusion, bool plus, bool levelAndPlus)
        {
            var character = Maxed();
            switch (below)
            {
                case "level": character.Level = 14; break;
                case "luck": character.PlusLuck = 29; break;
                case "attack": character.PlusAttack = 19; break;
                case "skill": character.SkillLevel = 4; break;
                case "no skill": character.CharacterMasterDto.SkillMasterDto = null; break;
            }

            Assert.Equal(fusion, CharacterUtil.IsMaxFusionParameters(character));
            Assert.Equal(plus, CharacterUtil.IsMaxPlusParameters(character));
            Assert.Equal(levelAndPlus, CharacterUtil.IsMaxLevelAndPlus(character));
        }

        [Theory]
        [InlineData(0, 0, 1, false)]   // a fresh character has luck 1
        [InlineData(0, 0, 2, true)]
        [InlineData(1, 0, 1, true)]    // any experience
        [InlineData(0, 3, 1, true)]    // any plus value
        public void AlreadyEnhancedCharactersAreFound(int exp, int plusHp, int luck, bool expected)
        {
            var characters = new[]
            {
                new UserEquipCharacterDto { PlusLuck = 1 },
                new UserEquipCharacterDto { Exp = exp, PlusHitPoint = plusHp, PlusLuck = luck }
            };

            Assert.Equal(expected, characters.ExistsAlreadyFusion());
            Assert.False(new UserEquipCharacterDto[0].ExistsAlreadyFusion());
        }
    }
}
