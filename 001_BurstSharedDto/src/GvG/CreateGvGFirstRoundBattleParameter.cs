using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// GVG1試合目
	/// </summary>
	public class CreateGvGFirstRoundBattleParameter : IPostParameter
	{
		/// <summary>
		/// 部屋のID
		/// </summary>
		public long RoomId { get; set; }

		/// <summary>
		/// 部屋の作成者のユーザーID
		/// </summary>
		public int HostUserId { get; set; }

		/// <summary>
		/// GvGテーブルのId
		/// </summary>
		public int GvGId { get; set; }

		/// <summary>
		/// ステージのID
		/// </summary>
		public int StageId { get; set; }

		/// <summary>
		/// エリアのID
		/// </summary>
		public int AreaId { get; set; }

		/// <summary>
		/// 使用するデッキの番号
		/// </summary>
		public int DeckId { get; set; }

		/// <summary>
		/// 派遣する助っ人の情報
		/// </summary>
		public QuestHelperDto Helper { get; set; }

		/// <summary>
		/// Tokens follow this list's order, which is the identity of the room, the host and the
		/// battle setup, ending with the helper object.
		/// </summary>
		public object[] TokenProperties()
		{
			return new object[]
			{
				RoomId,
				HostUserId,
				StageId,
				AreaId,
				DeckId,
				Helper,
			};
		}
	}
}
