/*
 * These tests call QuestSelectApiController directly, with no scene around it. OnLoadQuest is run
 * for each quest type, and OnLoadSactuary is answered with a sanctuary top carrying each error
 * code. The tests check the request log, the DTO the controller keeps, the notice shown, and the
 * scene loaded after it.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The quest select API controller: each quest type's quests, the sanctuary top and its closed
    /// states, from the server stand-in with signed answers.
    /// </summary>
    public class QuestSelectApiTests : QuestFriendHost
    {

        /// <summary>
        /// Each quest type hits its own endpoint. The action runs only after QuestSelectDto is
        /// filled, and the expected stage may be in either the normal or the event stage list.
        /// </summary>
        [Theory]
        [InlineData(QuestType.メイン, "/api/QuestApi/GetMainQuest", "草原")]
        [InlineData(QuestType.イベント, "/api/QuestApi/GetEventQuest", "収穫祭")]
        [InlineData(QuestType.聖域, "/api/QuestApi/GetSanctuaryQuest", "光の聖域")]
        public void EachQuestTypeLoadsItsQuestsThenRunsTheAction(QuestType questType, string path, string stageName)
        {
            BeginOnQuestFriendData();
            var api = new GameObject("QuestSelectApi").AddComponent<QuestSelectApiController>();
            var done = 0;
            api.OnLoadQuest(questType, () => done++);

            Assert.True(Player.RunUntil(() => done > 0, 10), "no quests");
            var stages = api.QuestSelectDto.StageMasterDtos.Select(x => x.Name)
                .Concat(api.QuestSelectDto.EventStageMasterDtos.Select(x => x.Name));
            Assert.Contains(stageName, stages);
            // Requests lists each call as path plus status, so this asserts exactly one call,
            // answered with 200.
            Assert.Equal(new[] { path + " 200" }, Requests(path));
            Assert.Empty(Player.Exceptions);
        }

        [Theory]
        [InlineData(BattleApiErrorCode.なし, false)]
        [InlineData(BattleApiErrorCode.終了済み, true)]
        [InlineData(BattleApiErrorCode.全滅, false)]
        public void SanctuaryTopIsKeptOnlyWhenOpenAndAClosedOneSendsThePlayerHome(BattleApiErrorCode code, bool closed)
        {
            var top = new SanctuaryTopDto { SanctuaryType = GvGSanctuaryType.水の聖域, SanctuaryEndDate = new DateTime(2030, 1, 2), ErrorCode = code, ErrorMessage = "終了しました" };
            // This answer replaces the default sanctuary top, so the controller sees the case's
            // error code and message.
            BeginOnQuestFriendData(Answers(("api/QuestApi/GetSanctuaryTop", top, typeof(SanctuaryTopDto))));
            var api = new GameObject("QuestSelectApi").AddComponent<QuestSelectApiController>();
            api.OnLoadSactuary();

            Assert.True(Player.RunUntil(() => Requests("/api/QuestApi/GetSanctuaryTop").Any(), 10), "no request");
            // One second passes with no condition, giving any notice time to appear before it is
            // checked.
            Player.RunUntil(() => false, 1);
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal(closed, notice.gameObject.activeSelf);
            // The top is kept only when the code is なし. Both 終了済み and 全滅 drop it, but only 終了済み
            // shows the notice.
            if (code == BattleApiErrorCode.なし)
            {
                Assert.Equal(GvGSanctuaryType.水の聖域, api.SanctuaryTop.SanctuaryType);
            }
            else
            {
                Assert.Null(api.SanctuaryTop);
            }
            if (closed)
            {
                Assert.Equal("聖域クエスト", notice.TitleText.text);
                Assert.Equal("終了しました", notice.DetailText.text);
                // Pressing OK on the closed-sanctuary notice loads the home scene.
                Press(notice.OkButton);
                Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("HomeScene"), 10), "not sent home");
            }
            Assert.Empty(Player.Exceptions);
        }
    }
}
