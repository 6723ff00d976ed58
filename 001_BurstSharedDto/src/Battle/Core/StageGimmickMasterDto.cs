/*
 * Describes one stage gimmick: its category, effect type, how many times it fires, its name and
 * slice title, a double effect value, which deck positions it applies to and as what kind of
 * member, and its effect rows. ToString flattens this onto one debug line, sorting the
 * per-position entries by position.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>ステージギミックマスター</summary>
    public class StageGimmickMasterDto
    {
        /// <summary>ID</summary>
        public int Id { get; set; }

        /// <summary>ギミック種別</summary>
        public StageGimmickCategory GimmickCategory { get; set; }

        /// <summary>ギミック効果種別</summary>
        public StageGimmickEffectType GimmickEffectType { get; set; }

        /// <summary>発動回数</summary>
        public int ExecutionCount { get; set; }

        /// <summary>ギミック名</summary>
        public string Name { get; set; }

        /// <summary>スライスタイトル</summary>
        public string SliceTitle { get; set; }

        /// <summary>効果値1</summary>
        public double EffectValue1 { get; set; }

        /// <summary>ギミック適用メンバー</summary>
        public Dictionary<DeckPosition, StageGimmickMemberType> MemberTypes { get; set; }

        /// <summary>ステージギミック効果マスター群</summary>
        public StageGimmickEffectMasterDto[] StageGimmickEffectMasters { get; set; }

        /// <summary>
        /// String変換(デバッグ用)
        /// </summary>
        /// <returns>String変換したデータモデル</returns>
        public override string ToString()
        {
            // A null map becomes an empty string. Otherwise the entries are sorted by position,
            // and the key and value numbers are joined with no separator between them. For
            // example, key value 3 with Master (2) prints as "[MemberTypes] 32".
            var cMemberTypes = MemberTypes == null ? string.Empty :
                string.Join(" ",
                MemberTypes.OrderBy(x => x.Key).Select(x => "[MemberTypes] " + (int)x.Key + (int)x.Value).ToArray()
                );
            // Effect masters are printed in array order without sorting, each through its own
            // ToString.
            var cEffectMasters = StageGimmickEffectMasters == null ? string.Empty :
                string.Join(" ",
                StageGimmickEffectMasters.Select(x => "[StageGimmickEffectMasters] " + x).ToArray()
                );

            // EffectValue1 is printed cast to int, which truncates toward zero, so 1.5 prints as 1
            // and -1.5 as -1. Name and SliceTitle are not printed.
            return string.Join(" ",
                "########### StageGimmickMasterDto Start ###########",
                $"Id:{Id}",
                $"GimmickCategory:{(int)GimmickCategory}",
                $"GimmickEffectType:{(int)GimmickEffectType}",
                $"ExecutionCount:{ExecutionCount}",
                $"MemberTypes:{cMemberTypes}",
                $"EffectValue1:{(int)EffectValue1}",
                $"StageGimmickEffectMasters:{" " + cEffectMasters}",
                "########### StageGimmickMasterDto End ###########"
            );
        }
    }
}
