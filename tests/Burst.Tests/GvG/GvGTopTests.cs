using System.Linq;
using Burst.Tests.TeamTrade;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The guild war's top screen (GvGTopScene) on the server's top data: the war's phase decides
    /// the texts and where the button leads.
    /// </summary>
    public class GvGTopTests : GvGHost
    {
        private static UIGvGTopManager OpenTop()
        {
            BeginOnGvGData();
            // The scene keeps every panel hidden until the top data comes.
            var root = new GameObject("UIGvGTopManager");
            root.SetActive(false);
            var manager = root.AddComponent<UIGvGTopManager>();
            foreach (var panel in new Component[] { manager.TopController, manager.SanctuarySelectController, manager.MenuWarSituationController,
                manager.MenuSanctuarySituationController, manager.MenuQuestTicketController, manager.MenuBossConfirmController,
                manager.FirstRoundRankingController, manager.SecondRoundRankingController, manager.FinalRankingController })
            {
                panel.gameObject.SetActive(false);
            }
            // A description page of the project's prefab, with its team ranking panel.
            var page = new GameObject("TopDescriptionPrefab");
            page.SetActive(false);
            page.AddComponent<GvGTopDescriptionPrefabController>();
            manager.TopController.TopDescriptionPrefab = page;
            root.SetActive(true);
            Assert.True(Player.RunUntil(() => manager.ApiController.GvGTopDto != null && manager.TopController.gameObject.activeSelf, 10),
                "no top" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Player.Step();
            return manager;
        }

        /// <summary>
        /// First round running: the war's id is kept, the first page tells the entered sanctuary and
        /// the pass line (3 teams of the water sanctuary and 500 pt), and the button leads to the
        /// first round's scene.
        /// </summary>
        [Fact]
        public void DuringTheFirstRoundTheTopShowsThePassLineAndLeadsToTheFirstRound()
        {
            var manager = OpenTop();
            var top = manager.TopController;

            Assert.Equal(31, GlobalObject.Instance.GvGId);
            Assert.Equal("戦場へ向かう", top.SanctuarySelectButtonText.text);
            Assert.True(top.SanctuarySelectButton.interactable);
            var first = top.UIScrollViewController.GetComponentsInChildren<GvGTopDescriptionPrefabController>(true).First();
            Assert.Contains("【水の聖域】", first.StatusText.text);
            Assert.Contains("3位以上＋500pt以上で予選通過", first.StatusText.text);

            top.SanctuarySelectButton.onClick.Invoke();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("GvGFirstRoundScene"), 10), "no first round" + string.Join(",", Player.SceneLoads) + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.False(manager.IsChangeBgmWhenDestroy);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The sanctuaries' situation opened and the water sanctuary's row tapped: its first round
        /// ranking (the server's four teams) fills a row a team, the three passing with the pass
        /// line up and the fourth with it down, under the sanctuary's title; the own team's tab is
        /// open (the team is in that sanctuary) and its tap asks again with the tab selected.
        /// </summary>
        [Fact]
        public void ASanctuarysRowOpensItsFirstRoundRanking()
        {
            var manager = OpenTop();
            var situation = manager.MenuSanctuarySituationController;
            situation.GvGSanctuarySituationPrefab = TeamTradeHost.Prefab<GvGSanctuarySituationPrefabController>(x =>
            {
                x.SanctuaryIcons = Enumerable.Range(1, 6).Select(i => new Sprite()).ToArray();
                x.TextPanels = new[] { new GameObject("Count"), new GameObject("Condition") };
                x.Texts = Enumerable.Range(0, 3).Select(i => new GameObject("Text" + i).AddComponent<Text>()).ToArray();
            });
            var ranking = manager.FirstRoundRankingController;
            ranking.MenuButtons = Enumerable.Range(0, 3).Select(i =>
            {
                var tab = new GameObject("Tab" + i);
                tab.AddComponent<Image>();
                new GameObject("Label").AddComponent<Text>().transform.SetParent(tab.transform, false);
                return tab.AddComponent<Button>();
            }).ToArray();
            ranking.GvGTeamRankingPrefab = TeamTradeHost.Prefab<GvGTeamRankingPrefabController>(x => x.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>());
            manager.OnGoMenuClick(situation, null);
            Assert.True(Player.RunUntil(() => situation.gameObject.activeSelf && situation.GetComponentsInChildren<GvGSanctuarySituationPrefabController>().Length == 6, 10), "no situation");
            Player.Step();

            situation.GetComponentsInChildren<GvGSanctuarySituationPrefabController>()[3].Button.onClick.Invoke();

            Assert.True(Player.RunUntil(() => ranking.gameObject.activeSelf && Requests("/api/GvGTopApi/GetTeamRanking").Length == 1 && ranking.MenuButtons[0].interactable, 10), "no ranking" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            Assert.Equal(GvGSanctuaryType.水の聖域, ranking.CurrentSanctuaryType);
            Assert.Equal("水の聖域　予選状況", GlobalNavigatorController.Instance.TitleText.text);
            Assert.Equal("3位以上＋500pt以上で予選通過", GlobalNavigatorController.Instance.SubTitleText.text);
            var rows = ranking.ScrollViewContent.GetComponentsInChildren<GvGTeamRankingPrefabController>();
            Assert.Equal(new[] { "1位 紅蓮", "2位 蒼天", "3位 翠嵐", "4位 白夜" }, rows.Select(x => x.RankText.text + " " + x.TeamnameText.text));
            Assert.Equal(new[] { 1f, 1f, 1f, -1f }, rows.Select(x => x.PassLineIcon.transform.localScale.y));
            Assert.True(ranking.MenuButtons[2].interactable);

            ranking.MenuButtons[2].onClick.Invoke();
            Assert.Same(ranking.OnImage, ranking.MenuButtons[2].GetComponent<Image>().sprite);
            Assert.True(Player.RunUntil(() => ranking.MenuButtons[0].interactable, 10), "no second load");
            Assert.Equal(2, Requests("/api/GvGTopApi/GetTeamRanking").Length);
            Assert.Empty(Player.Exceptions);
        }
    }
}
