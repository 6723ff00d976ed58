/*
 * Drives the character collection screen for signed-in user 9 on the home shop host's data. The
 * tests turn its pages with simulated swipes on its scroll view.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class CollectionTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>
        /// Each icon is named by its id. Sorting makes the check independent of the order of the
        /// children.
        /// </summary>
        private static int[] ShownIds(UIScrollViewController list)
        {
            return list.ScrollViewContent.GetComponentsInChildren<UICollectIconPrefabController>().Select(x => int.Parse(x.name)).OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// Runs a whole drag in one go. As the steps below show, a negative x moves to the next
        /// page and a positive x moves to the previous one.
        /// </summary>
        private static void Swipe(UIScrollViewController list, float x)
        {
            var swipe = new PointerEventData(EventSystem.current) { delta = new Vector2(x, 0) };
            list.OnBeginDrag(swipe);
            list.OnDrag(swipe);
            list.OnEndDrag(swipe);
        }

        /// <summary>
        /// The collection counts the characters got, shows 50 a page, and a swipe turns the page,
        /// from the last back to the first.
        /// </summary>
        [Fact]
        public void CollectionShowsFiftyAPageAndSwipesRoundThePages()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var collection = new GameObject("UICollectionController").AddComponent<UICollectionController>();
            var list = collection.UIScrollViewController;
            // The 120 characters fall into pages of 50, 50 and 20, holding ids 1-50, 51-100 and
            // 101-120.
            Assert.True(Player.RunUntil(() => list.ContentCount == 50, 10), "no first page");
            Player.Step();
            Assert.Equal("60 / 120", collection.CountText.text);
            Assert.Equal(Enumerable.Range(1, 50), ShownIds(list));

            Swipe(list, -200);
            Assert.True(Player.RunUntil(() => ShownIds(list).SequenceEqual(Enumerable.Range(51, 50)), 10), "no second page");
            Swipe(list, -200);
            Assert.True(Player.RunUntil(() => ShownIds(list).SequenceEqual(Enumerable.Range(101, 20)), 10), "no last page");

            // Moving next from the last page wraps to the first page, and moving back from the
            // first page wraps to the last.
            Swipe(list, -200);
            Assert.True(Player.RunUntil(() => ShownIds(list).SequenceEqual(Enumerable.Range(1, 50)), 10), "no wrap to the first page");
            Swipe(list, 200);
            Assert.True(Player.RunUntil(() => ShownIds(list).SequenceEqual(Enumerable.Range(101, 20)), 10), "no wrap back to the last page");
            Assert.Empty(Player.Exceptions);
        }
    }
}
