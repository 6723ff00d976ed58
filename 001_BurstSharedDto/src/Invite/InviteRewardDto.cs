using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Invite
{
	/// <summary>
	/// リストの報酬
	/// </summary>
	public class InviteRewardDto : IApiResultDto
	{
		/// <summary>
		/// ID
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// 報酬の種類
		/// </summary>
		public EquipCategory EquipCategory { get; set; }

		/// <summary>
		/// 報酬に対応するID
		/// </summary>
		public int EquipId { get; set; }

		/// <summary>
		/// 報酬名
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// アイテム数
		/// </summary>
		public int ItemCount { get; set; }

		/// <summary>
		/// Same space-joined, null-skipping format as the other DTOs; a null Name is omitted.
		/// </summary>
		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		/// <summary>
		/// Five tokens in declaration order; the enum EquipCategory is stored boxed and prints as
		/// its name through ToString.
		/// </summary>
		public object[] TokenProperties()
		{
			var item = new List<object>
			{
				Id,
				EquipCategory,
				EquipId,
				Name,
				ItemCount
			};
			return item.ToArray();
		}
	}
}
