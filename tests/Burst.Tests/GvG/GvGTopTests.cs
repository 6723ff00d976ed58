using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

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
    }
}
