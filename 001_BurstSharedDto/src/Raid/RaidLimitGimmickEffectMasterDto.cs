/*
 * Holds one master row that links a gimmick category and effect type to a detail id and an effect
 * id. ToString renders the row as one space-joined line between start and end banner markers.
 */
using Burst.Shared.Dto.Battle.Const;
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
	public class RaidLimitGimmickEffectMasterDto
	{
		public int GimmickCategory { get; set; }
		public int GimmickEffectType { get; set; }
		public int DetailId { get; set; }
		public int EffectId { get; set; }

		public override string ToString()
		{
			return string.Join(" ", new string[] {
				"########### RaidLimitGimmickEffectMasterDto Start ###########",
				string.Format("GimmickCategory:{0}", GimmickCategory),
				string.Format("GimmickEffectType:{0}", GimmickEffectType),
				string.Format("DetailId:{0}", DetailId),
				string.Format("EffectId:{0}", EffectId),
				"########### RaidLimitGimmickEffectMasterDto End ###########"
			});
		}

	}
}
