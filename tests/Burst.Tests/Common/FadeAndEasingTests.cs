/*
 * Tests the Fade extension and the easing curves without a server. Fade adds a FaderMonoBehaviour
 * that reports an alpha on each update and then completes; StopFade halts it.
 * EasingFunctionFactory hands out one function per EaseType, and each function's Calculate(start,
 * end, percentage) is checked at worked points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Common
{
    public class FadeAndEasingTests : IDisposable
    {
        /// <summary>
        /// The Player is reset before and after each test, so frames and objects from one test
        /// never reach another.
        /// </summary>
        public FadeAndEasingTests() { Player.Reset(); }
        public void Dispose() { Player.Reset(); }

        [Fact]
        public void Fade_EasesAlphaToTargetThenCompletesAndRemovesItself()
        {
            var target = new GameObject("panel");
            var alphas = new List<float>();
            var completed = 0;

            // A linear fade from 1 down to 0.2, lasting 0.2 of clock time.
            target.Fade(new FaderSettings
            {
                EaseType = EaseType.Linear,
                StartAlpha = 1f,
                TargetAlpha = 0.2f,
                LifeTime = 0.2f,
                OnUpdate = alphas.Add,
                OnComplete = () => completed++,
            });

            Assert.True(Player.RunUntil(() => completed > 0, 5));
            // One more step lets the component's removal take effect and shows whether completion
            // runs twice.
            Player.Step();

            Assert.Equal(1, completed);
            Assert.True(alphas.Count >= 2);
            Assert.InRange(alphas.Last(), 0.19f, 0.21f);
            // Pairs each alpha with the next one, and none may rise: the fade only falls toward
            // 0.2.
            Assert.All(alphas.Zip(alphas.Skip(1), (a, b) => b <= a), Assert.True);
            Assert.Null(target.GetComponent<FaderMonoBehaviour>());
        }

        [Fact]
        public void Fade_StopFadeHaltsUpdatesAndNeverCompletes()
        {
            var target = new GameObject("panel");
            var updates = 0;
            var completed = false;
            // A life of 30 keeps the fade from finishing during the test.
            target.Fade(new FaderSettings { StartAlpha = 0f, TargetAlpha = 1f, LifeTime = 30f, OnUpdate = _ => updates++, OnComplete = () => completed = true });
            // Waits for two updates, so the fade is stopped while it is running.
            Player.RunUntil(() => updates >= 2, 5);

            target.StopFade();
            var stoppedAt = updates;
            for (var i = 0; i < 5; i++) Player.Step();

            Assert.Equal(stoppedAt, updates);
            Assert.False(completed);
            // StopFade halts the fade but leaves its component on the object.
            Assert.NotNull(target.GetComponent<FaderMonoBehaviour>());
        }

        /// <summary>
        /// One case for each EaseType value, so a value without a function fails the test below.
        /// </summary>
        public static IEnumerable<object[]> AllEaseTypes() => Enum.GetValues(typeof(EaseType)).Cast<EaseType>().Select(x => new object[] { x });

        [Theory]
        [MemberData(nameof(AllEaseTypes))]
        public void Factory_HasOneFunctionPerEaseType(EaseType easeType)
        {
            var function = EasingFunctionFactory.Create(easeType);

            Assert.NotNull(function);
            Assert.Equal(easeType, function.EaseType);
            // A second Create returns the same instance, so functions are shared.
            Assert.Same(function, EasingFunctionFactory.Create(easeType));
        }

        /// <summary>
        /// Worked from 10 to 20 at half way: Linear gives 10+10×0.5=15, EaseInQuad 10+10×0.5²=12.5,
        /// EaseInCubic 10+10×0.5³=11.25, and EaseOutQuad mirrors EaseInQuad to 17.5. EaseInOutQuad
        /// at 0.25 gives 10+10×2×0.25²=11.25, mirrored to 18.75 at 0.75.
        /// </summary>
        [Theory]
        [InlineData(EaseType.Linear, 0.5f, 15f)]
        [InlineData(EaseType.EaseInQuad, 0.5f, 12.5f)]
        [InlineData(EaseType.EaseOutQuad, 0.5f, 17.5f)]
        [InlineData(EaseType.EaseInCubic, 0.5f, 11.25f)]
        [InlineData(EaseType.EaseInOutQuad, 0.25f, 11.25f)]
        [InlineData(EaseType.EaseInOutQuad, 0.75f, 18.75f)]
        public void Curves_RunFromStartToTarget(EaseType easeType, float percentage, float expected)
        {
            var function = EasingFunctionFactory.Create(easeType);

            // The third argument is the precision: three decimal places.
            Assert.Equal(10f, function.Calculate(10f, 20f, 0f), 3);
            Assert.Equal(expected, function.Calculate(10f, 20f, percentage), 3);
            Assert.Equal(20f, function.Calculate(10f, 20f, 1f), 3);
        }

        [Theory]
        [InlineData(EaseType.EaseInBack, -0.088f)]
        [InlineData(EaseType.EaseOutBack, 1.088f)]
        public void Back_OvershootsOutsideTheRange(EaseType easeType, float expected)
        {
            // Halfway along 0 to 1, the back curves lie outside the range, below 0 for ease-in and
            // above 1 for ease-out; compared to two places.
            Assert.Equal(expected, EasingFunctionFactory.Create(easeType).Calculate(0f, 1f, 0.5f), 2);
        }

        [Fact]
        public void Punch_SettlesAtRestAtBothEnds()
        {
            // Punch returns 0 at both ends rather than the start or end value, so it gives an
            // offset around rest, not a point between 5 and 2.
            var punch = EasingFunctionFactory.Create(EaseType.Punch);

            Assert.Equal(0f, punch.Calculate(5f, 2f, 0f));
            Assert.Equal(0f, punch.Calculate(5f, 2f, 1f));
            Assert.NotEqual(0f, punch.Calculate(5f, 2f, 0.1f));
        }
    }
}
