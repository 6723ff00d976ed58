using System.Linq;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The first round's screen (GvGFirstRoundScene) on the server's round data, and the battle it
    /// opens: a room of the Photon cloud named after the server's battle, kept across the scene.
    /// </summary>
    public class GvGFirstRoundTests : GvGHost
    {
        private static UIGvGFirstRoundManager OpenFirstRound()
        {
            BeginOnGvGData();
            GlobalObject.Instance.GvGId = 31;
            var root = new GameObject("UIGvGFirstRoundManager");
            root.SetActive(false);
            var manager = root.AddComponent<UIGvGFirstRoundManager>();
            foreach (var panel in new Component[] { manager.MainController, manager.SituationController, manager.TeamMemberSelectController, manager.PartySelectController })
            {
                panel.gameObject.SetActive(false);
            }
            root.SetActive(true);
            Assert.True(Player.RunUntil(() => manager.MainController.gameObject.activeSelf, 10), "no first round" + Errors());
            return manager;
        }

        private static string Errors()
        {
            return string.Concat(Player.Exceptions.Select(x => "\n" + x));
        }

        /// <summary>
        /// The round's data gives the member's first ticket; a level chosen and the party's start
        /// pressed, the server creates battle 5150, whose room the host opens with its profile
        /// (leader: the party's position 1), and the battle's data goes on to the battle scene
        /// with the host as its only member.
        /// </summary>
        [Fact]
        public void AChosenLevelCreatesTheBattleAndItsRoomAndGoesToTheBattle()
        {
            var manager = OpenFirstRound();
            Assert.Equal("水の聖域の証", manager.CurrentTicketDto.QuestTicketMaster.Name);

            // The level select's tap.
            manager.SelectedMasterDto = manager.ApiController.FirstRoundDto.GvGFirstMasterDto.QuestMasterDtos[1];
            manager.CurrentBattleDto = null;
            manager.OnGoNextPanel(manager.MainController);
            Assert.True(Player.RunUntil(() => manager.PartySelectController.gameObject.activeSelf, 10), "no party select" + Errors());
            Player.Step();
            manager.PartySelectController.StartButton.onClick.Invoke();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("PreBattleScene"), 10), "no battle" + Errors());
            Assert.Equal(new[] { "/api/GvGFirstRoundBattleApi/Create 200" }, Requests("/api/GvGFirstRoundBattleApi/Create"));
            Assert.Equal("5150", PhotonNetwork.room.name);
            Assert.Equal(10, PhotonNetwork.room.maxPlayers);
            var profile = manager.GvGFirstRoundPhotonManager.Room.GetPlayerList().Single();
            Assert.Equal((5150L, Uid, Uid, 7), (profile.RoomId, profile.HostUid, profile.Uid, profile.LeaderCharacterId));
            Assert.True(manager.GvGFirstRoundPhotonManager.Room.IsHost);
            Assert.True(BattleDataHolder.Instance.IsGvGFirst);
            Assert.Equal(5150, BattleDataHolder.Instance.BattleId);
            Assert.Equal(new[] { Uid }, RaidRankingDataHolder.Instance.RankingMemberDtos.Select(x => x.JoinUid));
            Assert.Equal("NORMAL", GlobalObject.Instance.LastSelectedAreaName);
            // (The main panel's inner panels are not built here: only the battle's path is checked.)
            Assert.DoesNotContain(Player.Exceptions, x => x.StackTrace.Contains("UIGvGFirstRoundManager") || x.StackTrace.Contains("GvGFirstRoundPhoton"));
        }
    }
}
