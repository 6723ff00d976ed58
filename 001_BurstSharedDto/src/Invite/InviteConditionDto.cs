/*
 * Describes one invite condition with its category, texts and rewards, and flattens the rewards
 * into its value array.
 */
using static Burst.Shared.Common.AppCode;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Invite
{
	/// <summary>
	/// リスト条件の達成状況
	/// </summary>
	public class InviteConditionDto : IApiResultDto
	{
		/// <summary>
		/// リスト条件ID
		/// </summary>
		public int ConditionId { get; set; }

		/// <summary>
		/// 大分類
		/// </summary>
		public InviteConditionCategory Category { get; set; }

		/// <summary>
		/// 条件の説明
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// 短い条件の説明
		/// </summary>
		public string ShortDescription { get; set; }

		/// <summary>
		/// 報酬一覧
		/// </summary>
		public InviteRewardDto[] Rewards { get; set; }

		public string RewardDescription { get; set; }

		public override string ToString()
		{
			return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
		}
		public object[] TokenProperties()
		{
			// Category is boxed as the enum, so ToString writes the enum's own text and not a
			// number.
			var list = new List<object>()
			{
				ConditionId,
				Category,
				Description,
				ShortDescription,
			};
			if (Rewards != null && Rewards.Any())
			{
				// Rewards are sorted by Id and each adds its five values, so a condition with two
				// rewards yields 4 + 10 = 14 elements; with no rewards it yields the first four.
				list.AddRange(Rewards.OrderBy(x => x.Id).SelectMany(x => x.TokenProperties()));
			}
			return list.ToArray();
		}
	}
}
