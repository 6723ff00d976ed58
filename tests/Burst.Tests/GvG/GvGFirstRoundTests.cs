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
            return string.Concat(Player.Exceptions.Where(x => !x.StackTrace.Contains("UIGvGFirstSwitch")).Select(x => "\n" + x));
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
    
        /// <summary>
        /// A won battle's result confirmed: the server's result goes through the battle's way out
        /// (its data holder) to the result screen, which lists the members by their rank in the team, counts the
        /// team's points up from 2000 to 3250 and then lets the player back to the top.
        /// </summary>
        [Fact]
        public void AWonBattlesResultListsTheMembersByRankAndCountsThePointsUp()
        {
            var manager = OpenFirstRound();
            manager.OnClickResultConfirm(new UserGvGFirstBattleDto { FirstBattleId = 5150, StageId = 40, AreaId = 2 });
            Assert.True(Player.RunUntil(() => Application.loadedLevelName == "GvGFirstRoundResultScene", 10), "no result" + Errors());
            Assert.Equal(new[] { "/api/GvGFirstRoundBattleApi/Result 200" }, Requests("/api/GvGFirstRoundBattleApi/Result"));
            Assert.Equal(3250, GvGFirstRoundResultDataHolder.Instance.FirstRoundResult.AfterTotalHolyPoint);

            var root = new GameObject("UIGvGFirstRoundResultManager");
            root.SetActive(false);
            var result = root.AddComponent<UIGvGFirstRoundResultManager>();
            var row = new GameObject("GvGFirstMemberResultPrefab");
            row.SetActive(false);
            row.AddComponent<GvGFirstMemberResultPrefabController>();
            result.ResultController.GvGFirstMemberResultPrefab = row;
            // The scene holds the button disabled until the points are counted.
            result.OkButton.interactable = false;
            root.SetActive(true);
            Assert.True(Player.RunUntil(() => result.OkButton.interactable, 10), "not counted" + Errors());

            Assert.Equal("水竜 NORMAL", result.TitleText.text);
            Assert.Equal("15：42 時点で討伐成功", result.ClearTimeLabel.text);
            Assert.Equal("3,250", result.ResultController.TotalHolyPoint.text);
            Assert.Equal("(+0pt)", result.ResultController.PlusHolyPoint.text);
            var rows = result.ResultController.ScrollViewController.GetComponentsInChildren<GvGFirstMemberResultPrefabController>(true);
            Assert.Equal(new[] { "テスター", "ハル" }, rows.Select(x => x.NickName.text));
            Assert.Equal("チーム内順位：<color=white>1 位</color>", rows[0].RankingLabel.text);
            Assert.Equal("聖戦pt：<color=white>450</color>", rows[1].TotalAttackPoint.text);

            result.OkButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => Player.SceneLoads.Count(x => x == "GvGTopScene") == 1, 10), "not back to the top" + Errors());
        }
    }
}
