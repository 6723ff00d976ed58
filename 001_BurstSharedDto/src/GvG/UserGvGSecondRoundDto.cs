/*
 * The API result for a user's second-round screen. It carries a data revision, the round end, both
 * teams, each side's battle members, a recovery notice, a background id and flexible settings,
 * plus the error fields. TokenProperties flattens the two member arrays into sorted strings and
 * returns the values in a fixed order for the authorization token.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// ユーザーのGvG2回戦情報
    /// </summary>
    public class UserGvGSecondRoundDto : IApiResultDto
    {
        /// <summary>
        /// データ差分情報
        /// ※Clientに渡す際にはこちらでは渡さず取得してから更新する
        /// </summary>
        public long DataRivision { get; set; }

        /// <summary>
        /// 2回戦終了日時
        /// </summary>
        public System.DateTime? SecondRoundEndDate { get; set; }
        /// <summary>
        /// 自分のチーム情報
        /// </summary>
        public TeamGvGDto SelfTeamGvGDto { get; set; }
        /// <summary>
        /// 対象テスム情報
        /// </summary>
        public TeamGvGDto TargetTeamGvGDto { get; set; }
        /// <summary>
        /// Members of the user's own team; TokenProperties orders them by Uid.
        /// </summary>
        public UserGvGSecondBattleMemberDto[] SelfSecondBattleMemberDtos { get; set; }
        /// <summary>
        /// Members of the opposing team, handled the same way as the own team but with a different
        /// prefix.
        /// </summary>
        public UserGvGSecondBattleMemberDto[] TargetSecondBattleMemberDtos { get; set; }

        /// <summary>
        /// このバトル開始時に回複申請名が変わりましたの通知
        /// </summary>
        public string NoticeRecoveryName { get; set; }
        /// <summary>
        /// 背景ID
        /// </summary>
        public int BackGroundId { get; set; }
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
            // Null and empty arrays both give an empty string. Otherwise members are sorted by Uid
            // and each one gets the prefix "[SelfSecondBattleMemberDtos]-", so reordering the
            // array does not change the value.
            var selfSecondBattleMemberDtosStr = SelfSecondBattleMemberDtos == null || !SelfSecondBattleMemberDtos.Any() ? string.Empty : string.Join(" ",
                SelfSecondBattleMemberDtos.OrderBy(x => x.Uid).Select(x => "[SelfSecondBattleMemberDtos]-" + x));

            // Built the same way as the self side but with its own prefix. The two sides stay
            // distinguishable even when they list the same Uid.
            var targetSecondBattleMemberDtosStr = TargetSecondBattleMemberDtos == null || !TargetSecondBattleMemberDtos.Any() ? string.Empty : string.Join(" ",
                TargetSecondBattleMemberDtos.OrderBy(x => x.Uid).Select(x => "[TargetSecondBattleMemberDtos]-" + x));

            // A null SecondRoundEndDate becomes 0L; otherwise its Ticks value is used.
            // DataRivision is read as it is at call time, so it must hold its final value before
            // the token values are built.
            return new object[]
            {
                this.DataRivision,
                this.SecondRoundEndDate == null ? (long) 0 : ((System.DateTime) this.SecondRoundEndDate).Ticks,
                this.SelfTeamGvGDto,
                this.TargetTeamGvGDto,
                selfSecondBattleMemberDtosStr,
                targetSecondBattleMemberDtosStr,
                this.NoticeRecoveryName,
                this.BackGroundId,
                this.FlexibleAppSettingsItem
            };
        }
        #endregion
    }
}
