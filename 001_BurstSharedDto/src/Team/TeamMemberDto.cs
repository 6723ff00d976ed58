/*
 * Describes one team member: identity, rank, master flag, join date, leader character, total
 * stats, last login and arena league. TokenProperties returns eleven values, with JoinedDate as
 * ticks and the leader character as one object. TeamDto and RecruitmentBoardDto sort members and
 * append these tokens.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.Team
{
	public class TeamMemberDto :IApiResultDto
	{
		public int Uid { get; set; }

		public int Rank { get; set; }

		public string Nickname { get; set; }

		public bool IsMaster { get; set; }

        public DateTime JoinedDate { get; set; }

        public UserEquipCharacterDto LeaderCharacter { get; set; }

        public int TotalHp { get; set; }

        public int TotalAttack { get; set; }

        public int TotalDefense { get; set; }

        public string LastLogin { get; set; }

        /// <summary>
        /// 最高到達リーグ
        /// </summary>
        public string ArenaRankName { get; set; }

		public override string ToString()
		{
            // A null Nickname, LeaderCharacter, LastLogin or ArenaRankName is dropped, so the
            // output can have fewer than eleven parts.
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}

        public object[] TokenProperties()
        {
            return new object[]
            {
				this.Uid,
				this.Rank,
				this.Nickname,
				this.IsMaster,
                this.JoinedDate.Ticks,
                this.LeaderCharacter,

                this.TotalHp,
                this.TotalAttack,
                this.TotalDefense,
                this.LastLogin,
                this.ArenaRankName,
            };
        }
	}
}
