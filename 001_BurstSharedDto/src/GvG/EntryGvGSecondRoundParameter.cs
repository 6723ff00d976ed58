/*
 * Holds the GvG id, chosen deck and chosen helper for a second-round entry, with a readable dump
 * in ToString and the same three values from TokenProperties.
 */
using System.Linq;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.GvG
{
	public class EntryGvGSecondRoundParameter : IPostParameter
	{
		/// <summary>
		/// GvGのID
		/// </summary>
		public int GvGId { get; set; }

		/// <summary>
		/// 選択したデッキの番号
		/// </summary>
		public int SelectedDeckId { get; set; }

		public QuestHelperDto SelectedHelperDto { get; set; }

		public override string ToString()
		{
			// Joins the banner lines and labelled values with single spaces into one line; a null
			// helper prints as nothing after its label.
			return string.Join(" ", new[]
			{
				"########### EntryGvGSecondRoundParameter Start ###########",
				$"GvGId:{GvGId}",
				$"SelectedDeckId:{SelectedDeckId}",
				$"SelectedHelperDto:{SelectedHelperDto}",
				"########### EntryGvGSecondRoundParameter End ###########",
			});
		}

		public object[] TokenProperties()
		{
			return new object[]
			{
				GvGId,
				SelectedDeckId,
				SelectedHelperDto
			};
		}
	}
}
