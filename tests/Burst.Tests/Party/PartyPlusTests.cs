/*
 * Tests the plus enhancement screen. After login, OpenPlus creates the chosen item list with five
 * slots, the icon manager in plus mode, the manager and a four-slot row prefab. Each test then
 * waits for the character and item lists, fixes the base and taps plus items. The first test runs
 * the two-press execute and checks the gold and plus values. The second checks that an item stops
 * being selectable once its value reaches the cap.
 */
using System.Linq;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Burst.Shared.Dto.Item;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    public class PartyPlusTests
    {
        /// <summary>
        /// xUnit makes this fresh for each test, which matters because the second test raises its
        /// PlusHitPoint.
        /// </summary>
        private readonly UserEquipCharacterDto _base = PartyData.Character(11, 101);

        /// <summary>The scene's plus item rows (one slot per category) and the five slots of the chosen items.</summary>
        private static UIPartyPlusManager OpenPlus()
        {
            var selected = new GameObject("PlusItemSelectList").AddComponent<PlusItemSelectListManager>();
            // Five slots for chosen items, matching the limit of five in the select count text.
            selected.PlusItemIconPrefabControllers = Enumerable.Range(1, 5)
                .Select(i => new GameObject("Selected" + i).AddComponent<PlusItemIconPrefabController>()).ToArray();
            new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartyPlus;
            var manager = new GameObject("UIPartyPlusManager").AddComponent<UIPartyPlusManager>();
            PartyHost.FillFusionConfirm(manager.FusionAnimationController);
            var row = new GameObject("PlusItemList");
            var parents = Enumerable.Range(1, 4).Select(i =>
            {
                var parent = new GameObject("Slot" + i);
                parent.transform.SetParent(row.transform, false);
                return parent.transform;
            }).ToArray();
            row.AddComponent<PlusItemListPrefabController>().Parents = parents;
            // The row prefab is set after the manager is created but before any frame runs, in
            // time for the item list to build.
            manager.PlusItemListPrefab = PartyHost.Shelve(row);
            return manager;
        }

        private static PlusItemIconPrefabController Item(UIPartyPlusManager manager, int id)
        {
            // Only slots holding an item are searched, and Single asserts that exactly one holds
            // the given id.
            return manager.PlusItemListScrollViewController.GetComponentsInChildren<PlusItemIconPrefabController>()
                .Single(x => x.UserEquipPlusItem != null && x.UserEquipPlusItem.PlusItemMaster.Id == id);
        }

        [Fact]
        public void PlusItemsRaiseTheBasesPlusValuesForTheirGold()
        {
            using (var host = new PartyHost())
            {
                PartyData.Login(new[] { _base }, new[] { PartyData.Deck(1, "一番隊", _base) }, _base.Id, 10000);
                var manager = OpenPlus();
                CharacterIconController icon = null;
                // Both lists must have content before tapping; the icon is captured inside the
                // wait.
                Assert.True(Player.RunUntil(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().FirstOrDefault()) != null
                    && manager.PlusItemListScrollViewController.GetComponentsInChildren<PlusItemIconPrefabController>().Any(x => x.UserEquipPlusItem != null)), "screen not built");
                // One more frame runs after both lists appear, before the first tap.
                Player.Step();

                icon.Button.onClick.Invoke();
                manager.BaseCharacterSelectButton.onClick.Invoke();
                Assert.True(CharacterIconManager.Instance.IsFixedBaseCharacter.Value);

                var hp = Item(manager, 3001);
                // Each tap chooses one more of the same item.
                for (var i = 0; i < 3; i++) hp.Button.onClick.Invoke();
                Item(manager, 3002).Button.onClick.Invoke();

                // Four HP items owned, three chosen: one left.
                Assert.Equal(1, hp.CurrentCount);
                // The expected cost is computed from the same selection rebuilt as DTOs, three of
                // item 3001 and one of 3002, passed to CharacterStatusManager.CalcPlusGold.
                var chosen = new[]
                {
                    new UserEquipPlusItemDto { ItemCount = 3, PlusItemMaster = hp.UserEquipPlusItem.PlusItemMaster },
                    new UserEquipPlusItemDto { ItemCount = 1, PlusItemMaster = Item(manager, 3002).UserEquipPlusItem.PlusItemMaster }
                };
                var gold = CharacterStatusManager.CalcPlusGold(_base, chosen);
                Assert.Equal(gold.ToString(), manager.InformationUseGold.text);
                // Two item kinds are chosen, so the count reads 2 even though four taps were made.
                Assert.Equal("<color=yellow>2</color>/5", manager.InformationSelectCount.text);

                manager.InformationExecuteButton.onClick.Invoke();   // the confirmation
                Player.RunUntil(() => false, 2.1);                    // the button takes one tap per 2 s
                manager.InformationExecuteButton.onClick.Invoke();   // the enhancement

                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == 10000 - gold, "gold not taken");
                // Three HP items give PlusHitPoint 3 and one of 3002 gives PlusAttack 1, on the
                // same base object.
                Assert.Equal((3, 1), (_base.PlusHitPoint, _base.PlusAttack));
                // The deck's copy of the base shows the same values.
                Assert.Equal(3, GlobalObject.Instance.UserDecks[0].UserDeckDetails[0].UserEquipCharacter.PlusHitPoint);
                Assert.Single(host.Requested("/api/PartyApi/Plus"));
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void ItemsOfAMaxedValueCannotBeChosen()
        {
            using (var host = new PartyHost())
            {
                // Set before login so that the roster holds the raised value.
                _base.PlusHitPoint = 9;   // one below the cap of 10
                PartyData.Login(new[] { _base }, new[] { PartyData.Deck(1, "一番隊", _base) }, _base.Id, 10000);
                var manager = OpenPlus();
                CharacterIconController icon = null;
                Assert.True(Player.RunUntil(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().FirstOrDefault()) != null
                    && manager.PlusItemListScrollViewController.GetComponentsInChildren<PlusItemIconPrefabController>().Any(x => x.UserEquipPlusItem != null)), "screen not built");
                Player.Step();
                icon.Button.onClick.Invoke();
                manager.BaseCharacterSelectButton.onClick.Invoke();

                var hp = Item(manager, 3001);
                // The taps go through OnPointerClick instead of onClick.Invoke, so the button
                // itself handles them and can ignore the second once it is turned off.
                hp.Button.OnPointerClick(null);
                hp.Button.OnPointerClick(null);   // a tap on the turned-off item does nothing

                // The first item reaches the cap, after which the HP items turn off.
                Assert.Equal(1, PlusItemSelectListManager.Instance.SelectedPlusItems.Count);
                Assert.False(hp.Button.enabled);
            }
        }
    }
}
