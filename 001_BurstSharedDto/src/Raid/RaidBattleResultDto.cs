/*
 * Carries the outcome of a raid battle and turns it into text. ToString builds one space-joined
 * log line between start and end banners, with each collection sorted and each element tagged by
 * its property name. TokenProperties yields the same values as a positional object array, without
 * tags and with NoticeRaidCash added. Both methods only read the properties and change nothing, so
 * they can be called in any order or repeatedly.
 */
#region

using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;

#endregion

namespace Burst.Shared.Dto.Raid
{
    public class RaidBattleResultDto : IApiResultDto
    {
        public RaidTutorialState RaidState { get; set; }
        public UserRaidBattleDto RaidBattleDto { get; set; }
        public ExpDto BeforeExp { get; set; }
        public ExpDto AfterExp { get; set; }
        public ItemDto[] BaseRewardItems { get; set; }
        public RaidQuestMissionMasterDto QuestMissionMaster { get; set; }
        public UserQuestResultDto[] UserQuestResults { get; set; }
        public bool IsTimeLimit { get; set; }
        public string NoticeRaidCash { get; set; }
        public List<QuestRewardItemDto> NormalSoulItems { get; set; }
        public List<QuestRewardItemDto> NormalTreasureItems { get; set; }
        public List<QuestRewardItemDto> RecordTreasureItems { get; set; }

        public UserInfoDto UserInfo { get; set; }
        public UserEquipCharacterDto[] UserEquipCharacters { get; set; }
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }
        public override string ToString()
        {
            // Sorting by Uid, then EquipCategory, then ItemId makes the text independent of list
            // order: items with Uid 2 and Uid 1 always render with the Uid 1 entry first, each
            // prefixed "[BaseRewardItems]-". A null or empty array yields an empty string.
            var baseRewardItemsInfo = BaseRewardItems != null && BaseRewardItems.Any() ? string.Join(" ", BaseRewardItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[BaseRewardItems]-" + x.ToString()).ToArray()) : string.Empty;
            // Every element needs a non-null UserDto, since its Uid is the sort key; a null one
            // throws when ToArray runs the sort.
            var userQuestResultsInfo = UserQuestResults != null && UserQuestResults.Any() ? string.Join(" ", UserQuestResults.OrderBy(x => x.UserDto.Uid).Select(x => "[UserQuestResults]-" + x.ToString()).ToArray()) : string.Empty;
            var normalSoulItemsInfo = NormalSoulItems != null && NormalSoulItems.Any() ? string.Join(" ", NormalSoulItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[NormalSoulItems]-" + x.ToString()).ToArray()) : string.Empty;
            var normalTreasureItemsInfo = NormalTreasureItems != null && NormalTreasureItems.Any() ? string.Join(" ", NormalTreasureItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[NormalTreasureItems]-" + x.ToString()).ToArray()) : string.Empty;
            // RewardCategory is the only key here; OrderBy is stable, so entries that share a
            // category keep their list order.
            var recordTreasureItemsInfo = RecordTreasureItems != null && RecordTreasureItems.Any() ? string.Join(" ", RecordTreasureItems.OrderBy(x => x.RewardCategory).Select(x => "[RecordTreasureItems]-" + x.ToString()).ToArray()) : string.Empty;
            var userEquipCharactersInfo = UserEquipCharacters != null && UserEquipCharacters.Any() ? string.Join(" ", UserEquipCharacters.OrderBy(x => x.Id).Select(x => "[UserEquipCharacters]-" + x.ToString()).ToArray()) : string.Empty;



            // Scalar values go through string.Format, which prints a null object as nothing, so a
            // missing RaidBattleDto shows as "RaidBattleDto:". NoticeRaidCash does not appear in
            // this text.
            return string.Join(" ", new[]
            {
                "########### QuestResultDto Start ###########",
                string.Format("RaidState:{0}", RaidState),
                string.Format("RaidBattleDto:{0}", RaidBattleDto),
                string.Format("BeforeExp:{0}", BeforeExp),
                string.Format("AfterExp:{0}", AfterExp),
                string.Format("BaseRewardItems:{0}", baseRewardItemsInfo),
                string.Format("QuestMissionMaster:{0}", QuestMissionMaster),
                string.Format("UserQuestResults:{0}", userQuestResultsInfo),
                string.Format("IsTimeLimit:{0}", IsTimeLimit),
                string.Format("NormalSoulItems:{0}", normalSoulItemsInfo),
                string.Format("NormalTreasureItems:{0}", normalTreasureItemsInfo),
                string.Format("RecordTreasureItems:{0}", recordTreasureItemsInfo),
                string.Format("UserInfo:{0}", UserInfo),
                string.Format("UserEquipCharacters:{0}", userEquipCharactersInfo),
                string.Format("FlexibleAppSettingsItem:{0}", FlexibleAppSettingsItem),

                "########### QuestResultDto End ###########"
            });
        }

        /// <summary>
        /// Returns fifteen values, one more than ToString lists. Collection entries are sorted the
        /// same way but joined without tag prefixes. Non-collection properties are returned as the
        /// objects themselves, not as formatted strings.
        /// </summary>
        public object[] TokenProperties()
        {
            var baseRewardItemsInfo = BaseRewardItems != null && BaseRewardItems.Any() ? string.Join(" ", BaseRewardItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => x.ToString()).ToArray()) : string.Empty;
            var userQuestResultsInfo = UserQuestResults != null && UserQuestResults.Any() ? string.Join(" ", UserQuestResults.OrderBy(x => x.UserDto.Uid).Select(x => x.ToString()).ToArray()) : string.Empty;
            var normalSoulItemsInfo = NormalSoulItems != null && NormalSoulItems.Any() ? string.Join(" ", NormalSoulItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => x.ToString()).ToArray()) : string.Empty;
            var normalTreasureItemsInfo = NormalTreasureItems != null && NormalTreasureItems.Any() ? string.Join(" ", NormalTreasureItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => x.ToString()).ToArray()) : string.Empty;
            var recordTreasureItemsInfo = RecordTreasureItems != null && RecordTreasureItems.Any() ? string.Join(" ", RecordTreasureItems.OrderBy(x => x.RewardCategory).Select(x => x.ToString()).ToArray()) : string.Empty;
            var userEquipCharactersInfo = UserEquipCharacters != null && UserEquipCharacters.Any() ? string.Join(" ", UserEquipCharacters.OrderBy(x => x.Id).Select(x => x.ToString()).ToArray()) : string.Empty;

            // Each value is identified only by its index, so reordering, inserting or removing an
            // entry shifts every later position for whatever reads this array. IsTimeLimit and
            // RaidState are boxed, not formatted.
            return new object[]
            {
                RaidState,
                RaidBattleDto,
                BeforeExp,
                AfterExp,
                baseRewardItemsInfo,
                QuestMissionMaster,
                userQuestResultsInfo,
                IsTimeLimit,
                NoticeRaidCash,
                normalSoulItemsInfo,
                normalTreasureItemsInfo,
                recordTreasureItemsInfo,
                UserInfo,
                userEquipCharactersInfo,
                FlexibleAppSettingsItem
            };
        }
    }
}
