/*
 * Checks CharacterStatusManager's arithmetic with worked numbers: stats along the level curve,
 * weighting by status type, gold for fusion and plus items, evolution and rebirth prices, level
 * lookup from experience, and the limits each rarity sets. Character builds a character of a given
 * rarity and level with cost 12, the cost the evolution price master matches.
 */
using System;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Item;
using Burst.Shared.Dto.User;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Shared
{
    public class CharacterStatusManagerTests
    {
        private static UserEquipCharacterDto Character(Rarity rarity, int level) =>
            new UserEquipCharacterDto { Level = level, CharacterMasterDto = new CharacterMasterDto { Rarity = (int)rarity, Cost = 12 } };

        [Fact]
        public void AdjustStatus_TakesTheLevelCurveAndTheStatusType()
        {
            var c = Character(Rarity.Normal, 5);   // Normal: max level 15
            c.CharacterStatusType = CharacterStatusType.アタック;
            c.PlusHitPoint = 20;
            var m = c.CharacterMasterDto;
            m.MinHp = 100; m.MaxHp = 255; m.MinAttack = 50; m.MaxAttack = 127; m.MinDefense = 30; m.MaxDefense = 107;

            // Writes HitPoint, AttackPower and Defense onto the character from its master's
            // ranges, its level and its status type.
            c.AdjustStatus();

            // level 5 of 15: hp 100 + floor(4*155/14) = 144, atk 50 + 22 = 72, def 30 + 22 = 52;
            // attack type: hp and def *0.9, atk *1.2, each rounded up.
            Assert.Equal(130, c.HitPoint);
            Assert.Equal(87, c.AttackPower);
            Assert.Equal(47, c.Defense);
        }

        [Theory]
        [InlineData(5, 20, 3, 167)]    // 144 on the curve + plus 20 + adjust 3
        [InlineData(15, 20, 0, 275)]   // max level: max status exactly, then the plus
        public void UpParamByLevel(int level, int plus, int adjust, int expected)
        {
            // The arguments here are level, max level 15, the 100 to 255 range, the plus and the
            // adjustment.
            Assert.Equal(expected, CharacterStatusManager.GetUpParamByLevel(level, 15, 100, 255, plus, adjust));
        }

        [Theory]
        [InlineData(CharacterStatusType.バランス, 144, 72, 52)]
        [InlineData(CharacterStatusType.ディフェンス, 130, 65, 63)]
        [InlineData(CharacterStatusType.フィジカル, 173, 65, 47)]
        public void StatusType(CharacterStatusType type, int hp, int attack, int defense)
        {
            var input = new CharacterStatusStruct { HitPoint = 144, Attack = 72, Defense = 52 };
            var s = input.CalcStatusByStatusType(type);
            Assert.Equal((hp, attack, defense), (s.HitPoint, s.Attack, s.Defense));
            // The input struct keeps its values, because the method returns a new struct.
            Assert.Equal(144, input.HitPoint);
        }

        [Fact]
        public void FusionGold_BaseShareOnceThenEachMaterial()
        {
            var materials = new[] { Character(Rarity.Normal, 1), Character(Rarity.NormalPlus, 20) };

            // (30 * ln 10 * 2 + 15 * 1 * 60 + 20 * ln 20 * 60) * 1.5 = 4633.03 * 1.5 = 6949.55
            Assert.Equal(6949, CharacterStatusManager.CalcFusionGold(Character(Rarity.Rare, 10), materials));
            // With no materials the result is 0, so the base share is added only when there is at
            // least one material.
            Assert.Equal(0, CharacterStatusManager.CalcFusionGold(Character(Rarity.Rare, 10), new UserEquipCharacterDto[0]));
        }

        [Fact]
        public void PlusGold_BaseShareAndItemLevelCoefficients()
        {
            UserEquipPlusItemDto Item(int level, int count) =>
                new UserEquipPlusItemDto { ItemCount = count, PlusItemMaster = new PlusItemMasterDto { Level = level } };

            var items = new[] { Item(1, 2), Item(4, 1), Item(9, 5) };

            // 30*2 + 50*2*60 + 15*1*60 + 0 (level 9 is unlisted) = 6960
            Assert.Equal(6960, CharacterStatusManager.CalcPlusGold(Character(Rarity.Rare, 10), items));
            Assert.Equal(0, CharacterStatusManager.CalcPlusGold(Character(Rarity.Rare, 10), new UserEquipPlusItemDto[0]));
        }

        [Theory]
        [InlineData(true, true, 900)]     // the character's own price wins
        [InlineData(false, true, 500)]    // else the price for its cost
        [InlineData(false, false, -1)]    // neither: error
        public void EvolutionAndRebirthGold(bool characterPrice, bool costPrice, int expected)
        {
            var c = Character(Rarity.Rare, 30);
            int Evolution() => CharacterStatusManager.CalcEvolutionGold(c,
                costPrice ? new EvolutionCostPriceMasterDto { Cost = 12, Price = 500 } : null,
                characterPrice ? new EvolutionCharacterPriceMasterDto { Price = 900 } : null);
            int Rebirth() => CharacterStatusManager.CalcRebirthGold(c,
                costPrice ? new RebirthCostPriceMasterDto { Price = 500 } : null,
                characterPrice ? new RebirthCharacterPriceMasterDto { Price = 900 } : null);

            // With neither price master given, both calculations throw.
            if (expected < 0)
            {
                Assert.Throws<ApplicationException>(() => Evolution());
                Assert.Throws<ApplicationException>(() => Rebirth());
                return;
            }
            Assert.Equal(expected, Evolution());
            Assert.Equal(expected, Rebirth());
        }

        [Theory]
        [InlineData(249, 2, 1)]    // just short of level 3
        [InlineData(250, 3, 200)]  // threshold reached: level 3, 450 - 250 to go
        [InlineData(500, 4, 0)]    // top of the table: nothing to go
        public void LevelFromExp(int exp, int level, int needExp)
        {
            // The table is given out of order, so the lookup cannot rely on row order.
            var table = new[]
            {
                new LevelMasterDto { Level = 3, Exp = 250 }, new LevelMasterDto { Level = 1, Exp = 0 },
                new LevelMasterDto { Level = 4, Exp = 450 }, new LevelMasterDto { Level = 2, Exp = 100 },
            };
            // The level is the highest whose Exp threshold is reached. Need exp is the next
            // level's threshold minus the current exp, or 0 at the top level.
            Assert.Equal(level, CharacterStatusManager.CalcLevel(table, exp));
            Assert.Equal(needExp, CharacterStatusManager.CalcNeedExp(table, level, exp));
        }

        [Fact]
        public void RarityLimits()
        {
            Assert.Equal(100, CharacterStatusManager.GetMaxLevel((int)Rarity.SuperRarePlus));
            Assert.Equal(90, CharacterStatusManager.GetMaxLuck((int)Rarity.SuperRare));
            Assert.Equal(50, CharacterStatusManager.GetCoefficientByRarity((int)Rarity.RarePlus));
            // Rarity 7 has no entry: max level falls back to 0, while max luck throws.
            Assert.Equal(0, CharacterStatusManager.GetMaxLevel(7));
            Assert.Throws<ApplicationException>(() => CharacterStatusManager.GetMaxLuck(7));
        }
    }
}
