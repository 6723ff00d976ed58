/*
 * Result of checking the raid tutorial state. Besides the state, it returns the first-day effect
 * flag, a battle that may be in progress, quest tickets, helper settings, helper candidates and
 * the app settings. TokenProperties sorts and stringifies the two arrays so that element order
 * does not affect the token values.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドチュートリアルフラグ確認結果dto
    /// </summary>
    public class RaidCheckDto : IApiResultDto
    {
        /// <summary>レイドチュートリアル状態</summary>
        public RaidTutorialState RaidState { get; set; }

        /// <summary>
        /// レイドチュートリアル状態で「MissionNavigationComplete = 2」の「MissionCompleteProcess = 2」に関し
        /// 2を返した際にクライアント側で演出を表示したかのフラグ
        /// </summary>
        public bool RaidFirstDayFlg { get; set; }

        /// <summary>
        /// 戦ってるかもしれない情報
        /// </summary>
        public UserRaidBattleDto RaidBattleDto { get; set; }

        /// <summary>チケット一覧情報</summary>
        public UserEquipQuestTicketDto[] QuestTicketDtos { get; set; }

        /// <summary>助っ人設定情報</summary>
        public UserTeamFriendDto TeamFriendDto { get; set; }

        /// <summary>助っ人リスト</summary>
        public QuestHelperDto[] HelperDtos { get; set; }

        /// <summary>フレキシブル設定アプリケーション情報</summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Tickets are ordered by master Category, then master Id. Each ticket's
            // QuestTicketMaster must be non-null, or the key selector throws a
            // NullReferenceException during ordering. A null array gives an empty string.
            string questTicketDtosMoji = QuestTicketDtos == null ?
                string.Empty : string.Join(" ", QuestTicketDtos.OrderBy(x => x.QuestTicketMaster.Category).ThenBy(x => x.QuestTicketMaster.Id).Select(x => x.ToString()).ToArray());

            // Helpers are ordered by HelperUid and joined through their ToString. A null array
            // gives an empty string.
            string helperDtosMoji = HelperDtos == null ?
                string.Empty : string.Join(" ", HelperDtos.OrderBy(x => x.HelperUid).Select(x => x.ToString()).ToArray());
            // RaidState is cast to int so its numeric value is used. RaidBattleDto and
            // TeamFriendDto go in as objects and may be null.
            return new object[] { (int)RaidState ,RaidBattleDto,questTicketDtosMoji,TeamFriendDto,helperDtosMoji,FlexibleAppSettingsItem };
        }
    }
}
