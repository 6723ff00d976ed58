/*
 * Checks single battle UI parts: the skill select button, the order display and the particle
 * controller. Each test starts the program on battle data, then adds only the component under test
 * beside a full scene or a built battle. Components are created on inactive objects and activated
 * after their fields are set, so their start-up sees those values. Behaviour that depends on time
 * is observed by stepping frames with Player.RunUntil.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.MultiQuest;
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
            // The object starts inactive so that DeckPosition is set before the button's
            // activation logic runs.
            var go = new GameObject("SkillButton");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            go.AddComponent<CanvasGroup>();
            var button = go.AddComponent<UISkillSelectButtonController>();
            button.DeckPosition = deckPosition;

            // Activating the object runs the button's setup. For Position2 the button switches
            // itself off.
            go.SetActive(true);

            Assert.Equal(shown, go.activeSelf);
            if (shown)
            {
                // The skill's title and description are shown as the battle's data gives them, and
                // the button is bound to the player at its deck position.
                Assert.Equal("ゲージアップ", button.SkillTitleText.text);
                Assert.Equal("バーストゲージを上げる", button.SkillDescText.text);
                Assert.Same(manager.Players.Single(x => x.Character.DeckPosition == deckPosition), button.CharacterController);
            }
        }

        [Fact]
        public void TheOrderDisplayStaysHiddenOutsideMultiQuests()
        {
            BeginOnBattleData();
            // The battle built here is not a multi quest.
            BuildBattle();
            var order = new GameObject("Order").AddComponent<UIOrderController>();

            // The result of RunUntil is not asserted here, since the next line makes the check.
            Player.RunUntil(() => !order.gameObject.activeSelf, 2);

            Assert.False(order.gameObject.activeSelf);
        }

        /// <summary>
        /// In a multi quest the order display shows a badge per player, last in order first, names
        /// cut to three characters; the playing player's own badge shows the time left, the others
        /// their number; a change of player moves the turn to the next badge.
        /// </summary>
        [Fact]
        public void TheOrderDisplayShowsEachPlayerOfAMultiQuestAndFollowsTheTurn()
        {
            BeginOnBattleData();
            // The room users are keyed by deck position. The user with Uid is the local player,
            // first in order.
            new GameObject("MultiQuestPhotonManager").AddComponent<MultiQuestPhotonManager>().RoomUsers = new Dictionary<DeckPosition, RoomUserDto>
            {
                { DeckPosition.Position1, new RoomUserDto { Uid = Uid, OrderNumber = 1, UserName = "テスター" } },
                { DeckPosition.Position2, new RoomUserDto { Uid = 2002, OrderNumber = 2, UserName = "友" } },
            };
            var battle = Battle();
            // The flag is set on the loaded battle before the data holder receives it, so the
            // order display reads it as a multi quest.
            battle.IsMultiQuest = true;
            new GameObject("BattleData").AddComponent<BattleDataHolder>().SetData(Uid, battle);
            new GameObject("BattleResourceManager").AddComponent<BattleResourceManager>();
            // The manager is disabled, so the battle is only built.
            new GameObject("BattleManager").AddComponent<BattleManager>().enabled = false;
            var order = new GameObject("Order").AddComponent<UIOrderController>();

            Assert.True(Player.RunUntil(() => order.GetComponentsInChildren<UIOrderPrefabController>().Length == 2, 2), "no badges");
            var badges = order.GetComponentsInChildren<UIOrderPrefabController>();
            Assert.True(order.gameObject.activeSelf);
            // The badges come last in order first. The local name is cut to three characters and a
            // dot is added.
            Assert.Equal(new[] { "友", "テスタ." }, badges.Select(x => x.TopText.text));
            // The local badge shows its time left ("0") and the other badge shows its number.
            Assert.Equal(new[] { "2P", "0" }, badges.Select(x => x.BottomText.text));

            // These calls play the turn change in the order its animations would end. The local
            // badge first ends its own-turn animation, then play passes to order 2, and then the
            // two badges end their animations.
            AnimationEvent(badges[1], "OnChangeMyTurnEnd");
            order.OnChangePlayUser(2);
            AnimationEvent(badges[1], "OnChangeFriendTurnEnd");
            AnimationEvent(badges[0], "OnChangeMyTurnEnd");

            // After the change the friend's badge holds the turn and the local badge shows "1P".
            Assert.Same(badges[0], order.PlayUserOrderPrefabController);
            Assert.Equal(new[] { "2P", "1P" }, badges.Select(x => x.BottomText.text));
        }

        [Fact]
        public void AParticleEffectFiresThenCompletesOnceItsParticlesStop()
        {
            BeginOnBattleData();
            var effect = new GameObject("Effect");
            // The object starts inactive so the particle system and the controller are attached
            // before it activates.
            effect.SetActive(false);
            var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
            particles.transform.SetParent(effect.transform, false);
            var controller = effect.AddComponent<BattleParticleController>();
            var calls = "";
            // Each callback appends to the string, so the result shows both how many times each
            // one ran and in what order.
            controller.SetEventAction(() => calls += "complete;", fireAction: () => calls += "fire;");

            effect.SetActive(true);
            particles.Play();
            // Starting the particles calls neither callback straight away.
            Assert.Equal("", calls);
            // A condition that is never true makes RunUntil step frames for the full 0.5 limit.
            Player.RunUntil(() => false, 0.5);

            // The fire callback runs before the complete callback, and each runs exactly once.
            Assert.Equal("fire;complete;", calls);
            Assert.Empty(Player.Exceptions);
        }
    }
}
