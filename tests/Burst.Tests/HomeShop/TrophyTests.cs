/*
 * Builds a trophy panel the way the profile holds it: a category area and a detail area, with
 * their scroll contents under the panel. It then waits for the server's two categories. Opening
 * one category lists its trophies with got/total counts per grade, and the gold button narrows the
 * list. The profile target is set to the signed-in player's uid before the panel is built.
 */
using System;
using System.Linq;
using Burst.Shared.Common;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class TrophyTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>
        /// The profile's trophy panel: categories from the server; a tapped category opens its
        /// trophies with the got/total counts of each grade, and a grade button filters them.
        /// </summary>
        [Fact]
        public void CategoryOpensItsTrophiesCountedByGrade()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            // The same uid as the signed-in player.
            GlobalObject.Instance.ProfileTargetUid = 9;
            // As in the profile: the category and detail areas, and their lists, sit under the panel.
            var panel = new GameObject("TrophyPanel");
            var trophy = panel.AddComponent<UITrophyController>();
            trophy.CategoryController = new GameObject("CategoryArea").AddComponent<UITrophyCategoryController>();
            trophy.DetailController = new GameObject("DetailArea").AddComponent<UITrophyDetailController>();
            trophy.CategoryController.transform.SetParent(panel.transform, false);
            trophy.DetailController.transform.SetParent(panel.transform, false);
            // Both scroll contents are moved under the panel so that the panel's
            // GetComponentsInChildren finds the rows they create.
            trophy.CategoryController.UIScrollViewController.ScrollViewContent.transform.SetParent(panel.transform, false);
            trophy.DetailController.UIScrollViewController.ScrollViewContent.transform.SetParent(panel.transform, false);

            UITrophyCategoryPrefabController[] categories = null;
            Assert.True(Player.RunUntil(() => (categories = panel.GetComponentsInChildren<UITrophyCategoryPrefabController>()).Length == 2, 10), "no categories");
            // The title helper wraps the nickname in a size-42 tag.
            Assert.Equal("<size=42>とても長いプレイヤーの名前のトロフィー</size>", UITrophyController.GetTrophyTitleText(trophy.TargetNickname));
            var party = categories.Single(x => x.TitleText.text == "パーティ");
            Assert.Equal("2/4", party.CountText.text);
            // 2 of the category's 4 trophies got gives 50%.
            Assert.Equal("<color=yellow>50%</color>", party.RateText.text);
            Player.Step();

            party.Button.onClick.Invoke();

            var detail = trophy.DetailController;
            Assert.True(Player.RunUntil(() => detail.UIScrollViewController.ContentCount == 4, 10), "no trophies");
            Assert.Equal(AppCode.TrophyCategory.パーティ, trophy.Category);
            Assert.Equal("2/4", detail.AllCountText.text);
            Assert.Equal("1/2", detail.GoldCountText.text);
            Assert.Equal("0/1", detail.SilverCountText.text);
            // The grades add up to the total: got 1 + 0 + 1 = 2, and total 2 + 1 + 1 = 4.
            Assert.Equal("1/1", detail.BronzeCountText.text);

            detail.GoldButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => detail.UIScrollViewController.ContentCount == 2, 10), "not filtered");
            Assert.Empty(Player.Exceptions);
        }
    }
}
