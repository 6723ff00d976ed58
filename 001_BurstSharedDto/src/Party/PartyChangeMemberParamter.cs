/*
 * Request for replacing a deck's members, together with the PartyMember entry type it holds. Both
 * ToString and TokenProperties render the members through PartyMember.ToString, so each member's
 * banner text is what ends up in the third token.
 */
using static Burst.Shared.Common.AppCode;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class PartyChangeMemberParamter : IPostParameter
    {
        public int DeckId { get; set; }
        public long LeaderEquipId { get; set; }
        public PartyMember[] PartyMembers { get; set; }

        public override string ToString()
        {
            string s = this.PartyMembers == null ? string.Empty :
              string.Join(" ", this.PartyMembers.Select(x => "[PartyMember] " + x.ToString()).ToArray());
            return string.Join(" ", "########### PartyChangeMemberParamter Start ###########",
              string.Format("DeckPosition:{0}", DeckId),
              string.Format("EquipCharacterId:{0}", LeaderEquipId),
              string.Format("[PartyMembers]:{0}", s),
              "########### PartyChangeMemberParamter End ###########");
        }

        public object[] TokenProperties()
        {
            // Members keep their given order and are not sorted, and all of them become one string
            // token; a null array gives an empty string rather than a missing token.
            string s = this.PartyMembers == null ? string.Empty :
              string.Join(" ", this.PartyMembers.Select(x => "[PartyMember] " + x.ToString()).ToArray());
            return new object[]
      {
        DeckId,
        LeaderEquipId,
        s
      };
        }
    }

    /// <summary>
    /// One member entry that pairs a DeckPosition value with an equipped character ID; it has no
    /// TokenProperties of its own.
    /// </summary>
    public class PartyMember
    {
        public DeckPosition DeckPosition { get; set; }

        public long EquipCharacterId { get; set; }

        public override string ToString()
        {
            return string.Join(" ", "########### PartyMember Start ###########",
              string.Format("DeckPosition:{0}", DeckPosition),
              string.Format("EquipCharacterId:{0}", EquipCharacterId),
              "########### PartyMember End ###########");
        }
    }
}
