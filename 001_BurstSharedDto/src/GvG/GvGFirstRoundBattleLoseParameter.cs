/*
 * Sends only the stored first-battle record id for a first-round loss, both as a labelled string
 * and as a one-element value array.
 */
using System.Linq;

namespace Burst.Shared.Dto.GvG
{
	public class GvGFirstRoundBattleLoseParameter : IPostParameter
	{
		/// <summary>
		/// DBに保存してある、勝利時の保存されているレコードID
		/// </summary>
		public long FirstBattleId { get; set; }

		public override string ToString()
		{
			return string.Join(" ", new[]
			{
				$"FirstBattleId:{FirstBattleId}",
			});
		}

		public object[] TokenProperties()
		{
			return new object[]
			{
				FirstBattleId
			};
		}
	}
}
