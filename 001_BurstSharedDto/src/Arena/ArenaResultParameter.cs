/*
 * A posted arena battle result whose TokenProperties yields one flat sequence: BattleId, IsWon and
 * IsRetired, then each player's own tokens, then each enemy's.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;

namespace Burst.Shared.Dto.Arena
{
    public class ArenaResultParameter : IPostParameter
    {
        public long BattleId { get; set; }

        public bool IsWon { get; set; }

        public bool IsRetired { get; set; }

        public BattleResultCharacter[] Players { get; set; }

        public BattleResultCharacter[] Enemies { get; set; }

        public object[] TokenProperties()
        {
            var tokenList = new List<object>()
                {
                    BattleId, IsWon, IsRetired
                };

            if (Players != null)
            {
                // Sorting by DeckPosition fixes the order whatever order the array arrives in, and
                // SelectMany splices each character's tokens in without separators; a null array
                // adds nothing.
                tokenList.AddRange(Players.OrderBy(x => x.DeckPosition).SelectMany(x => x.TokenProperties()).ToList());
            }

            if (Enemies != null)
            {
                tokenList.AddRange(Enemies.OrderBy(x => x.DeckPosition).SelectMany(x => x.TokenProperties()).ToList());
            }

            return tokenList.ToArray();
        }
    }
}
