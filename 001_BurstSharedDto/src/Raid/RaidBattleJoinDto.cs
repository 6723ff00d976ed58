/*
 * Returns the list of raid battle records the user has joined, along with the flexible app
 * settings. TokenProperties turns the list into one string for token generation.
 */
using System.Linq;
using Burst.Shared.Dto.Configuration;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 参加クエスト一覧Dto
    /// </summary>
    public class RaidBattleJoinDto : IApiResultDto
    {
        /// <summary>募集記録情報リスト</summary>
        public UserRaidBattleDto[] RaidBattleList { get; set; }

        /// <summary>フレキシブル設定アプリケーション情報</summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Records are sorted by RaidId before their ToString texts are joined, so the string
            // does not depend on list order. A null list gives an empty string.
            string raidBattleListMoji = RaidBattleList == null ?
                string.Empty : string.Join(" ", RaidBattleList.OrderBy(x => x.RaidId).Select(x => x.ToString()).ToArray());
            return new object[] { raidBattleListMoji,FlexibleAppSettingsItem };
        }
    }
}
