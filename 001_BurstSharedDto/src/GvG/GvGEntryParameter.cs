namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// 反省の間エントリーパラメーター
	/// </summary>
	public class GvGEntryParameter : IPostParameter
	{
		/// <summary>
		/// 反省の間ID
		/// </summary>
		public int GvGId { get; set; }
		/// <summary>
		/// 聖域の種類
		/// </summary>
		public int SanctuaryType { get; set; }
		/// <summary>
		/// Two integer tokens: the GvG id and the sanctuary type.
		/// </summary>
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
