/*
 * Tests for the battle API controllers. Each test starts with BeginOnBattleData, where the folder
 * passed in picks the server answers. It then either prepares a quest selection through
 * SelectMainQuest or builds a battle, and calls OnLoad, OnLoadResult or UseApOrTicket.
 * Player.RunUntil advances frames until a scene load, a notice or a callback counter shows up. The
 * checks then read the singletons the calls fill (BattleDataHolder, QuestResultDataHolder,
 * GlobalObject.Instance.UserInfo, the notice controller) and the request log returned by Requests,
 * where each entry is a path followed by its status.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using MobageAdSDK.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleScreen
{
    /// <summary>
    /// The battle API: a battle created from the selected quest, the continue, the AP or ticket
    /// spent and the result sent, through ObservableAPI to the server stand-in.
    /// </summary>
    public class BattleApiTests : BattleScreenHost
    {
        [Fact]
        public void CreateBattleKeepsTheServersBattleAndGoesToPreBattleScene()
        {
            BeginOnBattleData();
            var api = SelectMainQuest();
            // The exception count is taken before the load, so the comparison at the end fails
            // only on exceptions raised by this battle's creation.
            var exceptions = Player.Exceptions.Count;

            // The helper's 20 friend points are what take the gacha points to the cap asserted
            // below.
            api.OnLoad(new QuestHelperDto { HelperUid = 2002, FriendPoint = 20, LeaderCharacter = new UserEquipCharacterDto { Id = 7, CharacterId = 31 } });

            // RunUntil returns false when the condition has not come true within the limit passed,
            // so the message names what never happened.
            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no PreBattleScene");
            var holder = BattleDataHolder.Instance;
            Assert.Equal(4711, holder.BattleId);
            Assert.Equal(QuestType.メイン, holder.QuestType);
            Assert.Equal(new[] { "剣士", "弓使い" }, holder.BattleApiModel.Players.Select(x => x.Name));
            var log = JunkManager.Instance.Mobage.CurrentParameters[MobageSdkConst.Resource.Battle];
            // The value holds the same numbers as the deck 2, area 3 and stage 5 set in
            // SelectMainQuest, in that order.
            Assert.Equal("2,3,5", log.ActionsId);
            Assert.Equal("メイン", log.ResourceSubType);
            // The helper's friend points are added, capped at 99999999.
            Assert.Equal(99999999, GlobalObject.Instance.UserInfo.GachaPoint);
            // Exactly one CreateBattle request is expected, and it must have answered 200.
            Assert.Equal(new[] { "/api/BattleApi/CreateBattle 200" }, Requests("/api/BattleApi/CreateBattle"));
            Assert.Equal(exceptions, Player.Exceptions.Count);
            // PreBattleScene loaded, the data holder asks for the battle.
            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("BattleScene"), 10), "no BattleScene");
            // Skip keeps only the last two loads, so BattleScene must come right after
            // PreBattleScene.
            Assert.Equal(new[] { "PreBattleScene", "BattleScene" }, Player.SceneLoads.Skip(Player.SceneLoads.Count - 2));
        }

        /// <summary>
        /// A battle the server refused: short of AP the AP recovery is offered; a bad deck or a
        /// quest out of its period is told with the server's message, the latter sending the player
        /// home. No battle is kept.
        /// </summary>
        [Theory]
        [InlineData("data-ap", "AP回復", null, null)]
        [InlineData("data-deck", "クエスト失敗", "デッキが不正です", null)]
        [InlineData("data-closed", "クエスト失敗", "クエストの期間外です", "HomeScene")]
        public void ARefusedBattleIsToldAndNotKept(string dataFolder, string title, string message, string sceneAfterOk)
        {
            BeginOnBattleData(dataFolder);
            var api = SelectMainQuest();

            // No helper is passed here; the refusal comes from the data folder's answer alone.
            api.OnLoad();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal(title, notice.TitleText.text);
            // A null message, as in the AP case, leaves the detail text unchecked.
            if (message != null) Assert.Equal(message, notice.DetailText.text);
            // A refused battle leaves no BattleDataHolder behind.
            Assert.Null(BattleDataHolder.Instance);
            if (sceneAfterOk != null)
            {
                // The OK tap is followed by a direct OnHideEnd call before the scene load is
                // awaited.
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();
                Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains(sceneAfterOk), 5), "no " + sceneAfterOk);
            }
            Assert.DoesNotContain("PreBattleScene", Player.SceneLoads);
        }

        [Fact]
        public void ContinueTakesTheServersUserInfoThenContinues()
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            var continued = 0;

            // The first callback runs on success and the second on cancel; the counters record
            // which one fired.
            manager.BattleContinueApiController.OnLoad(() => continued++, () => { });

            Assert.True(Player.RunUntil(() => continued > 0, 10), "no continue");
            // Compare 7 diamonds after a failed continue: the server's user info is taken only
            // when the continue succeeds.
            Assert.Equal(4, GlobalObject.Instance.UserInfo.Diamond);
            Assert.Equal(new[] { "/api/BattleApi/ContinueBattle 200" }, Requests("/api/BattleApi/ContinueBattle"));
        }

        [Fact]
        public void AFailedContinueOffersARetryAndItsCancelLeadsToTheRetire()
        {
            BeginOnBattleData("data-closed");
            var manager = BuildBattle();
            var continued = 0;
            var cancelled = 0;

            manager.BattleContinueApiController.OnLoad(() => continued++, () => cancelled++);

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            // A failed continue offers a retry on its OK button; here the cancel is chosen
            // instead.
            Assert.Equal("リトライ", notice.OKButtonText.text);
            notice.CancelButton.onClick.Invoke();
            notice.OnHideEnd();

            Assert.True(Player.RunUntil(() => cancelled > 0, 5), "cancel did not lead on");
            Assert.Equal(0, continued);
            Assert.Equal(7, GlobalObject.Instance.UserInfo.Diamond);
        }

        [Fact]
        public void ApOrTicketIsSpentOnceABattle()
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            var done = 0;

            manager.UseApOrTicket(true, () => done++);
            Assert.True(Player.RunUntil(() => done > 0, 10), "no answer");
            // The second call is not waited for, yet done is 2 and only one request is logged, so
            // a battle that has already spent its AP answers without calling the server.
            manager.UseApOrTicket(true, () => done++);

            Assert.Equal(2, done);
            Assert.True(manager.IsUsedApOrTicket);
            Assert.Equal(18, GlobalObject.Instance.UserInfo.ActionPoint);
            Assert.Single(Requests("/api/QuestApi/UseApOrTicket"));
        }

        [Fact]
        public void TheResultIsSentAndItsAnswerKeptForTheResultScreen()
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            // The player's characters before the battle: 77 is in the result again, 5 is not.
            GlobalObject.Instance.UserEquipCharacters = new[] { 5L, 77L }.Select(id => new UserEquipCharacterDto { Id = id, Uid = 1001, CharacterId = 901, Level = 0, CharacterMasterDto = new CharacterMasterDto { Id = 901 } }).ToArray();

            // The battle id matches the one CreateBattle keeps, 4711.
            manager.Quest.OnLoadResult(new QuestResultParameter { BattleId = 4711, QuestType = QuestType.メイン, StageId = 5, AreaId = 3 });

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no PreBattleScene");
            Assert.Equal(4711, QuestResultDataHolder.Instance.QuestResult.BattleId);
            // The result's 77 takes the place of the old one; the others stay.
            Assert.Equal(new[] { (5L, 0), (77L, 1) }, GlobalObject.Instance.UserEquipCharacters.Select(x => (x.Id, x.Level)).OrderBy(x => x.Id));
            Assert.Equal(new[] { "/api/QuestApi/QuestResult 200" }, Requests("/api/QuestApi/QuestResult"));
        }

        /// <summary>The quest select screen's state once the player has picked a main quest, and its battle API.</summary>
        private static BattleApiController SelectMainQuest()
        {
            // JunkManager.Instance is read back for its Mobage parameters, so its object is made
            // here.
            new GameObject("JunkManager").AddComponent<JunkManager>();
            var quests = new GameObject("QuestSelect").AddComponent<QuestSelectManager>();
            // Disabled so Unity calls none of its Start or Update; only the selection fields below
            // are used.
            quests.enabled = false;
            // The quest type is set by reflection, while the quest and deck are plain assignments.
            typeof(QuestSelectManager).GetProperty("SelectedQuestType").SetValue(quests, QuestType.メイン);
            quests.SelectedQuest = new QuestMasterDto { StageId = 5, AreaId = 3 };
            quests.SelectedDeckId = 2;
            // One frame passes before the API controller is created.
            Player.Step();
            return new GameObject("BattleApi").AddComponent<BattleApiController>();
        }
    }
}
