/*
 * Request to recruit raid participants, carrying a country element, a share level and the areas to
 * include in sharing. The area array is flattened into both the log line and the token values.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 参戦者募集Parameter
    /// </summary>
    public class RaidBattleRecruitParameter : IPostParameter
    {
        /// <summary>国エレメントID</summary>
        public int CountryElementId { get; set; }

        /// <summary>シェア範囲に含める対象エリアID</summary>
        public int[] AreaIds { get; set; }

        /// <summary>シェアレベル</summary>
        public int SharedType { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For AreaIds {10, 20} this prints "AreaIds:10 20". A null array prints "AreaIds:".
            return string.Join(" ",
                                string.Format("CountryElementId:{0}", CountryElementId),
                                string.Format("AreaIds:{0}", AreaIds == null ? string.Empty : string.Join(" ", AreaIds.Select(x=>x.ToString()).ToArray())),
                                string.Format("SharedType:{0}", SharedType));
        }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // The two scalar values always come first. For example, CountryElementId 3, SharedType
            // 1 and AreaIds {10, 20} give [3, 1, 10, 20].
            List<object> properties = new List<object> { CountryElementId, SharedType };

            // A null array and an empty array both add nothing, so the two produce the same token
            // values.
            if (AreaIds != null)
            {
                // Area ids are appended in the order given, without sorting, so reordering them
                // changes the values.
                properties.AddRange(AreaIds.Cast<object>().ToList());
            }

            // The array length is 2 plus the number of areas.
            return properties.ToArray();
        }
    }
}
