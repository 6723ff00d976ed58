/*
 * Describes a user's raid battle: its identifiers, time limit, clear and retire dates, master
 * quest data, members, quest rewards and enemy hit points. ToString renders all of it as one
 * labeled line wrapped in banners, and it expands each member so the line reads the same however
 * the member array is ordered.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.Raid
{
	public class UserRaidBattleDto
	{
		public long RaidId { get; set; }
		public int HostUid { get; set; }
		public int StageId { get; set; }
		public int TypeId { get; set; }
		public int AreaId { get; set; }
		public DateTime TimeLimit { get; set; }
		public DateTime? ClearDate { get; set; }
		public DateTime? RetireDate { get; set; }
		public RaidQuestMasterDto RaidMasterDto { get; set; }
		public UserRaidBattleMemberDto[] BattleMemberDtos { get; set; }
		public ItemDto QuestExp { get; set; }
		public ItemDto QuestGold { get; set; }
		public int MaxEnemyHp { get; set; }
		public int CurrentEnemyHp { get; set; }

		public override string ToString()
		{
			// A null member array and an empty one both give an empty string. Otherwise members
			// are sorted by JoinUid, and each is prefixed with "[BattleMemberDtos]-" before its
			// own text.
			string stringBattleMemberDtos = BattleMemberDtos != null && BattleMemberDtos.Any() ? string.Join(" ", BattleMemberDtos.OrderBy(x => x.JoinUid).Select(x => "[BattleMemberDtos]-" + x.ToString()).ToArray()) : string.Empty;

			// Dates are written as raw Ticks rather than formatted text. A missing ClearDate or
			// RetireDate prints as 0, the same value that DateTime.MinValue would produce.
			return string.Join(" ", new string[] {
				"########### UserRaidBattleDto Start ###########",
				string.Format("RaidId:{0}", RaidId),
				string.Format("HostUid:{0}", HostUid),
				string.Format("StageId:{0}", StageId),
				string.Format("TypeId:{0}", TypeId),
				string.Format("AreaId:{0}", AreaId),
				string.Format("TimeLimit:{0}", TimeLimit.Ticks),
				string.Format("ClearDate:{0}", ClearDate.HasValue ? ClearDate.Value.Ticks : 0),
				string.Format("RetireDate:{0}", RetireDate.HasValue ? RetireDate.Value.Ticks : 0),
				string.Format("RaidMasterDto:{0}", RaidMasterDto),
				string.Format("BattleMemberDtos:{0}", stringBattleMemberDtos),
				string.Format("QuestExp:{0}", QuestExp),
				string.Format("QuestGold:{0}", QuestGold),
				string.Format("MaxEnemyHp:{0}", MaxEnemyHp),
				string.Format("CurrentEnemyHp:{0}", CurrentEnemyHp),
				"########### UserRaidBattleDto End ###########"
			});
		}
	}
}
