/*
 * Describes one team candidate, including a request date and a leader character id.
 * TokenProperties lists six values with the date as ticks, and RecruitmentBoardGetResult sorts
 * candidates by Uid before appending these tokens.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class CandidateDto : IApiResultDto
	{
        public int Uid { get; set; }

        public int Rank { get; set; }

        public string Nickname { get; set; }

        /// <summary>
        /// 最高到達リーグ
        /// </summary>
        public string ArenaRankName { get; set; }

        public DateTime RequestDate { get; set; }

        public int LeaderCharacterId { get; set; }

		public override string ToString()
		{
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}

        public object[] TokenProperties()
        {
            var list = new System.Collections.Generic.List<object>
            {
                this.Uid,
                this.Rank,
                this.Nickname,
                this.ArenaRankName,
                this.RequestDate.Ticks,
                this.LeaderCharacterId,
            };

            return list.ToArray();
        }
	}
}
