/*
 * Tests for the timeline screens: the team timeline's page of entries, giving and taking back a
 * like, an entry's comment list, a post on the team timeline, and the list of everyone's newest
 * entries. Each test starts with TeamTradeHost.Begin, so the server answers from this folder's
 * data, and Dispose resets the Photon cloud and the player after it. Tests that set one entry
 * directly build it with Entry.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Timeline;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.TeamTrade
{
    /// <summary>
    /// The team timeline: its page of entries, a like given and taken back, an entry's comments,
    /// a post; and the list of everyone's newest entries.
    /// </summary>
    public class TimelineTests : IDisposable
    {
        public void Dispose()
        {
            TeamTradeHost.End();
        }

        /// <summary>
        /// Entry 31 belongs to player 2002 with 2 likes and 3 comments by default. The like test
        /// expects 2 to become 3, and the comment test expects three comments.
        /// </summary>
        private static TimelineEntryDto Entry(int likes = 2, bool liked = false)
        {
            return new TimelineEntryDto { Id = 31, EntryUid = 2002, Nickname = "ふたり目", Comment = "よろしく", CommentCount = 3, LikeCount = likes, IsClickedLike = liked, AttachmentCategory = TimelineAttachmentCategory.なし };
        }

        [Fact]
        public void TeamTimelineShowsTheTeamsEntries()
        {
            TeamTradeHost.Begin();
            // IsTeam set to true sends the manager to the team timeline; BackAction is an empty
            // action.
            GlobalObject.Instance.TimelineSceneParams = new TimelineSceneParams { IsTeam = true, BackAction = () => { } };

            var manager = new GameObject("UITimelineManager").AddComponent<UITimelineManager>();
            // The panel prefab holds the entry prefab, which holds the character icon prefab.
            // Prefab fills each of them while it is still inactive.
            manager.TimelinePanelPrefab = TeamTradeHost.Prefab<UITimelineController>(panel =>
                panel.EntryPrefab = TeamTradeHost.Prefab<TimelineEntryPrefabController>(entry => entry.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>()));

            UITimelineController timeline = null;
            // The panel is found by its header naming the team, and the assignment inside the
            // lambda keeps the panel that was found for the later waits.
            TeamTradeHost.Until(() => (timeline = UnityEngine.Object.FindObjectsOfType<UITimelineController>().FirstOrDefault(x => x.HeaderText.text == "炎の団のタイムライン")) != null, "no team timeline");
            TeamTradeHost.Until(() => timeline.UIScrollViewController.ContentCount == 2, "entries not listed");
            var entries = timeline.UIScrollViewController.GetComponentsInChildren<TimelineEntryPrefabController>();
            // The entries are listed before they are filled, so the test waits until every post
            // time has text.
            TeamTradeHost.Until(() => entries.All(x => x.PostTime.text != ""), "entries not filled");
            // Sorting by Id descending puts entry 31 before entry 30.
            Assert.Equal(new[] { "よろしく", "結成しました" }, entries.OrderByDescending(x => x.Entry.Id).Select(x => x.PostText.text));
            Assert.Equal("2000年02月01日 10:00", entries.Single(x => x.Entry.Id == 31).PostTime.text);
            Assert.All(entries, x => Assert.True(x.IsTeam));
            // Entry 30 shows no like panel on the team timeline.
            Assert.False(entries.Single(x => x.Entry.Id == 30).LikeButtonPanel.activeSelf);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>A like counts once the server took it; a second tap takes it back.</summary>
        [Fact]
        public void LikeIsGivenAndTakenBackOnTheTeamTimeline()
        {
            TeamTradeHost.Begin();
            var entry = new GameObject("entry").AddComponent<TimelineEntryPrefabController>();
            entry.LikeButton = TeamTradeHost.LabelledButton("LikeButton");
            // Set is a coroutine and runs on the frame loop, so the test waits until the post text
            // shows.
            entry.StartCoroutine(entry.Set(Entry(), true));
            TeamTradeHost.Until(() => entry.PostText.text == "よろしく", "entry not set");

            entry.OnClickLike();
            // The like only counts once the server has answered, raising the count from 2 to 3 and
            // relabelling the button.
            TeamTradeHost.Until(() => entry.Entry.IsClickedLike, "no like");
            Assert.Equal(3, entry.Entry.LikeCount);
            Assert.Equal("いーね済", entry.LikeButton.GetComponentInChildren<UnityEngine.UI.Text>().text);

            // A second tap takes the like back, and the count returns from 3 to 2.
            entry.OnClickLike();
            TeamTradeHost.Until(() => !entry.Entry.IsClickedLike, "like not taken back");
            Assert.Equal(2, entry.Entry.LikeCount);
        }

        [Fact]
        public void CommentListShowsTheEntrysComments()
        {
            TeamTradeHost.Begin();
            var entry = new GameObject("entry").AddComponent<TimelineEntryPrefabController>();
            entry.StartCoroutine(entry.Set(Entry(), true));
            TeamTradeHost.Until(() => entry.PostText.text == "よろしく", "entry not set");
            var list = new GameObject("comments").AddComponent<TimelineCommentListPrefabController>();

            list.Set(entry, () => { });

            TeamTradeHost.Until(() => list.ScrollViewController.ContentCount == 3, "comments not listed");
            var comments = UnityEngine.Object.FindObjectsOfType<TimelineCommentPrefabController>();
            // FindObjectsOfType gives no set order, so the test sorts. OrderBy on x != "こちらこそ"
            // puts that comment first, since false sorts before true; ThenBy puts "よろしくね" second;
            // "追記" comes last.
            Assert.Equal(new[] { "こちらこそ", "よろしくね", "追記" }, comments.Select(x => x.CommentText.text).OrderBy(x => x != "こちらこそ").ThenBy(x => x != "よろしくね"));
            // That comment shows no delete button.
            Assert.False(comments.Single(x => x.CommentText.text == "よろしくね").DeleteButton.gameObject.activeSelf);
        }

        [Fact]
        public void PostOnTheTeamTimelineHandsBackTheServersEntry()
        {
            TeamTradeHost.Begin();
            var post = new GameObject("post").AddComponent<TimelinePostPanelController>();
            object posted = null;
            post.StartCoroutine(post.Set(new TimelinePostParams { IsTeam = true, PostType = TimelinePostPanelController.PostType.投稿する }, x => posted = x));
            // One frame runs so that the post coroutine gets going before text is typed.
            Player.Step();
            post.InputField.text = "集合！";

            post.PostButton.onClick.Invoke();

            TeamTradeHost.Until(() => posted != null, "nothing posted");
            // The callback receives the entry the server returned, with Id 32 and the typed
            // comment.
            Assert.Equal(32, ((TimelineEntryDto)posted).Id);
            Assert.Equal("集合！", ((TimelineEntryDto)posted).Comment);
        }

        [Fact]
        public void EveryonesListShowsTheNewestEntries()
        {
            TeamTradeHost.Begin();
            var root = new GameObject("TimelineListScene");
            // The root and each panel stay inactive while their fields are assigned, so the
            // components find them filled when root is activated.
            root.SetActive(false);
            var list = root.AddComponent<UITimelineListManager>();
            list.Buttons = Enumerable.Range(0, 3).Select(i => TeamTradeHost.LabelledButton("button" + i)).ToArray();
            list.ListPanelControllers = new[] { TimelineListType.人気, TimelineListType.フレンドとチーム, TimelineListType.新着 }.Select(type =>
            {
                var panelObject = new GameObject(type.ToString());
                panelObject.SetActive(false);
                panelObject.AddComponent<CanvasGroup>();
                var panel = panelObject.AddComponent<UITimelineListPanelController>();
                panel.Type = type;
                return panel;
            }).ToArray();
            root.SetActive(true);

            // The panel is picked by the enum's int value, which indexes into the array in its
            // build order.
            var newest = list.ListPanelControllers[(int)TimelineListType.新着];
            TeamTradeHost.Until(() => newest.UIScrollViewController.ContentCount == 2, "newest entries not listed");
            // The list opens on the newest tab, and the first panel stays inactive.
            Assert.Equal(TimelineListType.新着, list.CurrentType);
            Assert.False(list.ListPanelControllers[0].gameObject.activeSelf);
            Assert.Equal(new[] { "はじめまして", "おはよう" }, UnityEngine.Object.FindObjectsOfType<TimelineEntryPrefabController>().OrderByDescending(x => x.Entry.Id).Select(x => x.PostText.text));
        }
    }
}
