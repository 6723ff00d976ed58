/*
 * Result holding the raid quest master list and the app settings. TokenProperties turns the list
 * into one deterministic string for token generation.
 */
using Burst.Shared.Dto.Configuration;
using System.Linq;


namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// RaidQuestDto
    /// </summary>
    public class RaidQuestDto : IApiResultDto
    {
        /// <summary>レイドクエストマスター情報リスト</summary>
        public RaidQuestMasterDto[] RaidQuestMasterDtos { get; set; }

        /// <summary>フレキシブル設定アプリケーション情報</summary>
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Quests are ordered by StageId, then TypeId, then AreaId, so array order does not
            // change the string. Each quest contributes its ToString text, and a null array gives
            // an empty string.
            string raidQuestMasterDtosMoji = RaidQuestMasterDtos == null ?
                string.Empty : string.Join(" ", RaidQuestMasterDtos.OrderBy(x => x.StageId).ThenBy(x => x.TypeId).ThenBy(x => x.AreaId).Select(x => x.ToString()).ToArray());
            // The list string comes first, then the settings object.
            return new object[] { raidQuestMasterDtosMoji, FlexibleAppSettingsItem };
        }
    }
}
