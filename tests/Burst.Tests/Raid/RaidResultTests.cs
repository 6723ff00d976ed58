/*
 * Drives a cleared raid from its battle panel to the result screen against canned server answers,
 * then checks what that screen shows. BeginOnQuestFriendData registers answers for the raid check
 * and the battle result. The test builds the raid scene, presses the reward button and waits for
 * the result scene, then reads the fetched result back from RaidResultDataHolder. It builds the
 * result screen by hand, hiding its later panels and giving the mission stars images, so star
 * alphas, mission texts and ranking rows can be read as the screen advances. Dispose resets a
 * static flag on SystemSeController so sound preparation does not carry into the next test.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using Burst.Tests.QuestFriend;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Raid
{
    /// <summary>
    /// The raid result: a cleared raid's reward button asks the server for the result, which goes
    /// to the result scene; the result screen shows the contribution ranking in ranking order.
    /// </summary>
    public class RaidResultTests : QuestFriendHost
    {
        /// <summary>
        /// Builds one member's quest result with leader character 11 and empty rare soul and
        /// treasure arrays rather than null.
        /// </summary>
        private static UserQuestResultDto Result(int uid, string name)
        {
            var leader = new UserEquipCharacterDto { CharacterMasterDto = new CharacterMasterDto { Id = 11 } };
            return new UserQuestResultDto { UserDto = new FriendUserDto { Uid = uid, NickName = name, LeaderCharacter = leader }, RareSoulItems = new QuestRewardItemDto[0], RareTreasureItems = new QuestRewardItemDto[0] };
        }

        /// <summary>The result screen prepares its sounds; that state is static, kept for the app's life: a later test starts with none preparing.</summary>
        public override void Dispose()
        {
            base.Dispose();
            // The field is static and non-public, so it is reached by reflection with a null
            // target. If the field is renamed, GetField returns null and this line throws a
            // NullReferenceException at teardown.
            typeof(SystemSeController).GetField("_preparing", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        }

        /// <summary>
        /// Builds a mission of raid 77 whose ClearRaidId records when it was cleared: 77 (this
        /// raid) when now is set, 1 (an earlier raid) when only clear is set, and null when still
        /// open. For example, Mission(2, true, true) gives ClearRaidId 77.
        /// </summary>
        private static RaidQuestMissionDetailDto Mission(int id, bool clear, bool now)
        {
            return new RaidQuestMissionDetailDto { MissionId = id, ClearConditionTitle = "条件" + id, IsClear = clear, RewardDto = new ItemDto { Name = "ゴルド", ItemNum = 100 }, ClearRaidId = now ? 77L : clear ? 1L : (long?)null, RaidId = 77 };
        }

        [Fact]
        public void AClearedRaidsRewardsAreFetchedAndTheResultRanksTheMembersByContribution()
        {
            // The raid is cleared, with enemy HP 0 and a clear date set, and its time limit lies
            // far ahead. The member list holds the player first with Ranking 2 and the host second
            // with Ranking 1, so the ranking screen must order by Ranking, not by list position.
            var battle = new UserRaidBattleDto
            {
                RaidId = 77, HostUid = Uid, StageId = 2, TypeId = 1, AreaId = 3, TimeLimit = new DateTime(2099, 1, 1), ClearDate = new DateTime(2020, 1, 1),
                RaidMasterDto = new RaidQuestMasterDto { StageId = 2, TypeId = 1, AreaId = 3, Name = "王剣の討伐" },
                MaxEnemyHp = 1000, CurrentEnemyHp = 0,
                QuestExp = new ItemDto { Name = "経験値", ItemNum = 120 }, QuestGold = new ItemDto { Name = "ゴルド", ItemNum = 300 },
                BattleMemberDtos = new[]
                {
                    new UserRaidBattleMemberDto { JoinUid = Uid, NickName = "テスター", TotalAttackPoint = 80, Ranking = 2 },
                    new UserRaidBattleMemberDto { JoinUid = 2002, NickName = "ホスト", TotalAttackPoint = 300, Ranking = 1 },
                },
            };
            // The raid check reports the tutorial finished and carries the same battle, with empty
            // ticket and team lists instead of null.
            var check = new RaidCheckDto { RaidState = RaidTutorialState.End, RaidBattleDto = battle, QuestTicketDtos = new UserEquipQuestTicketDto[0], TeamFriendDto = new UserTeamFriendDto { FriendUids = new int[0], TeamUids = new int[0] } };
            // The result repeats the battle and holds three missions: one cleared earlier, one
            // cleared by this raid, and one still open. UserEquipCharacters holds a single
            // character, id 99, which is looked for in GlobalObject once the result scene loads.
            var result = new RaidBattleResultDto
            {
                RaidState = RaidTutorialState.End, RaidBattleDto = battle,
                BeforeExp = new ExpDto { Level = 5 }, AfterExp = new ExpDto { Level = 5 },
                BaseRewardItems = new ItemDto[0], RecordTreasureItems = new System.Collections.Generic.List<QuestRewardItemDto>(),
                QuestMissionMaster = new RaidQuestMissionMasterDto { RaidQuestMissionDtos = new[] { Mission(1, true, false), Mission(2, true, true), Mission(3, false, false) } },
                UserQuestResults = new[] { Result(Uid, "テスター"), Result(2002, "ホスト") },
                UserInfo = new UserInfoDto { Uid = Uid, Nickname = "テスター", GachaPoint = 1000 },
                UserEquipCharacters = new[] { new UserEquipCharacterDto { CharacterId = 99, CharacterMasterDto = new CharacterMasterDto { Id = 99 } } },
            };
            // The two answers cover the raid check made as the scene starts and the battle-result
            // request made by the reward button.
            BeginOnQuestFriendData(Answers(
                ("api/RaidApi/RaidCheck", check, typeof(RaidCheckDto)),
                ("api/RaidBattleApi/RaidBattleResult", result, typeof(RaidBattleResultDto))));
            var manager = RaidModeTests.CreateScene();
            Assert.True(Player.RunUntil(() => manager.RaidBattlePanel.gameObject.activeSelf, 10), "no battle panel");
            // Runs a further 0.3 seconds with a condition that never holds, so the button label is
            // read only after the panel has had time to set it.
            Player.RunUntil(() => false, 0.3);
            Assert.Equal("報酬受け取りへ", manager.RaidBattlePanel.BattleButtonLabel.text);

            manager.RaidBattlePanel.StartButton.onClick.Invoke();
            // The result scene loading is the sign that the result request was answered.
            Assert.True(Player.RunUntil(() => Application.loadedLevelName == "RaidResultScene", 10), "no result");
            var holder = RaidResultDataHolder.Instance;
            Assert.Equal(77, holder.QuestResult.RaidBattleDto.RaidId);
            // The result's character list has replaced the user's equipped characters in
            // GlobalObject.
            Assert.Equal(new[] { 99 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.CharacterId));

            // The result scene, its later panels hidden until reached.
            var screen = new GameObject("RaidResult").AddComponent<UIRaidResultManager>();
            screen.RaidRecordResultPanel.gameObject.SetActive(false);
            screen.RaidRankingResultPanel.gameObject.SetActive(false);
            screen.RaidTotalDropResultPanel.gameObject.SetActive(false);
            screen.QuestResultFriendApply.gameObject.SetActive(false);
            RaidModeTests.FillSlots(screen.RaidQuestResultPanel);
            // Each star gets an Image so its colour alpha can be read: 1 means shown, 0 not yet.
            var stars = screen.RaidQuestResultPanel.MissionStars.Select(x => x.AddComponent<UnityEngine.UI.Image>()).ToArray();
            screen.RaidQuestResultPanel.MissionStars.ToList().ForEach(x => x.AddComponent<Animator>());
            // ResultDto becomes non-null once the screen has taken the holder's result.
            Assert.True(Player.RunUntil(() => screen.ResultDto != null, 10), "no result screen");
            // The mission cleared before shows its star at once; this raid's clear and the open one wait.
            Assert.Equal(new[] { 1f, 0f, 0f }, stars.Select(x => x.color.a));
            // Only the earlier-cleared mission shows its clear text at once.
            Assert.Equal(new[] { "CLEAR", "", "" }, screen.RaidQuestResultPanel.MissionStateTexts.Select(x => x.text));
            // The record and ranking panels are reached in order through these handlers.
            screen.OnClickNextRecord();
            Assert.True(Player.RunUntil(() => screen.RaidRecordResultPanel.gameObject.activeSelf, 10), "no record");
            screen.OnClickNextRanking();
            // The first row is the top contributor (the member list holds the player first).
            QuestResultRareDropPrefabController[] rows = null;
            // Passing true also finds rows on inactive objects; the wait polls until at least one
            // row exists.
            Assert.True(Player.RunUntil(() => (rows = screen.RaidRankingResultPanel.GetComponentsInChildren<QuestResultRareDropPrefabController>(true)).Length > 0, 10), "no ranking");
            // The host has 300 points and Ranking 1, so it heads the list even though it is second
            // in the member list. Carriage returns are stripped so the check holds whatever line
            // ending the label uses.
            Assert.Equal("1 位 貢献Pt：300\nホスト", rows[0].PlayerNameText.text.Replace("\r", ""));
        }
    }
}
