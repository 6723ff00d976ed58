/*
 * Request for moving the leader within a deck. ToString gives a labelled banner for logs, while
 * TokenProperties returns the three IDs as raw values in the fixed order DeckId,
 * CurrentPositionId, NextPositionId.
 */
using static Burst.Shared.Common.AppCode;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// パーティのリーダーを変更する際のリクエストデータ
    /// </summary>
    public class PartyChangeLeaderParamter : IPostParameter
    {
        /// <summary>
        /// 現在のデッキID
        /// </summary>
        public int DeckId { get; set; }

        /// <summary>
        /// 現在のリーダーID
        /// </summary>
        public int CurrentPositionId { get; set; }

        /// <summary>
        /// 変更後のリーダーID
        /// </summary>
        public int NextPositionId { get; set; }

        public override string ToString()
        {
            return string.Join(" ", "########### PartyChangeLeaderParamter Start ###########",
              string.Format("DeckId:{0}", DeckId),
              string.Format("CurrentPositionId:{0}", CurrentPositionId),
              string.Format("NextPositionId:{0}", NextPositionId),
              "########### PartyChangeLeaderParamter End ###########");
        }
        /// <summary>
        /// DeckId 1, CurrentPositionId 2 and NextPositionId 3 yield {1, 2, 3}; changing the order
        /// of entries changes the result.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[]
      {
        DeckId,
        CurrentPositionId,
        NextPositionId
      };
        }
    }
}
