using System.Linq;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Party
{
    /// <summary>The evolution screen of its own (the evolution-rebirth screen's older sibling).</summary>
    public class PartyEvolutionTests
    {
        /// <summary>
        /// Count empty slot transforms under the owner, named Slot1 onward.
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
                var baseCharacter = PartyData.Character(11, 101, cost: 5);
                baseCharacter.Level = level;
                // Character 12 has no evolution, so it is not listed, and it is still held after
                // the evolution.
                PartyData.Login(new[] { baseCharacter, PartyData.Character(12, 102) }, new[] { PartyData.Deck(1, "一番隊", baseCharacter) }, baseCharacter.Id, gold);
                // The evolution scene picks a base as fusion does.
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartyFusion;
                var manager = new GameObject("UIPartyEvolutionManager").AddComponent<UIPartyEvolutionManager>();
                var confirm = manager.EvolutionConfirmPrefabController;
                confirm.EvolutionCharacterPrefabParents = Parents(confirm, 2);
                confirm.EvolutionMaterialPrefabParents = Parents(confirm, 5);

                CharacterIconController icon = null;
                PartyHost.Wait(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().SingleOrDefault()) != null, "no list");
                Assert.Same(baseCharacter, icon.UserEquipCharacter);   // only characters with an evolution
                Player.RunUntil(() => false, 1.5);   // the scene finishes showing
                icon.Button.onClick.Invoke();

                // The alert title is empty until the confirm panel is filled.
                PartyHost.Wait(() => confirm.AlertTitle.text != "", "no confirm panel");
                Assert.Equal(alert, confirm.AlertTitle.text);
                Assert.Equal("800", confirm.InformationUseGold.text);
                Assert.Equal(canEvolve, manager.CanEvolution.Value);
                // Rows that cannot evolve end here; only the first row spends gold.
                if (!canEvolve) return;

                manager.InformationExecuteButton.onClick.Invoke();
                // Evolving costs 800: 1000 gold leaves 200.
                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == gold - 800, "not evolved");
                Assert.Equal(new long[] { 12, 21 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(21, GlobalObject.Instance.UserInfo.LeaderEquipId);
                // The base was the deck's first member and the leader; both now point to 21.
                Assert.Equal(21, GlobalObject.Instance.UserDecks[0].UserDeckDetails[0].EquipCharacterId);
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
