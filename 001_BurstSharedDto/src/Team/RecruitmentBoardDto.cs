/*
 * Describes one team listing on the recruitment board. TokenProperties puts the five scalar values
 * first, then each member's tokens sorted by Uid, so the output does not depend on the array
 * order. ToString joins the non-null tokens with spaces, which drops a null Name or Message
 * entirely.
 */
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class RecruitmentBoardDto : IApiResultDto
	{
		public long TeamId { get; set; }

		public string Name { get; set; }

        public TeamMemberDto[] TeamMembers { get; set; }

        /// <summary>
        /// 現在の人数
        /// </summary>
		public int MemberCount { get; set; }

        /// <summary>
        /// 平均ランク
        /// </summary>
		public int AverageRank { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
		public string Message { get; set; }

		public override string ToString()
		{
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}

        public object[] TokenProperties()
        {
            var list = new List<object>
			{
                this.TeamId,
                this.Name,
                this.MemberCount,
                this.AverageRank,
                this.Message,
			};

            // A null or empty TeamMembers adds nothing to the header tokens.
            if (this.TeamMembers != null && this.TeamMembers.Any())
            {
                list.AddRange(
                    this.TeamMembers
                        .OrderBy(x => x.Uid)
                        .SelectMany(x => x.TokenProperties())
                        .ToList()
                );
            }

            return list.ToArray();
        }
	}
}
