using System.IO;
using System.Linq;
using Assets.Scripts.Core.Battle.BattleCore.Tutorial;
using Burst.Shared.Dto.Battle.Core;
using Burst.Tests.BattleScreen;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Tutorial
{
    public class TutorialBattleTests : BattleScreenHost
    {
        /// <summary>The tutorial battle that the server gives the tutorial start (this part's data).</summary>
        private static BattleApiModel TutorialBattleModel()
        {
            var answer = JObject.Parse(File.ReadAllText(Path.Combine(TutorialHost.DataRoot, "api", "BattleApi", "CreateBattle.json")));
            return answer["Data"].ToObject<BattleApiModel>();
        }

        /// <summary>
        /// The battle scene on the tutorial battle, its data holder coming from the tutorial start
        /// as the program carries it over; the scene's guide with its frame holding five frames,
        /// as its prefab does.
        /// </summary>
        private static (BattleManager battle, TutorialStateManager guide, BattleTutorialStateManager tutorial) TutorialBattle()
        {
            BeginOnBattleData();
            new GameObject("BattleData").AddComponent<BattleDataHolder>().SetData(Uid, TutorialBattleModel());
            Assert.True(BattleDataHolder.Instance.IsTutorial);
            var guide = new GameObject("TutorialStateManager").AddComponent<TutorialStateManager>();
            var frames = Enumerable.Range(0, 5).Select(i => new GameObject("Frame" + i)).ToArray();
            guide.FrameController.CurrenTransforms = frames.Select(x => (RectTransform)x.transform).ToArray();
            guide.FrameController.DescriptionTexts = frames.Select(x => new GameObject("Text").AddComponent<UnityEngine.UI.Text>()).ToArray();
            guide.FrameController.DescriptionImages = frames.Select(x => x.AddComponent<UnityEngine.UI.Image>()).ToArray();
            guide.FrameController.CurrentCanvasGroups = frames.Select(x => x.AddComponent<CanvasGroup>()).ToArray();
            var battle = CreateBattleScene();
            Assert.True(Player.RunUntil(() => battle.IsReadyPlayers && battle.Players.All(x => x.CharacterMotion != null), 20), "resources not loaded");
            // The transition's animation ends: the enemies come in.
            AnimationEvent(UIRootManager.Instance.TransitionController, "AnimationPassive");
            Assert.True(Player.RunUntil(() => BattleTutorialStateManager.Instance != null && guide.BalloonController.VoiceBalloonText.text != "", 30), "no battle guide");
            return (battle, guide, BattleTutorialStateManager.Instance);
        }

        /// <summary>
        /// The tutorial battle runs on the tutorial's own classes: its enemies come in, then the
        /// battle's guide starts; its quest spends no AP.
        /// </summary>
        [Fact]
        public void TheTutorialBattleBringsItsEnemiesInThenHandsTheBattleToItsGuide()
        {
            var (battle, guide, _) = TutorialBattle();

            Assert.IsType<TutorialBattle>(battle.Battle);
            Assert.Equal(new[] { "ゴーレム" }, battle.Enemies.Select(x => x.Character.CharacterName));
            Assert.Empty(Requests("/api/QuestApi/UseApOrTicket"));
            Assert.DoesNotContain(Player.Exceptions, x => x.StackTrace.Contains("Tutorial"));
        }

        private static void WaitRealtime(float seconds)
        {
            var end = Time.realtimeSinceStartup + seconds;
            Player.RunUntil(() => Time.realtimeSinceStartup >= end, seconds + 5);
        }

        /// <summary>A line's tap prompt shows a second of real time after it starts; the tap then goes on.</summary>
        private static void Next()
        {
            WaitRealtime(1.1f);
            Player.Tap();
            Player.Step();
            Player.Step();
        }

        /// <summary>
        /// The battle tutorial explains the screens line by line with the battle's input off, then
        /// waits for the first attack; the shield that attack meets stops time for its own
        /// explanation, whose lines still go on in real time, and the break wait gives time back.
        /// </summary>
        [Fact]
        public void TheTutorialExplainsThenWaitsForTheFirstAttackThenExplainsTheShieldWithTimeStopped()
        {
            var (battle, guide, tutorial) = TutorialBattle();
            var balloon = guide.BalloonController;
            Player.Step();

            Assert.Equal("チュートリアルバトルを開始します。", balloon.VoiceBalloonText.text);
            Assert.False(battle.EventSystem.enabled);
            Assert.False(tutorial.TryExecuteAttack(DeckPosition.Position2));
            Player.Tap();
            Player.Step();
            Assert.Equal("チュートリアルバトルを開始します。", balloon.VoiceBalloonText.text);

            Next();
            Assert.StartsWith("上画面右側があなたのパーティで", balloon.VoiceBalloonText.text);
            Assert.Equal(new[] { "あなたのパーティ", "相手のパーティ" }, guide.FrameController.DescriptionTexts.Take(2).Select(x => x.text));
            Next();
            Assert.StartsWith("下画面のキャラクターコマンドをタップする事で", balloon.VoiceBalloonText.text);
            Assert.Equal(5, guide.FrameController.CurrenTransforms.Count(x => x.gameObject.activeSelf));
            Next();
            Assert.StartsWith("キャラクターコマンドの左にある白いバーは", balloon.VoiceBalloonText.text);
            Next();
            Assert.StartsWith("それでは実際に1キャラクターだけ", balloon.VoiceBalloonText.text);
            Assert.False(tutorial.TryExecuteAttack(DeckPosition.Position2));
            Next();

            Assert.False(balloon.gameObject.activeSelf);
            Assert.True(Player.RunUntil(() => battle.EventSystem.enabled, 5), "the battle's input stayed off");
            Assert.True(tutorial.TryExecuteAttack(DeckPosition.Position2));
            Assert.False(tutorial.TryExecuteAttack(DeckPosition.Position2));
            Assert.True(tutorial.TryShowShield(DeckPosition.Position1));

            Assert.Equal(0f, Time.timeScale);
            Assert.False(battle.EventSystem.enabled);
            Assert.StartsWith("キャラクターにはディフェンスシールドが", balloon.VoiceBalloonText.text);
            Next();
            Assert.StartsWith("解除するには沢山のクリティカルを重ねて", balloon.VoiceBalloonText.text);
            Next();
            Assert.StartsWith("魔法攻撃の場合はそれを無視して", balloon.VoiceBalloonText.text);
            Next();

            Assert.Equal(1f, Time.timeScale);
            Assert.False(balloon.gameObject.activeSelf);
            Assert.True(tutorial.TryShowShieldBreak());
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("相手のシールドをブレイクさせる事に成功しました。", balloon.VoiceBalloonText.text);
        }

        /// <summary>
        /// Before its lessons the tutorial keeps the battle's burst gauge between 0 and 90, so no
        /// burst attack can start early.
        /// </summary>
        [Theory]
        [InlineData(50f, 50f)]
        [InlineData(120f, 90f)]
        [InlineData(-10f, 0f)]
        public void BeforeItsLessonsTheBurstGaugeStaysUnderAFullGauge(float add, float expected)
        {
            var (battle, _, _) = TutorialBattle();
            var gauge = battle.BurstAttackState.BurstGauge;

            gauge.AddBurstPoint(add);

            Assert.Equal(expected, gauge.BurstPoint.Value);
        }

        /// <summary>
        /// Until the shield is broken, an attack from the first position breaks the enemy's shield
        /// at once and any other leaves it as it is.
        /// </summary>
        [Theory]
        [InlineData(DeckPosition.Position1, 0)]
        [InlineData(DeckPosition.Position3, 50)]
        public void UntilTheBreakOnlyTheFirstPositionsAttackBreaksTheShield(DeckPosition attacker, int rate)
        {
            var (battle, _, _) = TutorialBattle();

            Assert.Equal(rate, battle.Enemies[0].Character.DecrementShieldBreakRate(WeaponType.片手剣, 1, false, attacker));
        }
    }
}
