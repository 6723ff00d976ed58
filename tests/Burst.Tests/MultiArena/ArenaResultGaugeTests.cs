/*
 * Checks the arena result's point gauge on its own, with a new gauge component built for each
 * test. SetPreparedData shows the points before the result. SetRankUpDownData puts the new rank's
 * points at the gauge's bottom or top edge and shows a bonus or penalty. The three Async
 * coroutines move the fill and the two counts to their targets, and the test runs them together
 * until all end.
 */
using System;
using Burst.Shared.Dto.Common;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.MultiArena
{
    /// <summary>The arena result's point gauge: points before the result, rank up and down, the fill animation.</summary>
    public class ArenaResultGaugeTests : IDisposable
    {
        /// <summary>
        /// Made fresh in the constructor, which xUnit runs for each test.
        /// </summary>
        private readonly ArenaResultArenaPointGaugeController _gauge;

        public ArenaResultGaugeTests()
        {
            // Clears the player before the gauge is created, so no frame or exception from another
            // test is left.
            Player.Reset();
            _gauge = new GameObject("gauge").AddComponent<ArenaResultArenaPointGaugeController>();
        }

        public void Dispose() { Player.Reset(); }

        /// <summary>
        /// The fill is the points over 100, so 45 gives 0.45. The point marker's height is the fill
        /// times 460, so 0.45 gives 207. The change keeps its sign as a full-width plus or minus,
        /// and 0 shows as plus.
        /// </summary>
        [Theory]
        [InlineData(45, 30, 0.45f, "45", "＋30")]
        [InlineData(80, -20, 0.8f, "80", "－20")]
        [InlineData(0, 0, 0f, "0", "＋0")]
        public void PreparedData_ShowsTheRankPointsAndRawChange(int exp, int raw, float fill, string current, string add)
        {
            _gauge.SetPreparedData(new ExpDto { Name = "Bランク", Exp = exp }, raw);

            Assert.Equal("Bランク", _gauge.ArenaRankText.text);
            Assert.Equal(fill, _gauge.Gauge.fillAmount, 3);
            Assert.Equal(current, _gauge.CurrentArenaPoinText.text);
            Assert.Equal(add, _gauge.AddArenaPoinText.text);
            Assert.Equal(fill * 460f, _gauge.CurrentArenaPointRect.anchoredPosition.y, 1);
            // Plain prepared data shows no bonus or penalty title.
            Assert.False(_gauge.AddArenaPointTitle.gameObject.activeSelf);
        }

        /// <summary>
        /// Going up starts the new rank at 0, so 20 points show as +20. Going down starts at 100,
        /// so 70 shows as 70 - 100 = -30. The third argument, 35, shows in neither case.
        /// </summary>
        [Theory]
        [InlineData(true, 20, 0f, "0", "＋20", "ランクアップボーナス")]
        [InlineData(false, 70, 1f, "100", "－30", "ダウンペナルティ")]
        public void RankChange_StartsTheNewRankAtItsEdgeWithBonusOrPenalty(bool isUp, int afterExp, float fill, string current, string add, string title)
        {
            _gauge.SetRankUpDownData(isUp, new ExpDto { Name = "Cランク", Exp = afterExp }, 35);

            Assert.Equal("Cランク", _gauge.ArenaRankText.text);
            Assert.Equal(fill, _gauge.Gauge.fillAmount, 3);
            Assert.Equal(current, _gauge.CurrentArenaPoinText.text);
            Assert.Equal(add, _gauge.AddArenaPoinText.text);
            Assert.True(_gauge.AddArenaPointTitle.gameObject.activeSelf);
            Assert.Equal(title, _gauge.AddArenaPointTitle.text);
            // Red for a rank up, and (150, 255, 0) for a rank down.
            Assert.Equal((Color)(isUp ? new Color32(255, 0, 0, 255) : new Color32(150, 255, 0, 255)), _gauge.AddArenaPoinText.color);
        }

        [Fact]
        public void GaugeAndPointCounts_RunToTheirTargets()
        {
            _gauge.SetPreparedData(new ExpDto { Name = "Bランク", Exp = 40 }, 25);
            var done = 0;
            // WhenAll emits once, after all three coroutines have ended, so done turns 1 only when
            // the gauge and both counts are finished.
            Observable.WhenAll(
                    Observable.FromCoroutine<Unit>((o, c) => _gauge.OnGaugeAsync(o, c, 65)),
                    Observable.FromCoroutine<Unit>((o, c) => _gauge.OnIncrementCurrentArenaPointAsync(o, c, 40, 65)),
                    Observable.FromCoroutine<Unit>((o, c) => _gauge.OnIncrementAddArenaPointAsync(o, c, 25, 0)))
                .Subscribe(_ => done++);

            Assert.True(Player.RunUntil(() => done > 0, 10));
            // The gauge ends at the target's 65 points over 100.
            Assert.Equal(0.65f, _gauge.Gauge.fillAmount, 3);
            Assert.Equal("65", _gauge.CurrentArenaPoinText.text);
            Assert.Equal("＋0", _gauge.AddArenaPoinText.text);
            Assert.Empty(Player.Exceptions);
        }
    }
}
