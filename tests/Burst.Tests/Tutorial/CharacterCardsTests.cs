/*
 * Tests for the tutorial's character cards. Cards builds the carousel controller with three cards
 * and four rows of five star images, and Set hands it the three characters defined here. The tests
 * check the front card's name, description, stars and element background, each card's image
 * loading, and how a horizontal drag turns the cards. BeginOnTutorialData, Wait and Requests come
 * from TutorialHost.
 */
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Top;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Tutorial
{
    public class CharacterCardsTests : TutorialHost
    {
        /// <summary>
        /// There is one character per element (fire, water, wood), with Ids 11 to 13 and different
        /// HP and attack stars, so the star rows tell the cards apart.
        /// </summary>
        private static readonly TutorialCharacterDto[] Characters =
        {
            Character(11, "炎の剣士", ElementType.火, 5, 2),
            Character(12, "水の術師", ElementType.水, 2, 4),
            Character(13, "森の狩人", ElementType.木, 3, 3),
        };

        /// <summary>
        /// Defense and hit stars are fixed at 1, and each description is the name followed by
        /// "の説明".
        /// </summary>
        private static TutorialCharacterDto Character(int id, string name, ElementType element, int hp, int attack)
        {
            return new TutorialCharacterDto
            {
                CharacterMaster = new CharacterMasterDto { Id = id, Name = name, Element = element },
                HpStar = hp,
                AttackStar = attack,
                DefenseStar = 1,
                HitStar = 1,
                Description = name + "の説明"
            };
        }

        private static TutorialCharactersPrefabController Cards()
        {
            // The cards are parented under the controller's transform, and Stars gives each status
            // row five fresh Images.
            var cards = new GameObject("TutorialCharacters").AddComponent<TutorialCharactersPrefabController>();
            cards.TutorialCharacterPrefabControllers = Enumerable.Range(0, 3)
                .Select(i =>
                {
                    var card = new GameObject("Card" + i).AddComponent<TutorialCharacterPrefabController>();
                    card.transform.SetParent(cards.transform, false);
                    return card;
                }).ToArray();
            Image[] Stars() { return Enumerable.Range(0, 5).Select(_ => new GameObject("Star").AddComponent<Image>()).ToArray(); }
            cards.HpStarImages = Stars();
            cards.AttackStarImages = Stars();
            cards.HitStarImages = Stars();
            cards.DefenseStarImages = Stars();
            return cards;
        }

        /// <summary>
        /// The first card faces the player with its status and its element's colours; each card
        /// loads its character's full image.
        /// </summary>
        [Fact]
        public void TheFirstCardIsShownWithItsStatusAndColours()
        {
            BeginOnTutorialData();
            var cards = Cards();

            cards.Set(Characters);

            Assert.Same(Characters[0], cards.CurrentCharacter);
            Assert.Equal("炎の剣士", cards.CharacterNameText.text);
            Assert.Equal("炎の剣士の説明", cards.DescriptionText.text);
            // A star is white up to the star count: HP 5 lights all five, and attack 2 lights the
            // first two.
            Assert.Equal(new[] { true, true, true, true, true }, cards.HpStarImages.Select(x => x.color == Color.white));
            Assert.Equal(new[] { true, true, false, false, false }, cards.AttackStarImages.Select(x => x.color == Color.white));
            Assert.Equal((Color)ClientConst.ElementBackgroundColorways[ElementType.火].Item2, cards.Background.color);
            // The cards hold positions 1 to 3 in order, and position 1 is the front.
            Assert.Equal(new[] { 1, 2, 3 }, cards.TutorialCharacterPrefabControllers.Select(x => x.CurrentPosition));
            // Images load asynchronously, so the frame loop runs until every card has a sprite;
            // then the request log must show character 13's full image answered with status 200.
            Assert.True(Player.RunUntil(() => cards.TutorialCharacterPrefabControllers.All(x => x.CharacterImage.sprite != null), 10), "no character images");
            Assert.Contains("/assetbundles/Android/character/full/13 200", Requests("/assetbundles/Android/character/full/13"));
        }

        /// <summary>
        /// A swipe of 100 or more turns the cards one slot, left brings the last card to the front
        /// and right the second; a shorter swipe leaves the front card; either way its status
        /// shows again.
        /// </summary>
        [Theory]
        [InlineData(-150f, 2)]
        [InlineData(150f, 1)]
        [InlineData(-60f, 0)]
        [InlineData(99f, 0)]
        public void ASwipeTurnsTheCardsOnlyWhenItIsLongEnough(float dx, int front)
        {
            BeginOnTutorialData();
            var cards = Cards();
            cards.Set(Characters);
            var press = new Vector2(500f, 300f);

            // Beginning the drag clears the name text.
            cards.OnBeginDrag(new PointerEventData(null) { pressPosition = press, position = press });
            Assert.Equal(string.Empty, cards.CharacterNameText.text);
            // The drag moves only along x. For example, -150 passes the 100 threshold leftward and
            // brings card 2 to the front; 150 brings card 1. Both -60 and 99 fall short, so card 0
            // stays in front.
            cards.OnDrag(new PointerEventData(null) { pressPosition = press, position = press + new Vector2(dx, 0f) });
            cards.OnEndDrag(new PointerEventData(null) { pressPosition = press, position = press + new Vector2(dx, 0f) });
            // Half a second passes before the card state is checked.
            Wait(0.5f);

            Assert.Same(Characters[front], cards.CurrentCharacter);
            Assert.Equal(Characters[front].CharacterMaster.Name, cards.CharacterNameText.text);
            Assert.Equal((Color)ClientConst.ElementBackgroundColorways[Characters[front].CharacterMaster.Element].Item2, cards.Background.color);
            // Whichever card is at the front holds position 1, and the status animator is told to
            // show again.
            Assert.Equal(1, cards.TutorialCharacterPrefabControllers[front].CurrentPosition);
            Assert.True(cards.CharacterStatusAnimator.GetBool("IsShowTutorial"));
        }
    }
}
