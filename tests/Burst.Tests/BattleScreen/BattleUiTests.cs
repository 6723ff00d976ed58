using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleScreen
{
    /// <summary>
    /// The battle's controls and effects: the skill select buttons, the order display and the
    /// particle effects.
    /// </summary>
    public class BattleUiTests : BattleScreenHost
    {
        [Theory]
        [InlineData(DeckPosition.Position1, true)]
        [InlineData(DeckPosition.Position2, false)]
        public void ASkillButtonShowsItsCharactersSkillAndHidesWithoutOne(DeckPosition deckPosition, bool shown)
        {
            BeginOnBattleData();
            var manager = CreateBattleScene();
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers && manager.Players.All(x => x.CharacterMotion != null), 20), "battle not ready");
            var go = new GameObject("SkillButton");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            go.AddComponent<CanvasGroup>();
            var button = go.AddComponent<UISkillSelectButtonController>();
            button.DeckPosition = deckPosition;

            go.SetActive(true);

            Assert.Equal(shown, go.activeSelf);
            if (shown)
            {
                Assert.Equal("ゲージアップ", button.SkillTitleText.text);
                Assert.Equal("バーストゲージを上げる", button.SkillDescText.text);
                Assert.Same(manager.Players.Single(x => x.Character.DeckPosition == deckPosition), button.CharacterController);
            }
        }

        [Fact]
        public void TheOrderDisplayStaysHiddenOutsideMultiQuests()
        {
            BeginOnBattleData();
            BuildBattle();
            var order = new GameObject("Order").AddComponent<UIOrderController>();

            Player.RunUntil(() => !order.gameObject.activeSelf, 2);

            Assert.False(order.gameObject.activeSelf);
        }

        [Fact]
        public void AParticleEffectFiresThenCompletesOnceItsParticlesStop()
        {
            BeginOnBattleData();
            var effect = new GameObject("Effect");
            effect.SetActive(false);
            var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
            particles.transform.SetParent(effect.transform, false);
            var controller = effect.AddComponent<BattleParticleController>();
            var calls = "";
            controller.SetEventAction(() => calls += "complete;", fireAction: () => calls += "fire;");

            effect.SetActive(true);
            particles.Play();
            Assert.Equal("", calls);
            Player.RunUntil(() => false, 0.5);

            Assert.Equal("fire;complete;", calls);
            Assert.Empty(Player.Exceptions);
        }
    }
}
