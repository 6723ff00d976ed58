/*
 * The API result for a user's first-round screen. It carries second-round entry status and dates,
 * a recovery name notice, the stage master, the team, every battle, helper history and flexible
 * settings, plus the error fields of IApiResultDto. TokenProperties turns this into an ordered
 * array of values for the authorization token. Collections are flattened to sorted strings, so
 * identical content gives identical values.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// ユーザーのGvG1回戦情報
    /// </summary>
    public class UserGvGFirstRoundDto : IApiResultDto
    {
        /// <summary>
        /// 2回戦に参加予定かどうか
        /// </summary>
        public bool IsSecondBattleEntry { get; set; }
        /// <summary>
        /// 2回戦エントリー締め切り日時
        /// </summary>
        public System.DateTime? SecondRoundEntryEndDate { get; set; }
        /// <summary>
        /// 2回戦開始日時
        /// </summary>
        public System.DateTime? SecondRoundStartDate { get; set; }
        /// <summary>
        /// このバトル開始時に回復申請名が変わりましたの通知
        /// </summary>
        public string NoticeRecoveryName { get; set; }

        /// <summary>
        /// GvGの1回戦ステージマスターデータ
        /// </summary>
        public GvGFirstStageMasterDto GvGFirstMasterDto { get; set; }
        /// <summary>
        /// GvG用のチーム情報
        /// </summary>
        public TeamGvGDto TeamGvGDto { get; set; }
        /// <summary>
        /// 各チームでのGvGのバトル情報
        /// </summary>
        public UserGvGFirstBattleDto[] TeamGvGBattleDtos { get; set; }
        /// <summary>
        /// 自身が助っ人したことがあるかどうかの情報
        /// </summary>
        public QuestHelperDto[] HelperDtos { get; set; }
        /// <summary>
        /// フレキシブルアプリケーション定数
        /// </summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        #region IApiResultDto

        /// <summary>
        /// エラーコード
        /// </summary>
        public BattleApiErrorCode ErrorCode { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 情報を暗号化を行う際にAuthorizationTokenに取り込むパラメーターを記載する
        /// 並び順が異なると署名の検証ができない
        /// </summary>
        public object[] TokenProperties()
        {
            // Battles are sorted by FirstBattleId and joined without a prefix. A null array gives
            // an empty string, and so does an empty array, because Join over nothing yields "".
            // Each battle string nests its quest row and its members, so any of those ToString
            // methods feeds into the token.
            var UserGvGFirstBattleDtosStr = TeamGvGBattleDtos == null ? string.Empty : string.Join(" ",
                TeamGvGBattleDtos.OrderBy(x => x.FirstBattleId).Select(x => x.ToString()));
            // Helpers are sorted by HelperUid and rendered with their own ToString; a null array
            // gives an empty string.
            var HelperDtosStr = HelperDtos == null ? string.Empty : string.Join(" ",
                HelperDtos.OrderBy(x => x.HelperUid).Select(x => x.ToString()));

            // Nullable dates become tick counts, with null becoming 0L, so the element is a long
            // in both cases. ErrorCode and ErrorMessage are not among the values.
            return new object[]
            {
                this.IsSecondBattleEntry,
                this.SecondRoundEntryEndDate == null ? (long) 0 : ((System.DateTime) this.SecondRoundEntryEndDate).Ticks,
                this.SecondRoundStartDate == null ? (long) 0 : ((System.DateTime) this.SecondRoundStartDate).Ticks,
                this.NoticeRecoveryName,
                this.GvGFirstMasterDto,
                this.TeamGvGDto,
                UserGvGFirstBattleDtosStr,
                HelperDtosStr,
                this.FlexibleAppSettingsItem
            };
        }
        #endregion
    }
}
