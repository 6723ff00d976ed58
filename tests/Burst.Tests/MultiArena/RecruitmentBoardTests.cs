using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Burst.Tests.Start;
using Burst.Tests.TeamTrade;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.MultiArena
{
    /// <summary>
    /// The recruitment board scene (a team's recruitments, seen by one who may join) on this part's
    /// data: its board manager and the search conditions' manager with their toggles, named by the
    /// values they stand for as the scene names them.
    /// </summary>
    public class RecruitmentBoardTests : IDisposable
    {
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "MultiArena", "data");
        private readonly ConcurrentQueue<string> _posted = new ConcurrentQueue<string>();
        private readonly Action<string, string> _record;

        public RecruitmentBoardTests()
        {
            _record = (path, body) => _posted.Enqueue(path + " " + body);
            StartHost.Server.Posted += _record;
        }

        public void Dispose()
        {
            StartHost.Server.Posted -= _record;
            TeamTradeHost.End();
        }

        private static void Toggles(ToggleGroup group, int count)
        {
            for (var i = 0; i < count; i++)
            {
                var toggle = new GameObject(i.ToString()).AddComponent<Toggle>();
                toggle.transform.SetParent(group.transform, false);
            }
        }

        private static string[] Listed(RecruitmentBoardManager board)
        {
            return board.RecruitmentBoardController.UIScrollViewController.GetComponentsInChildren<RecruiterPrefabController>()
                .Select(x => x.TeamNameText.text + " " + x.MemberCountText.text + " " + x.AverageRankText.text).ToArray();
        }

        /// <summary>
        /// The board lists the server's recruitments; the conditions' screen shows the board's
        /// conditions (all, all), the member count and average rank toggled on become the board's,
        /// and its OK searches with them in ascending order: the board lists the search's answer.
        /// </summary>
        [Fact]
        public void TheBoardListsTheRecruitmentsAndSearchesWithTheConditionsToggled()
        {
            TeamTradeHost.Begin();
            StartHost.Serve(Data);
            new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
            var scene = new GameObject("RecruitmentBoardScene");
            scene.SetActive(false);
            var board = scene.AddComponent<RecruitmentBoardManager>();
            board.ProfilePrefab = TeamTradeHost.ProfilePrefab();
            board.RecruitmentBoardController.RecruiterPrefab = TeamTradeHost.Prefab<RecruiterPrefabController>(x => x.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>());
            var search = scene.AddComponent<RecruiterSearchConditionManager>();
            Toggles(search.MemberCountToggleGroup, 5);
            Toggles(search.AverageRankToggleGroup, 4);
            // The panels as the scene holds them: hidden until the board's state shows one.
            foreach (var panel in new Component[] { board.RecruitmentBoardController, board.TeamMemberController, board.InputController,
                         board.CandidateController, board.InRequestController, search.Controller })
                panel.gameObject.SetActive(false);
            scene.SetActive(true);
            TeamTradeHost.Until(() => Listed(board).Length == 2, "no recruitments listed");
            Player.Step();
            Assert.Equal(new[] { "草原の団 メンバー数：<color=white>2</color>/5 平均Rank：30", "山岳の団 メンバー数：<color=white>1</color>/5 平均Rank：120" }, Listed(board));

            board.RecruitmentBoardController.SearchConditionButton.onClick.Invoke();
            Player.Step();
            Assert.True(search.Controller.gameObject.activeSelf);
            Assert.Equal(new[] { true, false }, new[] { "0", "1" }.Select(x => search.MemberCountToggleGroup.transform.Find(x).GetComponent<Toggle>().isOn));
            search.MemberCountToggleGroup.transform.Find("0").GetComponent<Toggle>().isOn = false;
            search.MemberCountToggleGroup.transform.Find("3").GetComponent<Toggle>().isOn = true;
            search.AverageRankToggleGroup.transform.Find("0").GetComponent<Toggle>().isOn = false;
            search.AverageRankToggleGroup.transform.Find("2").GetComponent<Toggle>().isOn = true;
            Assert.Equal((3, AverageRankCondition.平均50から99), (board.MemberCount.Value, board.AverageRankCondition.Value));

            // The OK button (wired to OnClickOk in the scene) and the end of the hide clip.
            search.Controller.OnClickOk();
            search.Controller.OnHideEnd();
            TeamTradeHost.Until(() => Listed(board).SequenceEqual(new[] { "湖畔の団 メンバー数：<color=white>3</color>/5 平均Rank：70" }), "the search's answer not listed");
            Assert.Equal(new[] { "/api/RecruitmentBoardApi/GetRecruitmentBoard {\"MemberCount\":3,\"AverageRankCondition\":2,\"OrderType\":0}" },
                _posted.Where(x => x.Contains("RecruitmentBoardApi")));
            Assert.False(search.Controller.gameObject.activeSelf);
            Assert.Empty(Player.Exceptions);
        }
    }
}
