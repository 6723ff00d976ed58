namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// GvG本戦（聖獣戦）ランキング取得パラメーター
	/// </summary>
	public class GvGSecondRoundRankingParameter : IPostParameter
	{
		/// <summary>
		/// GvG開催ID
		/// </summary>
		public int GvGId { get; set; }
		/// <summary>
		/// 聖域の種類
		/// </summary>
		public int SanctuaryType { get; set; }

		public object[] TokenProperties()
		{
			return new object[]
			{
				GvGId,
				SanctuaryType,
			};
		}
	}
}
