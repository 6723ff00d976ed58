namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// 反省の間 2回目エントリーの結果
	/// </summary>
	public class EntryGvGSecondRoundResultDto : IApiResultDto
	{
		/// <summary>
		/// GvGの期限が切れたかどうか
		/// </summary>
		public bool IsTimeUp { get; set; }

		/// <summary>
		/// エラーメッセージ
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Only IsTimeUp is a token; ErrorMessage is not part of it.
		/// </summary>
		public object[] TokenProperties()
		{
			return new object[]
			{
				IsTimeUp,
			};
		}
	}
}
