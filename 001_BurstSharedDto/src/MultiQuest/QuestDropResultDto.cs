/*
 * Carries the item lists produced after a quest attempt and flattens them into one object array.
 * TokenProperties walks the four lists in a fixed order, reward, normal, rare, then luck, and
 * appends every value that each ItemDto yields from its own TokenProperties.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.MultiQuest
{
    /// <summary>
    /// クエスト挑戦後のアイテムドロップDTO
    /// </summary>
    public class QuestDropResultDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// 報酬
        /// </summary>
        public List<ItemDto> RewardItems { get; set; }
        /// <summary>
        /// 通常ドロップ品
        /// </summary>
        public List<ItemDto> NormalDropItems { get; set; }
        /// <summary>
        /// レアドロップ品
        /// </summary>
        public List<ItemDto> RareDropItems { get; set; }
        /// <summary>
        /// 運命ドロップ品
        /// </summary>
        public List<ItemDto> LuckDropItems { get; set; }

        public object[] TokenProperties()
        {
            List<object> parameters = new List<object>();

            // A null list is skipped outright and nothing separates one list from the next, so if
            // RewardItems is null and NormalDropItems holds two items, the array starts with the
            // first normal item's values.
            if (RewardItems != null)
            {
                parameters.AddRange(RewardItems.SelectMany(x => x.TokenProperties()).ToArray());
            }

            if (NormalDropItems != null)
            {
                parameters.AddRange(NormalDropItems.SelectMany(x => x.TokenProperties()).ToArray());
            }

            if (RareDropItems != null)
            {
                parameters.AddRange(RareDropItems.SelectMany(x => x.TokenProperties()).ToArray());
            }

            if (LuckDropItems != null)
            {
                parameters.AddRange(LuckDropItems.SelectMany(x => x.TokenProperties()).ToArray());
            }

            return parameters.ToArray();
        }
    }
}
