/*
 * Turns the invite query result into tokens: the two flags first, then each campaign sorted by Id
 * and expanded through InviteDto.TokenProperties, which in turn pulls in that campaign's
 * conditions and users.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Invite
{
    public class InviteGetResult : IApiResultDto
    {
        public bool IsOpen { get; set; }

        public bool AlreadyInputed { get; set; }

        public InviteDto[] Campaigns { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            collection.Add(this.IsOpen);
            collection.Add(this.AlreadyInputed);
            // A null or empty Campaigns array leaves only the two flags, so ToString gives text
            // such as "True False".
            if (this.Campaigns != null && this.Campaigns.Any())
            {
                collection.AddRange(this.Campaigns.OrderBy(x => x.Id).SelectMany(x => x.TokenProperties()).ToList());
            }
            return collection.ToArray();
        }
    }
}
