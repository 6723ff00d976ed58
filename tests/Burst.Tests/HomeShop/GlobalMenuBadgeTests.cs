/*
 * Checks that footer menu badges follow the "new" balloons of their sub menus. The controller's
 * private balloon and animator fields are read by reflection. All six balloons are hidden, two are
 * shown, and frames run. Then both the badge properties and each menu animator's "Badge" bool are
 * compared, before and after one balloon is hidden again.
 */
using System;
using System.Reflection;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class GlobalMenuBadgeTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>
        /// A footer menu shows its badge while any "new" balloon of its sub menu shows, and drops
        /// it once none does.
        /// </summary>
        [Fact]
        public void MenuBadgeFollowsTheBalloonsOfItsSubMenu()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var badges = new GameObject("GlobalMenuButtonBadge").AddComponent<GlobalMenuButtonBadgeController>();
            // Reads a private instance field by name and casts it; GetField returns null for an
            // unknown name, so a misspelt name fails here with an exception.
            GameObject Field(string name) => (GameObject)typeof(GlobalMenuButtonBadgeController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(badges);
            Animator Menu(string name) => (Animator)typeof(GlobalMenuButtonBadgeController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(badges);
            // The scene shows no balloon until something new arrives.
            foreach (var balloon in new[] { "PartyFusionSubMenuBalloon", "PartyPlusSubMenuBalloon", "ShopLimitedSubMenuBalloon", "TalkSubMenuBalloon", "FriendListSubMenuBalloon", "TeamTimelineSubMenuBalloon" })
            {
                Field(balloon).SetActive(false);
            }

            Field("TalkSubMenuBalloon").SetActive(true);
            Field("PartyPlusSubMenuBalloon").SetActive(true);
            // Two frames run before the first check, while the later drop is checked after a
            // single frame.
            Player.Step();
            Player.Step();

            // Talk's balloon badges the friend menu and PartyPlus's the party menu; shop and team
            // stay off because their balloons remain hidden.
            Assert.True(badges.FriendMenuBadge);
            Assert.True(badges.PartyMenuBadge);
            Assert.False(badges.ShopMenuBadge);
            Assert.False(badges.TeamMenuBadge);
            Assert.True(Menu("FriendMenuButtonAnimator").GetBool("Badge"));
            Assert.False(Menu("ShopMenuButtonAnimator").GetBool("Badge"));

            // Talk was the only friend-side balloon shown, so hiding it must clear both the friend
            // badge and its animator bool.
            Field("TalkSubMenuBalloon").SetActive(false);
            Player.Step();
            Assert.False(badges.FriendMenuBadge);
            Assert.False(Menu("FriendMenuButtonAnimator").GetBool("Badge"));
        }
    }
}
