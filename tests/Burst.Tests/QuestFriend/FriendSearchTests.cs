/*
 * Checks the friend search screen: opening it loads the recommended players. The search button
 * then does one of three things: it sends a search, it reloads the recommendations for an empty
 * input, or it refuses the input with a notice and sends nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// Friend search: the friend count and recommended players on opening, a search by ID or
    /// nickname, and the inputs it refuses.
    /// </summary>
    public class FriendSearchTests : QuestFriendHost
    {
        /// <summary>
        /// Signs in on this part's data and waits until the recommended list holds its one player,
        /// so every test starts from a loaded screen.
        /// </summary>
        private static UIFriendSearchManager Open()
        {
            BeginOnQuestFriendData();
            var manager = new GameObject("FriendSearch").AddComponent<UIFriendSearchManager>();
            Assert.True(Player.RunUntil(() => manager.UIScrollViewController.ContentCount == 1, 10), "no recommended players");
            return manager;
        }

        [Fact]
        public void SearchShowsTheFirstHitAndOffersTheRest()
        {
            var manager = Open();
            Assert.Equal("あなたのIDは<color=yellow>1001</color>です。", manager.MyIdText.text);
            Assert.Equal("現在のフレンド人数: 2/50", GlobalNavigatorSettings.Instance.PageSubTitle);
            manager.MoreUserButton.gameObject.SetActive(false); // as the scene holds it

            // A nickname padded with spaces still leads to a search.
            manager.InputText.text = " なかま ";
            manager.SearchButton.onClick.Invoke();

            Assert.True(Player.RunUntil(() => manager.DisplayText.text == "検索結果", 10), "no result");
            Assert.True(manager.MoreUserButton.gameObject.activeSelf);
            // The first hit fills the scroll view while the rest stay behind the more button, and
            // a single search request is made.
            Assert.True(Player.RunUntil(() => manager.UIScrollViewController.ContentCount == 1 && Requests("/api/FriendApi/SearchFriend").Length == 1, 10));

            manager.MoreUserButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.UserListScrollViewController.ContentCount == 2, 10), "no full list");
            Assert.True(manager.UserListPanel.activeSelf);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// An empty input reloads the recommendations. One letter is too short, thirteen are too
        /// long, and 1001 is the signed-in player's own ID, so those three only show a notice. 1002
        /// is searched.
        /// </summary>
        [Theory]
        [InlineData("", null, "/api/FriendApi/GetRecommendUsers")]
        [InlineData("a", "2文字以上入力してください。", null)]
        [InlineData("1234567890123", "12文字以下で入力してください。", null)]
        [InlineData("1001", "自分のIDです。", null)]
        [InlineData("1002", null, "/api/FriendApi/SearchFriend")]
        public void AnInputIsSearchedOnlyWhenItCanFindAnotherPlayer(string input, string error, string path)
        {
            var manager = Open();
            // Counted after opening, so only a reload caused by the input adds to it.
            var recommended = Requests("/api/FriendApi/GetRecommendUsers").Length;

            manager.InputText.text = input;
            manager.SearchButton.onClick.Invoke();
            // A full second passes so that any request or notice caused by the input has come
            // before the checks.
            Player.RunUntil(() => false, 1);

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal(error != null, notice.gameObject.activeSelf);
            if (error != null) Assert.Equal(error, notice.DetailText.text);
            Assert.Equal(path == "/api/FriendApi/SearchFriend" ? 1 : 0, Requests("/api/FriendApi/SearchFriend").Length);
            Assert.Equal(recommended + (path == "/api/FriendApi/GetRecommendUsers" ? 1 : 0), Requests("/api/FriendApi/GetRecommendUsers").Length);
        }
    }
}
