using System;
using System.Linq;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.ShareBingo;
using Burst.Tests.HomeShop;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.TeamTrade
{
    /// <summary>The team's share bingo and its box gacha.</summary>
    public class BingoGachaTests : IDisposable
    {
        private static readonly string NL = Environment.NewLine;

        public void Dispose()
        {
            TeamTradeHost.End();
        }

        private static UIShareBingoManager OpenBingo(int uid = TeamTradeHost.Uid)
        {
            TeamTradeHost.Begin();
            GlobalObject.Instance.UserInfo.Uid = uid;
            var bingo = new GameObject("UIShareBingoManager").AddComponent<UIShareBingoManager>();
            bingo.UIShareBingoMemberControllers = Enumerable.Range(0, 5).Select(i => new GameObject("member" + i).AddComponent<UIShareBingoMemberController>()).ToArray();
            bingo.ShareBingoRewardPrefabControllers = Enumerable.Range(0, 5).Select(i => new GameObject("reward" + i).AddComponent<ShareBingoRewardPrefabController>()).ToArray();
            bingo.ShareBingoIconPrefabControllers = Enumerable.Range(0, 9).Select(i =>
            {
                var icon = new GameObject("panel" + i).AddComponent<ShareBingoIconPrefabController>();
                icon.ProgressSprites = Enumerable.Range(0, 3).Select(s => new Sprite()).ToArray();
                return icon;
            }).ToArray();
            TeamTradeHost.Until(() => bingo.ShareBingoRewardPrefabControllers[1].BingoLineText.text != "", "no bingo");
            return bingo;
        }

        /// <summary>Members and rewards as the server gave them; the progress list holds only the opened missions.</summary>
        [Fact]
        public void BingoShowsMembersRewardsAndTheOpenedMissions()
        {
            var bingo = OpenBingo();

            Assert.Equal(new[] { "テスター", "ふたり目" }, bingo.UIShareBingoMemberControllers.Take(2).Select(x => x.PlayerNameText.text));
            Assert.Equal("未開封", bingo.UIShareBingoMemberControllers[0].StatusText.text);
            Assert.Equal("<color=yellow>本日開封済</color>", bingo.UIShareBingoMemberControllers[1].StatusText.text);
            Assert.Equal("<color=white>いません</color>", bingo.UIShareBingoMemberControllers[2].StatusText.text);
            Assert.Equal("1ラインビンゴ", bingo.ShareBingoRewardPrefabControllers[0].BingoLineText.text);
            Assert.Equal("達成!!", bingo.ShareBingoRewardPrefabControllers[0].ProgressText.text);
            Assert.Equal("全ラインビンゴ", bingo.ShareBingoRewardPrefabControllers[1].BingoLineText.text);
            Assert.Equal(2, bingo.UIScrollViewController.ContentCount);
            Assert.True(bingo.GoToBingoCardButton.interactable);
            Assert.False(bingo.NoticeText.gameObject.activeSelf);
            Assert.Same(bingo.ShareBingoIconPrefabControllers[0].ProgressSprites[1], bingo.ShareBingoIconPrefabControllers[0].ProgressImage.sprite);
            Assert.Same(bingo.ShareBingoIconPrefabControllers[1].ProgressSprites[0], bingo.ShareBingoIconPrefabControllers[1].ProgressImage.sprite);
        }

        /// <summary>A user not on the team gets the card's panels filled, none of them open to him.</summary>
        [Fact]
        public void BingoForAUserNotOnTheTeamFillsThePanelsClosedToHim()
        {
            var bingo = OpenBingo(3003);
            var panel = bingo.ShareBingoIconPrefabControllers[1];

            Assert.False(bingo.GoToBingoCardButton.interactable);
            Assert.Same(bingo.ShareBingoIconPrefabControllers[0].ProgressSprites[1], bingo.ShareBingoIconPrefabControllers[0].ProgressImage.sprite);
            panel.Button.onClick.Invoke();
            TeamTradeHost.Notice("本日開封済み");
        }

        /// <summary>Opening a closed panel: the mission is told, the member marked, the mission listed.</summary>
        [Fact]
        public void OpeningAPanelTellsItsMissionAndListsIt()
        {
            var bingo = OpenBingo();
            var panel = bingo.ShareBingoIconPrefabControllers[1];

            panel.Button.onClick.Invoke();
            HomeShopHost.PressOk(TeamTradeHost.Notice("開封確認"));

            Assert.Equal("ミッション2", TeamTradeHost.Notice("クエスト詳細").DetailText.text);
            Assert.Same(panel.ProgressSprites[1], panel.ProgressImage.sprite);
            Assert.Equal("<color=yellow>本日開封済</color>", bingo.UIShareBingoMemberControllers[0].StatusText.text);
            Assert.Equal(3, bingo.UIScrollViewController.ContentCount);
        }

        /// <summary>A mission's progress is the team's total against its target.</summary>
        [Fact]
        public void MissionProgressIsTheTeamsTotal()
        {
            Player.Reset();
            var mission = new GameObject("mission").AddComponent<ShareBingoPrefabController>();

            mission.Set(new ShareBingoQuestDetailDto
            {
                Description = "敵を倒す", TargetCount = 10, Unit = "回", Reward = new ItemDto { Name = "ゴルド" }, OpenedNickname = "ふたり目", OpenedDate = new DateTime(2000, 2, 1),
                Progresses = new[] { 2, 3, 1 }.Select(x => new ShareBingoQuestProgressDto { Progress = x }).ToArray()
            });

            Assert.Equal("現状：<color=white>6</color>/10回", mission.StatusText.text);
            Assert.Equal("2000/02/01　ふたり目が開封", mission.OpenDateText.text);
        }

        private static UITeamBoxGachaManager OpenBoxGacha(int gold)
        {
            TeamTradeHost.Begin(gold);
            var gacha = new GameObject("UITeamBoxGachaManager").AddComponent<UITeamBoxGachaManager>();
            gacha.TeamBoxGachaRewardListPrefab = TeamTradeHost.Prefab<UITeamBoxGachaRewardListPrefabController>(x =>
            {
                x.Rewards = Enumerable.Range(0, 6).Select(i => new GameObject("reward" + i).AddComponent<UnityEngine.UI.Text>()).ToArray();
                x.RewardProgresses = Enumerable.Range(0, 6).Select(i => new GameObject("progress" + i).AddComponent<UnityEngine.UI.Text>()).ToArray();
            });
            gacha.UITeamBoxGachaMemberControllers = Enumerable.Range(0, 5).Select(i => new GameObject("member" + i).AddComponent<UITeamBoxGachaMemberController>()).ToArray();
            gacha.GachaBuyButtonControllers = Enumerable.Range(0, 2).Select(i => new GameObject("buy" + i).AddComponent<UITeamBoxGachaBuyGoldController>()).ToArray();
            TeamTradeHost.Until(() => gacha.DescriptionText.text != "" && gacha.UIScrollViewController.ContentCount == 3, "no box gacha");
            return gacha;
        }

        [Fact]
        public void BoxGachaShowsThePrizesSixAPageAndTheMembersDraws()
        {
            var gacha = OpenBoxGacha(70000);

            Assert.Equal("今週はあと<color=yellow> 12 </color>回引けます。", gacha.DescriptionText.text);
            Assert.Equal("<color=white>3</color>回実行済", gacha.UITeamBoxGachaMemberControllers[0].StatusText.text);
            Assert.Equal("<color=white>いません</color>", gacha.UITeamBoxGachaMemberControllers[1].StatusText.text);
            Assert.Equal("1回" + NL + "ガチャる", gacha.GachaBuyButtonControllers[0].ButtonText.text);
            Assert.Equal("7回" + NL + "ガチャる", gacha.GachaBuyButtonControllers[1].ButtonText.text);
            Assert.Equal("70000ゴルド", gacha.GachaBuyButtonControllers[1].UseNumText.text);
        }

        /// <summary>
        /// The draws at once are the fewest of prizes left (40), draws the gold pays (10,000 each)
        /// and draws left this week (12), at most ten; one or none leaves the ten-draw button off.
        /// </summary>
        [Theory]
        [InlineData(15000, "10回", false)]
        [InlineData(70000, "7回", true)]
        [InlineData(500000, "10回", true)]
        public void MultiDrawCountIsTheFewestOfPrizesGoldAndWeeklyDraws(int gold, string count, bool enabled)
        {
            var gacha = OpenBoxGacha(gold);
            var multi = gacha.GachaBuyButtonControllers[1];

            Assert.Equal(count + NL + "ガチャる", multi.ButtonText.text);
            Assert.Equal(enabled, multi.IsButtonEnable);
            Assert.Equal(enabled, multi.Button.interactable);
        }

        [Fact]
        public void DrawPaysGoldAndOpensTheResult()
        {
            var gacha = OpenBoxGacha(70000);

            gacha.GachaBuyButtonControllers[1].Button.onClick.Invoke();
            var confirm = TeamTradeHost.Notice("チームBOXガチャ7回");
            Assert.Equal("70000ゴルドを消費して" + NL + "ガチャを引きますか？" + NL + "（所持ゴルド：<color=yellow>70000</color>）", confirm.DetailText.text);
            HomeShopHost.PressOk(confirm);

            TeamTradeHost.Until(() => Player.SceneLoads.Contains("GachaResultScene"), "no result scene");
            Assert.Equal(GachaType.TeamBox, GachaResultData.GetResultData().GachaResult.GachaType);
            Assert.Equal(0, GlobalObject.Instance.UserInfo.Gold);
        }
    }
}
