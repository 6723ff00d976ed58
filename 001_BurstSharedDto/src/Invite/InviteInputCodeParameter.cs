/*
 * Carries the invite code for a post request; its only token is InviteCode, so ToString gives just
 * that number, e.g. 1234 gives "1234".
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Invite
{
    public class InviteInputCodeParameter : IPostParameter
    {
        public int InviteCode { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            collection.Add(this.InviteCode);
            return collection.ToArray();
        }
    }
}
