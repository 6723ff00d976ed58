namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// GvGチームランキング取得パラメーター
	/// </summary>
	public class GvGRankingParameter : IPostParameter
	{
		/// <summary>
		/// GvG開催ID
		/// </summary>
		public int GvGId { get; set; }
		/// <summary>
		/// ランキングの種類：予選の一覧はGvGFirstRankingType、総合はRankingType.Secondの値
		/// </summary>
		public int action { get; set; }

		public object[] TokenProperties()
		{
			return new object[]
			{
				GvGId,
				action,
			};
		}
	}

	/// <summary>
	/// GvGFirstRankingTypeの一覧と並んで送るランキングの種類
	/// </summary>
	public enum RankingType
	{
		/// <summary>
		/// 本戦を終えた総合ランキング。予選の一覧の値（0～2）と重ならない値
		/// </summary>
		Second = 3,
	}
}
