/*
 * Static game-balance rules for characters: level lookups by rarity, stat interpolation between a
 * master's min and max values, gold costs for fusion, plus items, evolution and rebirth, level and
 * experience lookups against level master rows, and the status-type correction used by
 * UserEquipCharacterDto.AdjustStatus. Lookups read dictionaries in AppCode and mostly return 0 for
 * a missing key, while GetMaxLuck and the two price methods throw instead. Apart from the two rate
 * constants, it holds no state.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using System;
using System.Linq;
using AppCode = Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Common
{
    public static class CharacterStatusManager
    {
        /// <summary>
        /// ステータスが上がるキャラのステータスをどれだけ強くするか。
        /// </summary>
        public const float StatusUpRateForStatusType = 1.2f;
        /// <summary>
        /// ステータスが下がるキャラのステータスをどれだけ弱くするか。
        /// </summary>
        public const float StatusDownRateForStatusType = 0.9f;

        /// <summary>
        /// レアリティに対する基本素材コストを取り出します。
        /// </summary>
        /// <param name="rarity">レアリティ</param>
        /// <returns>基本素材コスト</returns>
        public static int GetCoefficientByRarity(int rarity)
        {
            int coefficient;
            // Reads AppCode.MaxLevels, the same table GetMaxLevel uses, so the coefficient equals
            // the rarity's maximum level. TryGetValue leaves 0 when the rarity has no entry.
            AppCode.MaxLevels.TryGetValue((Rarity)rarity, out coefficient);
            return coefficient;
        }

        /// <summary>
        /// レベルに対する強化素材コストを取り出します。
        /// </summary>
        /// <param name="level">レベル</param>
        /// <returns>強化素材コスト</returns>
        public static int GetPlusItemCoefficient(int level)
        {
            int coefficient;
            // A missing level yields 0, which makes that item add nothing in CalcPlusGold.
            AppCode.PlusItemCoefficients.TryGetValue(level, out coefficient);
            return coefficient;
        }

        /// <summary>
        /// レアリティに対する最大レベルを取り出します。
        /// </summary>
        /// <param name="rarity">レアリティ</param>
        /// <returns>最大レベル</returns>
        public static int GetMaxLevel(int rarity)
        {
            int maxLevel;
            return AppCode.MaxLevels.TryGetValue((Rarity)rarity, out maxLevel) ? maxLevel : 0;
        }

        /// <summary>
        /// レアリティに対する最大ラックを取り出します。
        /// </summary>
        /// <param name="rarity">レアリティ</param>
        /// <returns>最大ラック</returns>
        public static int GetMaxLuck(int rarity)
        {
            int maxLuck;
            if (AppCode.MaxLucks.TryGetValue((Rarity)rarity, out maxLuck)) { return maxLuck; }
            // Unlike the other lookups, a missing rarity is treated as an error rather than
            // returning 0.
            throw new ApplicationException("レアリティに対する最大ラックが設定されていません。");
        }

        /// <summary>
        /// 素材キャラ分のパラメータを加算した、レベルに対するパラメータを計算します
        /// </summary>
        public static int GetUpParamByLevel(int level, int maxLevel, int minStatus, int maxStatus, int plusStatus, int adjustStatus = 0)
        {
            var baseStatus = GetBaseStatusByLevel(level, maxLevel, minStatus, maxStatus);
            // Example: a base of 173, plusStatus 20 and adjustStatus 5 give 198.
            return baseStatus + plusStatus + adjustStatus;
        }

        /// <summary>
        /// レベルに対するパラメータを計算します
        /// </summary>
        public static int GetBaseStatusByLevel(int level, int maxLevel, int minStatus, int maxStatus)
        {
            // Returning maxStatus here guarantees that the top level gets exactly the maximum
            // value.
            if (maxLevel == level) { return maxStatus; }
            // Rises linearly from minStatus at level 1 to maxStatus at maxLevel and is rounded
            // down. Example: level 25 of 50 with range 100-500 gives 100 + floor(24*400/49) = 100
            // + 195 = 295.
            return (int)(minStatus + Math.Floor((double)(level - 1) * (maxStatus - minStatus) / (maxLevel - 1)));
        }

        /// <summary>
        /// レベルに対するパラメータを計算します
        /// </summary>
        public static int CalcParamByLevelAndMinMaxParam(int level, int maxLevel, int minNum, int maxNum)
        {
            // Uses the same formula as GetBaseStatusByLevel, under different parameter names.
            if (maxLevel == level) { return maxNum; }
            return (int)(minNum + Math.Floor((double)(level - 1) * (maxNum - minNum) / (maxLevel - 1)));
        }

        /// <summary>
        /// キャラの融合に必要なゴールドを計算する
        /// </summary>
        /// <param name="baseCharacter">ベースキャラ</param>
        /// <param name="selectedCharacters">素材キャラ</param>
        public static int CalcFusionGold(UserEquipCharacterDto baseCharacter, UserEquipCharacterDto[] selectedCharacters)
        {
            // Counts the processed materials. The base character's term is added only on the first
            // pass, so with no materials the result is 0.
            var firstFlg = 0;
            double needGold = 0;
            var basecoe = GetCoefficientByRarity(baseCharacter.CharacterMasterDto.Rarity); //ベースキャラに対する計数
            foreach (var selectedCharacter in selectedCharacters)
            {
                //ベースに足す際の計数
                if (firstFlg == 0)
                {
                    // Math.Log is the natural logarithm, and Max clamps it to at least 1. Levels 1
                    // and 2 therefore count as 1, and so does level 0, where Log is negative
                    // infinity.
                    needGold += basecoe * Math.Max(Math.Log(baseCharacter.Level), 1) * 2;
                }

                var coe = GetCoefficientByRarity(selectedCharacter.CharacterMasterDto.Rarity); //素材キャラに対する計数
                needGold += coe * Math.Max(Math.Log(selectedCharacter.Level), 1) * 60;
                firstFlg++;
            }

            // Example: a base coefficient of 50 at level 1 adds 100, and one material with
            // coefficient 40 at level 10 adds 40*2.3026*60 = 5526.2. Then 5626.2*1.5 = 8439.3,
            // which is truncated to 8439.
            return (int)(needGold * 1.5);
        }

        /// <summary>
        /// ラックに使用する強化素材の値段を計算します。
        /// </summary>
        public static int CalcPlusGold(UserEquipCharacterDto baseCharacter, UserEquipPlusItemDto[] selectedItems)
        {
            // An empty selection costs nothing, even though the base term would otherwise apply.
            if (!selectedItems.Any()) { return 0; }
            var baseCoefficient = GetCoefficientByRarity(baseCharacter.CharacterMasterDto.Rarity) * 2;
            var itemCoefficient = selectedItems.Sum(item => GetPlusItemCoefficient(item.PlusItemMaster.Level) * item.ItemCount * 60);
            // Example: a base coefficient of 50 gives 100, and two items at a level whose
            // coefficient is 10 add 10*2*60 = 1200, for a total of 1300. Unlike fusion, no 1.5
            // multiplier is applied.
            return baseCoefficient + itemCoefficient;
        }

        /// <summary>
        /// 進化にかかる金額を計算します。 キャラ毎のプライスがあったらそちらを優先します
        /// </summary>
        public static int CalcEvolutionGold(UserEquipCharacterDto baseCharacter, EvolutionCostPriceMasterDto costPriceMaster, EvolutionCharacterPriceMasterDto characterPriceMaster = null)
        {
            // A per-character price takes precedence, and the cost-based price is only the
            // fallback. If neither is given, the method throws, with the base character's Cost in
            // the message.
            if (characterPriceMaster == null)
            {
                if (costPriceMaster == null)
                {
                    throw new ApplicationException(string.Format("EvolutionCostPriceMasterにコスト{0}のマスタが存在しません", baseCharacter.CharacterMasterDto.Cost));
                }
                return costPriceMaster.Price;
            }
            else
            {
                return characterPriceMaster.Price;
            }
        }

        /// <summary>
        /// 輪廻にかかる金額を計算します。 キャラ毎のプライスがあったらそちらを優先します
        /// </summary>
        public static int CalcRebirthGold(UserEquipCharacterDto baseCharacter, RebirthCostPriceMasterDto costPriceMaster, RebirthCharacterPriceMasterDto characterPriceMaster = null)
        {
            // Uses the same precedence as CalcEvolutionGold: the per-character price first, then
            // the cost price, otherwise an exception.
            if (characterPriceMaster == null)
            {
                if (costPriceMaster == null)
                {
                    throw new ApplicationException(string.Format("RebirthCostPriceMasterDtoにコスト{0}のマスタが存在しません", baseCharacter.CharacterMasterDto.Cost));
                }
                return costPriceMaster.Price;
            }
            else
            {
                return characterPriceMaster.Price;
            }
        }

        /// <summary>
        /// レベルをExpから得ます
        /// </summary>
        /// <returns>レベル</returns>
        public static int CalcLevel(LevelMasterDto[] targetRarityLevelMaster, int exp)
        {
            // Picks the highest Level whose Exp threshold the given exp has reached, so row Exp
            // values act as cumulative totals. First throws InvalidOperationException when no row
            // qualifies, for example with an empty array. Example: rows (1,0), (2,100), (3,250)
            // and exp 180 give level 2.
            return targetRarityLevelMaster.Where(x => x.Exp <= exp).OrderByDescending(x => x.Level).First().Level;
        }

        /// <summary>
        /// 次のレベルになるまでに必要なEXPを取得
        /// </summary>
        /// <param name="currentExp">今のキャラに蓄積されているEXP</param>
        public static int CalcNeedExp(LevelMasterDto[] targetRarityLevelMaster, int level, int currentExp = 0)
        {
            // The next level's row is matched by its Level value, not by its position in the
            // array.
            var targetLevel = targetRarityLevelMaster.FirstOrDefault(x => x.Level == level + 1);
            if (targetLevel == null)
            {
                //すでに最高レベルに達しているのでnullの代わりに0EXP必要と返す
                return 0;
            }
            // Example: level 2, a next-row Exp of 250 and currentExp 180 give 70. With the default
            // currentExp of 0, the result is the next level's full threshold.
            return targetLevel.Exp - currentExp;
        }

        /// <summary>
        /// ステータスタイプ補正を行います
        /// </summary>
        /// <param name="status">対象のステータス</param>
        /// <param name="statusType">補正するステータスタイプ</param>
        public static CharacterStatusStruct CalcStatusByStatusType(this CharacterStatusStruct status, CharacterStatusType statusType)
        {
            var hitPoint = status.HitPoint;
            var attack = status.Attack;
            var defense = status.Defense;

            // Status types other than the three listed below leave all values unchanged.
            switch (statusType)
            {
                // Each product uses float arithmetic and is rounded up by Ceiling. For example,
                // attack 173*1.2 = 207.6 becomes 208, and HP 173*0.9 = 155.7 becomes 156.
                case CharacterStatusType.アタック:
                    //体力、防御力が1割減少し、攻撃力が2割上昇する。
                    hitPoint = (int)Math.Ceiling(hitPoint * StatusDownRateForStatusType);
                    attack = (int)Math.Ceiling(attack * StatusUpRateForStatusType);
                    defense = (int)Math.Ceiling(defense * StatusDownRateForStatusType);
                    break;
                case CharacterStatusType.ディフェンス:
                    //体力、攻撃力が1割減少し、防御力が2割上昇する。
                    hitPoint = (int)Math.Ceiling(hitPoint * StatusDownRateForStatusType);
                    attack = (int)Math.Ceiling(attack * StatusDownRateForStatusType);
                    defense = (int)Math.Ceiling(defense * StatusUpRateForStatusType);
                    break;
                case CharacterStatusType.フィジカル:
                    //体力が2割上昇し、攻撃力、防御力が1割減少する。
                    hitPoint = (int)Math.Ceiling(hitPoint * StatusUpRateForStatusType);
                    attack = (int)Math.Ceiling(attack * StatusDownRateForStatusType);
                    defense = (int)Math.Ceiling(defense * StatusDownRateForStatusType);
                    break;
            }

            // Returns a new instance and leaves the passed-in status unchanged.
            return new CharacterStatusStruct { HitPoint = hitPoint, Attack = attack, Defense = defense };
        }
    }
}
