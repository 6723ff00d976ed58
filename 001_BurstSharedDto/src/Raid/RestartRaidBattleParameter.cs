/*
 * Holds the raid and stage identifiers plus a continuation flag for restarting a raid battle.
 * ToString gives one labeled line wrapped in banners, and TokenProperties returns the same five
 * values unlabeled and in the same order.
 */
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
	public class RestartRaidBattleParameter : IPostParameter
	{
		public long RaidId { get; set; }
		public int StageId { get; set; }
		public int TypeId { get; set; }
		public int AreaId { get; set; }
		public bool IsContinued { get; set; }

		public override string ToString()
		{
			return string.Join(" ", new string[] {
				"########### RestartRaidBattleParameter Start ###########",
				string.Format("RaidId:{0}", RaidId),
				string.Format("StageId:{0}", StageId),
				string.Format("TypeId:{0}", TypeId),
				string.Format("AreaId:{0}", AreaId),
				string.Format("IsContinued:{0}", IsContinued),
				"########### RestartRaidBattleParameter End ###########"
			});
		}

		public object[] TokenProperties()
		{
			return new object[] { RaidId, StageId, TypeId, AreaId, IsContinued };
		}
	}
}
