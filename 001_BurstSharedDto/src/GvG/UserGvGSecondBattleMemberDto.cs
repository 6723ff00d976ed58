/*
 * Holds one user's second-round totals within a match: HP, maximum HP, attack and defense, loss
 * flag and count, along with the user's character rows. ToString gives one log line.
 * UserGvGSecondRoundDto sorts and joins these lines into its token values.
 */
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 2回戦バトルメンバー情報
    /// </summary>
    public class UserGvGSecondBattleMemberDto
    {
        public long SecondMatchingId { get; set; }
        public long TeamId { get; set; }
        public int Uid { get; set; }
        public int TotalHitPoint { get; set; }
        public int TotalMaxHitPoint { get; set; }
        public int TotalAttack { get; set; }
        public int TotalDefense { get; set; }
        public bool IsLose { get; set; }
        public int LoseCount { get; set; }

        /// <summary>
        /// The character rows for this user, each printed through its own ToString.
        /// </summary>
        public UserGvGSecondBattleCharacterDto[] SecondBattleCharacterDtos { get; set; }

        public override string ToString()
        {
            // Characters are sorted by DeckPositionId, which orders them by the enum's underlying
            // value. Each one gets the prefix "[SecondBattleCharacterDtos]-". A null or empty
            // array gives an empty section.
            var secondBattleCharacterDtosStr = SecondBattleCharacterDtos == null || !SecondBattleCharacterDtos.Any() ? string.Empty : string.Join(" ",
                SecondBattleCharacterDtos.OrderBy(x => x.DeckPositionId).Select(x => "[SecondBattleCharacterDtos]-" + x));

            // The character section comes last, after the totals and loss fields, so the order of
            // fields in the line stays fixed.
            return string.Join(" ",
                "########### UserGvGSecondBattleMemberDto Start ###########",
                string.Format("SecondMatchingId:{0}", SecondMatchingId),
                string.Format("TeamId:{0}", TeamId),
                string.Format("Uid:{0}", Uid),
                string.Format("TotalHitPoint:{0}", TotalHitPoint),
                string.Format("TotalMaxHitPoint:{0}", TotalMaxHitPoint),
                string.Format("TotalAttack:{0}", TotalAttack),
                string.Format("TotalDefense:{0}", TotalDefense),
                string.Format("IsLose:{0}", IsLose),
                string.Format("LoseCount:{0}", LoseCount),
                string.Format("secondBattleCharacterDtos:{0}", secondBattleCharacterDtosStr),
                "########### UserGvGSecondBattleMemberDto End ###########"
            );
        }
    }
}
