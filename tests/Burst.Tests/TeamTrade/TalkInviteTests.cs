using System;
using System.Linq;
using Burst.Shared.Dto.TalkList;
using Burst.Tests.HomeShop;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.TeamTrade
{
    /// <summary>Talk lists and a talk, and the invite campaign with its code.</summary>
    public class TalkInviteTests : IDisposable
    {
        private static readonly string NL = Environment.NewLine;

        public void Dispose()
        {
            TeamTradeHost.End();
        }

        [Fact]
        public void TalkListShowsTheFriendsTalks()
        {
            TeamTradeHost.Begin();
            var root = new GameObject("TalkListScene");
            root.SetActive(false);
            var talks = root.AddComponent<UITalkListManager>();
            talks.Buttons = Enumerable.Range(0, 2).Select(i => new GameObject("tab" + i).AddComponent<UnityEngine.UI.Button>()).ToArray();
            talks.ScrollViews = Enumerable.Range(0, 2).Select(i =>
            {
                var view = new GameObject("view" + i);
                new GameObject("list").AddComponent<TalkListScrollViewController>().transform.SetParent(view.transform, false);
                view.SetActive(false);
                return view;
            }).ToArray();
            root.SetActive(true);

            var friends = talks.ScrollViews[0].GetComponentInChildren<TalkListScrollViewController>();
            TeamTradeHost.Until(() => friends.Datas != null && friends.Datas.Length == 2, "no friends' talks");
            Assert.Equal(new[] { "ふたり目", "みつめ" }, friends.Datas.Select(x => x.Nickname));
            Assert.True(talks.ScrollViews[0].activeSelf);
            Assert.False(talks.ScrollViews[1].activeSelf);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>Balloons stand oldest first, the partner's and one's own apart; a sent line goes last.</summary>
        [Fact]
        public void TalkShowsBothSidesInOrderAndSendsALine()
        {
            TeamTradeHost.Begin();
            UITalkManager.TargetTalk = new TalkDto { Uid = 2002, Nickname = "ふたり目", LeaderCharacterId = 102 };
            var talk = new GameObject("UITalkManager").AddComponent<UITalkManager>();
            var balloons = talk.ChatBalloonParent.transform;
            TeamTradeHost.Until(() => balloons.childCount == 2, "no balloons");
            Assert.NotNull(balloons.GetChild(0).GetComponent<OtherSpeechPrefabController>());
            Assert.NotNull(balloons.GetChild(1).GetComponent<SelfSpeechPrefabController>());
            Assert.Equal("ふたり目とのトーク", GlobalNavigatorSettings.Instance.PageTitle);

            talk.InputField.text = "元気？";
            talk.OnClickSend();

            TeamTradeHost.Until(() => balloons.childCount == 3, "line not sent");
            Assert.NotNull(balloons.GetChild(2).GetComponent<SelfSpeechPrefabController>());
            Assert.Equal(string.Empty, talk.InputField.text);
        }

        [Fact]
        public void InviteTopShowsTheLatestCampaign()
        {
            TeamTradeHost.Begin();
            var invite = new GameObject("UIInviteManager").AddComponent<UIInviteManager>();
            invite.ProfilePrefab = TeamTradeHost.ProfilePrefab();

            TeamTradeHost.Until(() => invite.CurrentCampaign != null, "no campaign");
            Assert.Equal(2, invite.CurrentCampaign.Id);
            Assert.Equal("キャンペーン期間：2000年05月01日～", invite.TopController.StartDateText.text);
            Assert.Equal("招待可能人数は1人10人までとなります。", invite.TopController.MaxInviteCountText.text);
            Assert.Equal("1001", invite.TopController.UidText.text);
            Assert.True(invite.TopController.InputCodeButton.enabled);
        }

        /// <summary>The code names the inviter, and a friend request goes to the inviter's uid.</summary>
        [Fact]
        public void InviteCodeNamesTheInviterAndSendsAFriendRequest()
        {
            TeamTradeHost.Begin();
            var input = new GameObject("InviteInputCodeController").AddComponent<InviteInputCodeController>();
            input.Set(new[] { new Burst.Shared.Dto.Invite.InviteConditionDto { Description = "Rank10到達", RewardDescription = "ダイヤ5個" } });
            Assert.Equal("Rank10到達" + NL + "<color=#FFDC00>→招待者にダイヤ5個</color>", input.RewardText.text);
            Player.Step();
            input.InputField.text = "3003";

            input.InputCodeButton.onClick.Invoke();

            var done = TeamTradeHost.Notice("入力完了");
            Assert.Equal("招待者さんの" + NL + "招待コード入力が完了いたしました。" + NL + NL + "フレンド申請を送りますか？", done.DetailText.text);
            HomeShopHost.PressOk(done);
            var applied = TeamTradeHost.Notice("申請完了");
            Assert.Equal("<color=yellow>招待者</color>さんに" + NL + "フレンド申請を送りました。", applied.DetailText.text);
        }
    }
}
