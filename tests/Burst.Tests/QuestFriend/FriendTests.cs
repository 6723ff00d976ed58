/*
 * Checks the friend list scene and the friend button. The list test builds the scene inactive,
 * fills in its tab buttons and list panels, then activates it and reads the friends, the tab
 * labels and the empty panel of the request tab. The button tests set a friend's status, open the
 * confirmation notice and press one of its buttons. They then check which request path was posted
 * and the status left afterwards.
 */
using System;
using System.Linq;
using Assets.Scripts.UI;
using Burst.Shared.Dto.Friend;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The friend list with its three tabs, and the friend button's requests: apply, cancel,
    /// approve, reject, delete and favourites, each confirmed first and posted to its path.
    /// </summary>
    public class FriendTests : QuestFriendHost
    {

        /// <summary>
        /// A tab needs an Image, a Button and a child Text, because the tab label is read and
        /// checked through GetComponentInChildren&lt;Text&gt;.
        /// </summary>
        private static Button TabButton(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<Image>();
            new GameObject("label").AddComponent<Text>().transform.SetParent(go.transform, false);
            return go.AddComponent<Button>();
        }

        [Fact]
        public void FriendListShowsTheFriendsAndCountsTheRequestsOnTheirTabs()
        {
            BeginOnQuestFriendData();
            var go = new GameObject("FriendScene");
            // Kept inactive while the fields below are assigned, so the manager starts only once
            // its tabs and panels exist.
            go.SetActive(false);
            var manager = go.AddComponent<UIFriendManager>();
            manager.Buttons = new[] { TabButton("friends"), TabButton("applied"), TabButton("requests") };
            manager.ListPanels = new[] { new GameObject("list0"), new GameObject("list1"), new GameObject("list2") };
            manager.FriendScrollViewControllers = manager.ListPanels.Select(x => x.AddComponent<FriendScrollViewController>()).ToArray();
            go.SetActive(true);

            Assert.True(Player.RunUntil(() => manager.FriendScrollViewControllers[0].Datas != null, 10), "no friends");
            Assert.Equal(new[] { "ともだち", "なかま" }, manager.FriendScrollViewControllers[0].Datas.Select(x => x.NickName));
            Assert.Equal("現在のフレンド人数: 2/50", GlobalNavigatorSettings.Instance.PageSubTitle);
            // Only the applied tab shows a count, one request on a new line; the pending tab shows
            // none.
            Assert.Equal(new[] { "フレンド", "申請中" + Environment.NewLine + "(1件)", "承認待ち" },
                manager.Buttons.Select(x => x.GetComponentInChildren<Text>().text));

            // The third tab has no pending requests, so its empty panel and text come up and the
            // search button is hidden.
            manager.Buttons[2].onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.EmptyPanel.activeSelf, 5), "no empty panel");
            Assert.Equal("フレンドを申請されている相手がいないよ！", manager.EmptyText.text);
            Assert.False(manager.FriendSearchButton.gameObject.activeSelf);
            // All tabs come from a single GetFriendInfo request.
            Assert.Equal(new[] { "/api/FriendApi/GetFriendInfo 200" }, Requests("/api/FriendApi/GetFriendInfo"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A status decides the notice title and the request. OK applies, cancels or approves. On a
        /// pending approval the other button rejects, and cancel sends nothing and leaves the
        /// status as it was.
        /// </summary>
        [Theory]
        [InlineData(FriendStatus.申請可能, false, "フレンド申請", "ok", "ApplyFriend", FriendStatus.申請中)]
        [InlineData(FriendStatus.申請中, false, "フレンド申請中です", "ok", "CancelFriend", FriendStatus.申請可能)]
        [InlineData(FriendStatus.承認待ち, false, "フレンド承認待ち", "ok", "ApproveFriend", FriendStatus.フレンド)]
        [InlineData(FriendStatus.承認待ち, false, "フレンド承認待ち", "other", "RejectFriend", FriendStatus.申請可能)]
        [InlineData(FriendStatus.承認待ち, false, "フレンド承認待ち", "cancel", null, FriendStatus.承認待ち)]
        public void TheButtonConfirmsThenPostsTheActionOfTheStatus(FriendStatus status, bool favorite, string title, string choice, string path, FriendStatus after)
        {
            // Every action path answers with no data, so only the status change after a request is
            // checked.
            BeginOnQuestFriendData(Answers(
                ("api/FriendApi/ApplyFriend", null, null), ("api/FriendApi/CancelFriend", null, null),
                ("api/FriendApi/ApproveFriend", null, null), ("api/FriendApi/RejectFriend", null, null)));
            var button = new GameObject("FriendButton").AddComponent<FriendButtonController>();
            button.Set(new FriendUserDto { Uid = 2002, NickName = "ともだち", FriendStatus = status, IsFavorite = favorite });

            button.Button.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal(title, notice.TitleText.text);
            Press(choice == "ok" ? notice.OkButton : choice == "other" ? notice.OtherButton : notice.CancelButton);

            if (path != null)
            {
                Assert.True(Player.RunUntil(() => Requests("/api/FriendApi/" + path).Any(), 10), "no request");
            }
            // A further half second lets any late request or status change land before the counts
            // are read.
            Player.RunUntil(() => false, 0.5);
            Assert.Equal(after, button.FriendStatus.Value);
            // Summed over the four paths: one request for an action and none for the cancel.
            Assert.Equal(path == null ? 0 : 1, new[] { "ApplyFriend", "CancelFriend", "ApproveFriend", "RejectFriend" }.Sum(x => Requests("/api/FriendApi/" + x).Length));
            Assert.Empty(Player.Exceptions);
        }
    
        /// <summary>
        /// The first OK on deleting a favourite only brings a second notice about the favourite
        /// setting. DeleteFriend is sent only after the second OK, and the friend then returns to
        /// applicable.
        /// </summary>
        [Fact]
        public void AFavouriteFriendIsDeletedOnlyAfterASecondConfirmation()
        {
            BeginOnQuestFriendData(Answers(("api/FriendApi/DeleteFriend", null, null)));
            var button = new GameObject("FriendButton").AddComponent<FriendButtonController>();
            button.Set(new FriendUserDto { Uid = 2002, NickName = "ともだち", FriendStatus = FriendStatus.フレンド, IsFavorite = true });
            var notice = NoticeManager.Instance.NoticeShortController;

            button.OnClickDelete();
            Assert.Equal("フレンド解除", notice.TitleText.text);
            Press(notice.OkButton);
            Assert.Contains("お気に入り設定中", notice.DetailText.text);
            Assert.Empty(Requests("/api/FriendApi/DeleteFriend"));
            Press(notice.OkButton);

            Assert.True(Player.RunUntil(() => button.FriendStatus.Value == FriendStatus.申請可能, 10), "not deleted");
            Assert.Single(Requests("/api/FriendApi/DeleteFriend"));
        }

        /// <summary>A friend set as favourite on the screen is offered the removal on the next tap.</summary>
        [Fact]
        public void AFriendSetAsFavouriteIsOfferedTheRemovalNext()
        {
            BeginOnQuestFriendData(Answers(("api/FriendApi/AddFavorite", null, null), ("api/FriendApi/DeleteFavorite", null, null)));
            var button = new GameObject("FriendButton").AddComponent<FriendButtonController>();
            button.Set(new FriendUserDto { Uid = 2002, NickName = "ともだち", FriendStatus = FriendStatus.フレンド, IsFavorite = false });
            var notice = NoticeManager.Instance.NoticeShortController;

            button.OnClickFavorite();
            Assert.Equal("お気に入り設定", notice.TitleText.text);
            Press(notice.OkButton);
            Assert.True(Player.RunUntil(() => button.IsFavorite.Value, 10), "not set");
            Press(notice.OkButton);

            // With the favourite now set, the same call offers the removal instead, and each of
            // the two paths is posted once.
            button.OnClickFavorite();
            Assert.Equal("お気に入り解除", notice.TitleText.text);
            Press(notice.OkButton);
            Assert.True(Player.RunUntil(() => !button.IsFavorite.Value, 10), "not removed");
            Assert.Single(Requests("/api/FriendApi/AddFavorite"));
            Assert.Single(Requests("/api/FriendApi/DeleteFavorite"));
        }
    }
}
