/*
 * Checks the item screen's three tabs against the host's item list: evolution items, sanctuary
 * evolution items and plus items. Row prefabs built by RowPrefab are given to the manager before
 * any frame runs. The whole list arrives through a single request, and each tab switch fills the
 * scroll view with its own row type only.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    public class PartyItemTests
    {
        /// <summary>A list row as the scene's prefab has it: one slot parent per element or category.</summary>
        private static GameObject RowPrefab<T>(int slots) where T : Component
        {
            // The slot parents are made children of the row root, so each copied row has its own;
            // the row component is added after them.
            var prefab = new GameObject(typeof(T).Name);
            var parents = Enumerable.Range(1, slots).Select(i =>
            {
                var parent = new GameObject("Slot" + i);
                parent.transform.SetParent(prefab.transform, false);
                return parent.transform;
            }).ToArray();
            var row = prefab.AddComponent<T>();
            // Parents is set by reflection because the row types share only the field's name. A
            // type without a public field of that name makes GetField return null, and SetValue
            // then throws.
            typeof(T).GetField("Parents").SetValue(row, parents);
            return PartyHost.Shelve(prefab);
        }

        [Fact]
        public void TheItemScreenListsTheOwnedItemsOfEachTab()
        {
            using (var host = new PartyHost())
            {
                PartyData.Login(new[] { PartyData.Character(11, 101) }, new[] { PartyData.Deck(1, "一番隊") }, 11);
                var manager = new GameObject("UIPartyItemManager").AddComponent<UIPartyItemManager>();
                // Six slots for the evolution row and four for the plus row, one per element or
                // category.
                manager.EvolutionItemListPrefab = RowPrefab<EvolutionItemListPrefabController>(6);
                manager.PlusItemListPrefab = RowPrefab<PlusItemListPrefabController>(4);

                EvolutionItemPrefabController[] slots = null;
                // Empty slots carry the component too, so only slots holding an item are counted;
                // the default data owns two evolution items.
                Assert.True(Player.RunUntil(() => (slots = manager.UIScrollViewController.GetComponentsInChildren<EvolutionItemPrefabController>())
                    .Count(x => x.UserEquipEvolutionItem != null) == 2), "no evolution items");
                // Slots follow the elements' order: 火 first, 水 second.
                Assert.Equal(new[] { (1001, 3), (1002, 12) }, slots.Where(x => x.UserEquipEvolutionItem != null)
                    .Select(x => (x.UserEquipEvolutionItem.EvolutionItemMaster.Id, x.CurrentCount)));
                // The count is shown with an x and two digits, so 3 becomes x03.
                Assert.Equal("x03", slots.First(x => x.UserEquipEvolutionItem != null).HasCountText.text);

                // The scene finishes showing (its title drops in) before a tab is tapped.
                Player.RunUntil(() => false, 1.5);
                // The tab has loaded once the page title has changed and an item with id 2001
                // appears.
                manager.SanctuaryEvolutionItemButton.onClick.Invoke();
                Assert.True(Player.RunUntil(() => GlobalNavigatorSettings.Instance.PageTitle == "聖域進化アイテム一覧"
                    && manager.UIScrollViewController.GetComponentsInChildren<EvolutionItemPrefabController>().Any(x => x.UserEquipEvolutionItem?.EvolutionItemMaster.Id == 2001)), "no sanctuary items");

                // Another pause before the next tab, for the same reason.
                Player.RunUntil(() => false, 1.5);
                manager.PlusItemButton.onClick.Invoke();
                PlusItemIconPrefabController[] icons = null;
                Assert.True(Player.RunUntil(() => (icons = manager.UIScrollViewController.GetComponentsInChildren<PlusItemIconPrefabController>())
                    .Count(x => x.UserEquipPlusItem != null) == 4), "no plus items");
                Assert.Equal("強化アイテム一覧", GlobalNavigatorSettings.Instance.PageTitle);
                // A tab shows its own list only.
                Assert.Empty(manager.UIScrollViewController.GetComponentsInChildren<EvolutionItemListPrefabController>());
                // All four categories appear in order, and those not owned keep a count of zero.
                Assert.Equal(new[] { (PlusItemCategory.Hpプラス, 4), (PlusItemCategory.Atkプラス, 2), (PlusItemCategory.Defプラス, 0), (PlusItemCategory.Skillプラス, 0) }, icons.Where(x => x.UserEquipPlusItem != null)
                    .Select(x => (x.UserEquipPlusItem.PlusItemMaster.Category, x.CurrentCount)));
                // One request serves all tabs, so switching tabs reuses the list fetched on
                // opening.
                Assert.Single(host.Requested("/api/PartyApi/GetItemList"));
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
