/*
 * Master data for one raid quest. It covers the stage, type and area ids, country, name and boss,
 * the ticket id and count used, the stage and area needed to unlock it, the experience and gold
 * gained, the gimmick and background, the display and clear flags, the unlock names, the clear
 * bonus rewards, the bonus rate and the mission. ToString gives a log line, and RaidQuestDto joins
 * that line into its token string. Any change to what ToString prints therefore also changes the
 * token input for the quest list.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Quest;


namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// レイドクエストマスターDTO
    /// </summary>
    public class RaidQuestMasterDto
    {
        /// <summary>クエストステージID</summary>
        public int StageId { get; set; }

        /// <summary>クエスト挑戦種別ID</summary>
        public int TypeId { get; set; }

        /// <summary>クエスト挑戦エリアID</summary>
        public int AreaId { get; set; }

        /// <summary>国ID</summary>
        public CountryType CountryId { get; set; }

        /// <summary>クエスト挑戦名</summary>
        public string Name { get; set; }

        /// <summary>レイドBOSSモンスターID</summary>
        public int RaidBossId { get; set; }

        /// <summary>クエストチケットID</summary>
        public int QuestTicketId { get; set; }

        /// <summary>クエストチケット消費枚数</summary>
        public int QuestTicketNum { get; set; }

        /// <summary>開放に必要なクエストステージID</summary>
        public int NeedStageId { get; set; }

        /// <summary>開放に必要なクエストエリアID</summary>
        public int NeedAreaId { get; set; }

        /// <summary>獲得経験値</summary>
        public int QuestExp { get; set; }

        /// <summary>獲得SLG</summary>
        public int QuestGold { get; set; }

        /// <summary>ステージギミックID</summary>
        public int StageGimmickId { get; set; }

        /// <summary>背景ID</summary>
        public int BackGroundId { get; set; }

        /// <summary>一覧に表示するかどうか</summary>
        public bool IsDisplay { get; set; }

        /// <summary>クリアしているかどうか</summary>
        public bool IsClear { get; set; }

        /// <summary>開放に必要なステージ名</summary>
        public string NeedStageName { get; set; }

        /// <summary>開放に必要なエリア名</summary>
        public string NeedAreaName { get; set; }

        /// <summary>攻略ボーナスレアレア報酬</summary>
        public ItemDto RewardCashDto { get; set; }

        /// <summary>攻略ボーナスチケット報酬</summary>
        public ItemDto RewardTicketDto { get; set; }

        /// <summary>クエストボーナスレート情報</summary>
        public QuestBonusRateMasterDto QuestBonusRateMaster { get; set; }

        /// <summary>レイドミッション情報</summary>
        public RaidQuestMissionMasterDto MissionMasterDto { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name, NeedStageName and NeedAreaName are not printed, so changing them affects
            // neither the logs nor the quest list's token input. CountryId is cast to int and
            // prints as a number. The nested reward, bonus-rate and mission objects print through
            // their own ToString, and a null one prints an empty value after its label, for
            // example "RewardCashDto:". Bools print as True or False. Fields appear in a fixed
            // order, and reordering them changes the token input of RaidQuestDto.
            return string.Join(" ",
                                "########### RaidQuestMasterDto Start ###########",
                                string.Format("StageId:{0}", StageId),
                                string.Format("TypeId:{0}", TypeId),
                                string.Format("AreaId:{0}", AreaId),
                                string.Format("CountryId:{0}", (int)CountryId),
                                string.Format("RaidBossId:{0}", RaidBossId),
                                string.Format("QuestTicketId:{0}", QuestTicketId),
                                string.Format("QuestTicketNum:{0}", QuestTicketNum),
                                string.Format("NeedStageId:{0}", NeedStageId),
                                string.Format("NeedAreaId:{0}", NeedAreaId),
                                string.Format("QuestExp:{0}", QuestExp),
                                string.Format("QuestGold:{0}", QuestGold),
                                string.Format("StageGimmickId:{0}", StageGimmickId),
                                string.Format("BackGroundId:{0}", BackGroundId),
                                string.Format("IsDisplay:{0}", IsDisplay),
                                string.Format("IsClear:{0}", IsClear),
                                string.Format("RewardCashDto:{0}", RewardCashDto),
                                string.Format("RewardTicketDto:{0}", RewardTicketDto),
                                string.Format("QuestBonusRateMaster:{0}", QuestBonusRateMaster),
                                string.Format("MissionMasterDto:{0}", MissionMasterDto),
                                "########### RaidQuestMasterDto End ###########"
                                );
        }
    }
}
