using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.GvG
{
	/// <summary>
	/// Data for the GvG top screen, covering the current, previous and next event. The TeamGvG
	/// entries are null while no GvG is being held, so readers must check for null.
	/// </summary>
	public class GvGTopDto
	{
		/// <summary>
		/// GvGステータス
		/// </summary>
		public GvGStatus GvGStatus { get; set; }

		/// <summary>
		/// 現在のGvG情報
		/// </summary>
		public GvGMasterDto GvGMasterDto { get; set; }

		/// <summary>
		/// 現在のTeamGvG情報(GvGノット中はnull)
		/// </summary>
		public TeamGvGDto TeamGvGDto { get; set; }

		/// <summary>
		/// 前回GvG情報
		/// </summary>
		public GvGMasterDto PreviousGvGMasterDto { get; set; }

		/// <summary>
		/// 前回TeamGvG情報(GvGノット中はnull)
		/// </summary>
		public TeamGvGDto PreviousTeamGvGDto { get; set; }

		/// <summary>
		/// 前回のGvG一次戦マスタ情報
		/// </summary>
		public GvGFirstStageMasterDto PreviousGvGFirstStageMasterDto { get; set; }

		/// <summary>
		/// 前回のGvG二次戦チーム情報
		/// </summary>
		public GvGTeamInfoDto[] GvGTeamInfoDtos { get; set; }

        /// <summary>
        /// 次回のGvG情報
        /// </summary>
        public GvGMasterDto NextGvGMasterDto { get; set; }
        
        /// <summary>
		/// 現在のGvG開催中は現在のGvGファーストステージマスタ情報。
		/// GvGノット中は次回GvG開催日のGvGファーストステージマスタ情報。
		/// </summary>
		public GvGFirstStageMasterDto[] GvGFirstStageMasterDtos { get; set; }
	}
}
