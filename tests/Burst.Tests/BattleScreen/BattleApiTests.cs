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
            new GameObject("JunkManager").AddComponent<JunkManager>();
            var quests = new GameObject("QuestSelect").AddComponent<QuestSelectManager>();
            quests.enabled = false;
            // The quest select screen's state once the player has picked a main quest.
            typeof(QuestSelectManager).GetProperty("SelectedQuestType").SetValue(quests, QuestType.メイン);
            quests.SelectedQuest = new QuestMasterDto { StageId = 5, AreaId = 3 };
            quests.SelectedDeckId = 2;
            Player.Step();
            var exceptions = Player.Exceptions.Count;
            var api = new GameObject("BattleApi").AddComponent<BattleApiController>();

            api.OnLoad(new QuestHelperDto { HelperUid = 2002, FriendPoint = 20, LeaderCharacter = new UserEquipCharacterDto { Id = 7, CharacterId = 31 } });

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no PreBattleScene");
            var holder = BattleDataHolder.Instance;
            Assert.Equal(4711, holder.BattleId);
            Assert.Equal(QuestType.メイン, holder.QuestType);
            Assert.Equal(new[] { "剣士", "弓使い" }, holder.BattleApiModel.Players.Select(x => x.Name));
            var log = JunkManager.Instance.Mobage.CurrentParameters[MobageSdkConst.Resource.Battle];
            Assert.Equal("2,3,5", log.ActionsId);
            Assert.Equal("メイン", log.ResourceSubType);
            // The helper's friend points are added, capped at 99999999.
            Assert.Equal(99999999, GlobalObject.Instance.UserInfo.GachaPoint);
            Assert.Equal(new[] { "/api/BattleApi/CreateBattle 200" }, Requests("/api/BattleApi/CreateBattle"));
            Assert.Equal(exceptions, Player.Exceptions.Count);
        }

        [Fact]
        public void ContinueTakesTheServersUserInfoThenContinues()
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            var continued = 0;

            manager.BattleContinueApiController.OnLoad(() => continued++, () => { });

            Assert.True(Player.RunUntil(() => continued > 0, 10), "no continue");
            Assert.Equal(4, GlobalObject.Instance.UserInfo.Diamond);
            Assert.Equal(new[] { "/api/BattleApi/ContinueBattle 200" }, Requests("/api/BattleApi/ContinueBattle"));
        }

        [Fact]
        public void ApOrTicketIsSpentOnceABattle()
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            var done = 0;

            manager.UseApOrTicket(true, () => done++);
            Assert.True(Player.RunUntil(() => done > 0, 10), "no answer");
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

            manager.Quest.OnLoadResult(new QuestResultParameter { BattleId = 4711, QuestType = QuestType.メイン, StageId = 5, AreaId = 3 });

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no PreBattleScene");
            Assert.Equal(4711, QuestResultDataHolder.Instance.QuestResult.BattleId);
            Assert.Contains(GlobalObject.Instance.UserEquipCharacters, x => x.Id == 77);
            Assert.Equal(new[] { "/api/QuestApi/QuestResult 200" }, Requests("/api/QuestApi/QuestResult"));
        }
    }
}
