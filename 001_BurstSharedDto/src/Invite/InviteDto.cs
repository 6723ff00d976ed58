/*
 * Flattens an invite campaign, its conditions and its invited users into one ordered token array,
 * and ToString joins the non-null tokens with single spaces. Child arrays are sorted before they
 * are expanded, so the tokens do not depend on the order the arrays arrive in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Invite
{
    public class InviteDto : IApiResultDto
    {
        public int Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int MaxInviteCount { get; set; }

        public InviteConditionDto[] Conditions { get; set; }

        /// <summary>
        /// 招待されたユーザーデータ
        /// </summary>
        public UserInviteDto[] InvitedUsers { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// Dates are added as Ticks, a plain number, so the text does not depend on date
        /// formatting. A null or empty child array adds nothing.
        /// </summary>
        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            collection.Add(this.Id);
            collection.Add(this.StartDate.Ticks);
            collection.Add(this.EndDate.Ticks);
            collection.Add(this.MaxInviteCount);
            if (this.Conditions != null && this.Conditions.Any())
            {
                collection.AddRange(this.Conditions.OrderBy(x => x.ConditionId).SelectMany(x => x.TokenProperties()).ToList());
            }
            if (this.InvitedUsers != null && this.InvitedUsers.Any())
            {
                collection.AddRange(this.InvitedUsers.OrderBy(x => x.Uid).SelectMany(x => x.TokenProperties()).ToList());
            }
            return collection.ToArray();
        }
    }
}
