/*
 * Drives the evolution screen frame by frame inside a PartyHost. Each test logs a player in with
 * characters, decks and gold, sets the icon manager to the fusion scene type, creates the
 * evolution manager and waits for its character list. The first test taps the one listed icon and
 * reads the confirm panel's alert, gold cost and evolve flag. When evolving is allowed, it runs
 * the evolution and checks the gold and the new character in the list, the leader and the deck.
 * The second test turns pages by simulated drags and filters the list by element between two
 * turns.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    /// <summary>The evolution screen of its own (the evolution-rebirth screen's older sibling).</summary>
    public class PartyEvolutionTests
    {
        /// <summary>
        /// Makes count empty slot objects, Slot1 to SlotN, under the owner; SetParent is told not
        /// to keep world positions, so they keep their local ones. The confirm panel takes them as
        /// places for its character and material icons.
        /// </summary>
        private static Transform[] Parents(Component owner, int count)
        {
            return Enumerable.Range(1, count).Select(i =>
            {
                var parent = new GameObject("Slot" + i);
                parent.transform.SetParent(owner.transform, false);
                return parent.transform;
            }).ToArray();
        }

        [Theory]
        [InlineData(15, 1000, true, "進化することが可能です！")]
        [InlineData(14, 1000, false, "進化に必要なキャラクターレベルが足りません")]
        [InlineData(15, 700, false, "進化に必要なゴルドが足りません")]
        public void TheConfirmPanelWeighsLevelAndGold(int level, int gold, bool canEvolve, string alert)
        {
            using (var host = new PartyHost())
            {
                // Character 11 is the evolution base; character 12 (master 102) is only a second
                // owned character, and the list check below shows it is left out.
                var baseCharacter = PartyData.Character(11, 101, cost: 5);
                baseCharacter.Level = level;
                // The base is the deck's sole member and the leader, so the evolved character's
                // new id has to replace it in both.
                PartyData.Login(new[] { baseCharacter, PartyData.Character(12, 102) }, new[] { PartyData.Deck(1, "一番隊", baseCharacter) }, baseCharacter.Id, gold);
                // The evolution scene picks a base as fusion does.
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartyFusion;
                var manager = new GameObject("UIPartyEvolutionManager").AddComponent<UIPartyEvolutionManager>();
                var confirm = manager.EvolutionConfirmPrefabController;
                // The panel's slots are set before any frame runs: two for characters and five for
                // materials.
                confirm.EvolutionCharacterPrefabParents = Parents(confirm, 2);
                confirm.EvolutionMaterialPrefabParents = Parents(confirm, 5);

                CharacterIconController icon = null;
                // SingleOrDefault gives null while the list is empty, which keeps the wait going;
                // two or more icons make it throw.
                PartyHost.Wait(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().SingleOrDefault()) != null, "no list");
                Assert.Same(baseCharacter, icon.UserEquipCharacter);   // only characters with an evolution
                // A condition that never holds just runs 1.5 seconds of frames.
                Player.RunUntil(() => false, 1.5);   // the scene finishes showing
                icon.Button.onClick.Invoke();

                // The alert title stays empty until the tap has filled the panel.
                PartyHost.Wait(() => confirm.AlertTitle.text != "", "no confirm panel");
                Assert.Equal(alert, confirm.AlertTitle.text);
                // 800 is the cost in every row: 700 gold falls short of it and 1000 does not.
                Assert.Equal("800", confirm.InformationUseGold.text);
                Assert.Equal(canEvolve, manager.CanEvolution.Value);
                // The failing rows end here without pressing the execute button.
                if (!canEvolve) return;

                manager.InformationExecuteButton.onClick.Invoke();
                // 1000 - 800 leaves 200 gold once the evolution has gone through.
                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == gold - 800, "not evolved");
                // Id 11 is gone and 21 stands in its place; 12 is untouched.
                Assert.Equal(new long[] { 12, 21 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(21, GlobalObject.Instance.UserInfo.LeaderEquipId);
                Assert.Equal(21, GlobalObject.Instance.UserDecks[0].UserDeckDetails[0].EquipCharacterId);
                Assert.Empty(Player.Exceptions);
            }
        }

        /// <summary>
        /// 120 evolvable characters make three pages of 50; on page 2 a filter to fire leaves 80
        /// (two pages): the next page turned to the right comes round to a full page 1, not an
        /// empty page 3.
        /// </summary>
        [Fact]
        public void APageTurnAfterAFilterShrankTheListShowsAFilledPage()
        {
            using (var host = new PartyHost())
            {
                // Ids 1 to 80 are fire and 81 to 120 are water.
                var characters = Enumerable.Range(1, 120).Select(i => PartyData.Character(i, 101, element: i <= 80 ? ElementType.火 : ElementType.水)).ToArray();
                PartyData.Login(characters, new[] { PartyData.Deck(1, "一番隊", characters[0]) }, 1);
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartyFusion;
                var manager = new GameObject("UIPartyEvolutionManager").AddComponent<UIPartyEvolutionManager>();
                var view = manager.UIScrollViewController;
                Func<int> icons = () => view.GetComponentsInChildren<CharacterIconController>().Length;
                // A drag of -130 along x, run as begin, drag and end, turns to the page on the
                // right.
                var right = new PointerEventData(null) { delta = new Vector2(-130f, 0f) };
                Action turnRight = () => { view.OnBeginDrag(right); view.OnDrag(right); view.OnEndDrag(right); };
                PartyHost.Wait(() => icons() == 50, "no list");
                Player.RunUntil(() => false, 1.5);   // the scene finishes showing
                // Page 1's ids let the wait below tell page 2 by its first icon.
                var first = view.GetComponentsInChildren<CharacterIconController>().Select(x => x.UserEquipCharacter.Id).ToArray();
                turnRight();
                // Page 2 of 120 is full: 50 icons.
                PartyHost.Wait(() => icons() == 50 && !first.Contains(view.GetComponentInChildren<CharacterIconController>().UserEquipCharacter.Id), "no page 2");
                Player.RunUntil(() => false, 0.5);

                // With 80 fire characters, page 2 holds 30 icons and a page 3 would hold none, so
                // 50 icons after the turn can only be page 1.
                GlobalObject.Instance.ElementTypeConditionReactiveProperty.Value = ElementType.火;
                turnRight();

                PartyHost.Wait(() => icons() == 50, "no filled page after the filter");
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
