/*
 * Checks how the guild war's team data reaches the war situation and team information panels
 * without a server. Each test builds a TeamGvGDto with Team, hands it straight to a panel
 * component, and reads the texts the panel set. Player is reset both when the test object is built
 * and when it is disposed, so each test starts from a reset player and leaves one behind.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The guild war's team situation as the war situation and team information panels show it:
    /// points summed over the members, the live ranking before the settled one, the finals'
    /// outcome, and members who did not join.
    /// </summary>
    public class GvGSituationTests : IDisposable
    {
        public GvGSituationTests()
        {
            Player.Reset();
        }

        public void Dispose()
        {
            Player.Reset();
        }

        /// <summary>
        /// The shared team has three members. Their first round points sum to 2050 (1200 + 800 +
        /// 50, with ナツ counted though not joined), and their finals points sum to 750 (300 + 0 +
        /// 450). Two members joined each round. Only the ranking and outcome fields vary by
        /// argument.
        /// </summary>
        private static TeamGvGDto Team(CurrentTeamRankingDto current = null, int? settledRank = null, bool? passed = null, bool? won = null)
        {
            return new TeamGvGDto
            {
                TeamName = "蒼天",
                SanctuaryType = GvGSanctuaryType.水の聖域,
                CurrentRankingDto = current,
                RankingInFirstRound = settledRank,
                IsPassedFirstRound = passed,
                IsWonInSecondRound = won,
                UserGvGDtos = new[]
                {
                    new UserGvGDto { NickName = "アキ", IsJoinFirstRound = true, FirstHolyPoint = 1200, IsJoinSecondRound = true, SecondHolyPoint = 300 },
                    new UserGvGDto { NickName = "ハル", IsJoinFirstRound = true, FirstHolyPoint = 800, IsJoinSecondRound = false, SecondHolyPoint = 0 },
                    new UserGvGDto { NickName = "ナツ", IsJoinFirstRound = false, FirstHolyPoint = 50, IsJoinSecondRound = true, SecondHolyPoint = 450 },
                }
            };
        }

        private static GvGWarSituationPrefabController Situation()
        {
            var situation = new GameObject("Situation").AddComponent<GvGWarSituationPrefabController>();
            // The panel has five slots, more than the team's three members, so the tests check
            // only the first three.
            situation.NicknameTexts = Enumerable.Range(0, 5).Select(i => new GameObject("Name" + i).AddComponent<Text>()).ToArray();
            situation.PointTexts = Enumerable.Range(0, 5).Select(i => new GameObject("Point" + i).AddComponent<Text>()).ToArray();
            return situation;
        }

        /// <summary>
        /// A live rank of 3 wins over the settled rank of 7. With no live rank, the settled 7
        /// shows. With neither, the rank reads as still being counted.
        /// </summary>
        [Theory]
        [InlineData(3, 7, "3 位")]
        [InlineData(null, 7, "7 位")]
        [InlineData(null, null, "集計中")]
        public void FirstRoundSumsEveryMembersPointsAndPrefersTheLiveRank(int? liveRank, int? settledRank, string rankText)
        {
            // A live ranking exists only when the case gives one. Null leaves CurrentRankingDto
            // empty, so the settled rank, or nothing, decides the text.
            var current = liveRank.HasValue ? new CurrentTeamRankingDto { CurrentRankingInFirstRound = liveRank.Value } : null;
            var situation = Situation();
            situation.SetFirstRound(Team(current, settledRank), 40);

            Assert.Equal("予選の聖戦pt", situation.RibbonText.text);
            Assert.Equal("2050pt", situation.TotalPointText.text);
            Assert.Equal(rankText, situation.RankText.text);
            // ナツ's 50 points count in the 2050 total, but the row shows not joined because
            // IsJoinFirstRound is false. The name still fills the third slot.
            Assert.Equal(new[] { "1200pt", "800pt", "未参戦" }, situation.PointTexts.Take(3).Select(x => x.text));
            Assert.Equal("ナツ", situation.NicknameTexts[2].text);
        }

        /// <summary>
        /// The outcome comes from won when it is set. When won is null, it depends on passed: a
        /// team that failed the first round says so, and a passing team with no result yet shows an
        /// empty text.
        /// </summary>
        [Theory]
        [InlineData(true, true, "勝利")]
        [InlineData(false, true, "敗北")]
        [InlineData(null, false, "予選不通過")]
        [InlineData(null, true, "")]
        public void FinalsShowTheOutcomeAndOnlyTheMembersWhoJoinedThem(bool? won, bool passed, string outcome)
        {
            var situation = Situation();
            situation.SetSecondRound(Team(passed: passed, won: won), GvGStatus.本戦集計完了);

            // 750 is the finals points of all three members. ハル has 0 and did not join the finals,
            // so that row shows not joined.
            Assert.Equal("750pt", situation.TotalPointText.text);
            Assert.Equal(outcome, situation.RankText.text);
            Assert.Equal(new[] { "300pt", "未参戦", "450pt" }, situation.PointTexts.Take(3).Select(x => x.text));
        }

        [Theory]
        [InlineData(true, "現順位：<color=white>2 位</color>", 1f)]
        [InlineData(false, "順位：<color=white>9 位</color>", -1f)]
        public void TeamInformationCountsTheJoinedMembersAndFlipsThePassLineWhenNotPassing(bool live, string rankText, float passLineScaleY)
        {
            var information = new GameObject("Information").AddComponent<GvGTeamInformationPrefabController>();
            information.SanctuarySprites = Enumerable.Range(0, 6).Select(i => new Sprite()).ToArray();
            // The live case gives rank 2 and passing, so the pass line stays upright (scale y 1).
            // The settled case gives rank 9 and not passed, which flips it (scale y -1).
            var team = live
                ? Team(new CurrentTeamRankingDto { CurrentRankingInFirstRound = 2, IsCurrentPassedFirstRound = true })
                : Team(settledRank: 9, passed: false);
            information.Set(team, null, new GvGTeamInfoDto());

            // 2/3 counts the members who joined the first round (アキ and ハル) out of three. The
            // point value is the same 2050 first round sum.
            Assert.Equal("蒼天（2/3）", information.TeamName.text);
            Assert.Equal("聖戦pt：<color=white>2050</color>", information.GvGPoint.text);
            Assert.Equal(rankText, information.Ranking.text);
            Assert.Equal(passLineScaleY, information.PassLineButton.transform.localScale.y);
            // The water sanctuary selects the fourth of the six sprites (index 3).
            Assert.Same(information.SanctuarySprites[3], information.SanctuaryImage.sprite);
        }
    }
}
