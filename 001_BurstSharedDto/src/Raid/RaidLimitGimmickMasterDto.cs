/*
 * Master data for a raid limit gimmick. It holds its category, effect type, the slide titles and
 * effect value and turns for LIMIT and the super raid limit, plus the effect entries. ToString
 * flattens all of this, including each effect's own text, into one log line.
 */
using Burst.Shared.Dto.Battle.Const;
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドリミットギミックDto
    /// </summary>
    public class RaidLimitGimmickMasterDto
    {
        /// <summary>ID</summary> 
        public int Id { get; set; }

        /// <summary>ギミック区分</summary> 
        public BattleConstBase.RaidLimitGimmickCategory GimmickCategory { get; set; }

        /// <summary>ギミック効果発揮タイプ</summary> 
        public BattleConstBase.RaidLimitGimmickEffectType GimmickEffectType { get; set; }

        /// <summary>LIMITスライド名</summary> 
        public string LimitAttackSliceTitle { get; set; }

        /// <summary>真レイドリミットスライド名</summary> 
        public string SuperLimitAttackSliceTitle { get; set; }

        /// <summary>名前</summary> 
        public string Name { get; set; }

        /// <summary>LIMIT効果値</summary> 
        public int LimitAttackEffectValue { get; set; }

        /// <summary>LIMIT効果ターン</summary> 
        public int LimitAttackEffectTurn { get; set; }

        /// <summary>真レイドリミット効果値</summary> 
        public int SuperLimitAttackEffectValue { get; set; }

        /// <summary>真レイドリミット効果ターン</summary> 
        public int SuperLimitAttackEffectTurn { get; set; }

        /// <summary>レイドリミットギミック効果情報</summary>
        public RaidLimitGimmickEffectMasterDto[] EffectMasters { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each effect's text gets a "[EffectMasters] " prefix, and the results are joined by
            // spaces. For two effects A and B this gives "[EffectMasters] A [EffectMasters] B". A
            // null array gives an empty string, and an empty array also yields an empty string.
            string effectMasterMoji = EffectMasters == null ? string.Empty : string.Join(" ",
                EffectMasters.Select(x => "[EffectMasters] " + x.ToString()).ToArray());

            // Both enums are cast to int, so numbers are printed. Name is not printed. The extra
            // space before effectMasterMoji gives "EffectMasters:" followed by a space, then the
            // effect text. With no effects, the line ends at "EffectMasters: " followed by the end
            // marker.
            return string.Join(" ",
                                "########### RaidLimitGimmickMasterDto Start ###########",
                                string.Format("Id:{0}", Id),
                                string.Format("GimmickCategory:{0}", (int)GimmickCategory),
                                string.Format("GimmickEffectType:{0}", (int)GimmickEffectType),
                                string.Format("LimitAttackSliceTitle:{0}", LimitAttackSliceTitle),
                                string.Format("SuperLimitAttackSliceTitle:{0}", SuperLimitAttackSliceTitle),
                                string.Format("LimitAttackEffectValue:{0}", LimitAttackEffectValue),
                                string.Format("LimitAttackEffectTurn:{0}", LimitAttackEffectTurn),
                                string.Format("SuperLimitAttackEffectValue:{0}", SuperLimitAttackEffectValue),
                                string.Format("SuperLimitAttackEffectTurn:{0}", SuperLimitAttackEffectTurn),
                                string.Format("EffectMasters:{0}", " " + effectMasterMoji),
                                "########### RaidLimitGimmickMasterDto End ###########"
                                );
        }
    }
}
