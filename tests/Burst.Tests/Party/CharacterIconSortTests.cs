/*
 * Checks that the sort panel narrows the character list. The three characters are two fire ones
 * (one of them locked) and one water one. The stored sort conditions are reset first, so the panel
 * opens on no element. Each case turns one toggle on, either an element or a condition, and
 * confirms with OK. It then waits for the list to shrink to the expected ids and for the sort info
 * text to name the choice.
 */
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    public class CharacterIconSortTests
    {
        /// <summary>A toggle group of the sort panel: one toggle named by each value.</summary>
        private static ToggleGroup Group(Component panel, string name, int count)
        {
            var group = new GameObject(name);
            group.transform.SetParent(panel.transform, false);
            var toggleGroup = group.AddComponent<ToggleGroup>();
            // There is one toggle for each value from 0 to count − 1, named by the number, so a
            // test can address a toggle by the enum value it stands for.
            for (var value = 0; value < count; value++)
            {
                var toggle = new GameObject(value.ToString());
                toggle.transform.SetParent(group.transform, false);
                // Each toggle is joined to the group component as well as placed under it in the
                // hierarchy.
                toggle.AddComponent<Toggle>().group = toggleGroup;
            }
            return toggleGroup;
        }

        private static Toggle Toggle(ToggleGroup group, int value)
        {
            // Single throws if no toggle, or more than one, carries that value's name.
            return group.GetComponentsInChildren<Toggle>().Single(x => x.name == value.ToString());
        }

        [Theory]
        [InlineData("element", (int)ElementType.水, new long[] { 13 })]
        [InlineData("condition", (int)SortCondition.鍵つき, new long[] { 12 })]
        public void TheSortPanelNarrowsTheOpenList(string group, int value, long[] shown)
        {
            using (var host = new PartyHost())
            {
                var fire = PartyData.Character(11, 101, element: ElementType.火);
                var locked = PartyData.Character(12, 102, element: ElementType.火);
                var water = PartyData.Character(13, 103, element: ElementType.水);
                locked.Lock = true;
                PartyData.Login(new[] { fire, locked, water }, new[] { PartyData.Deck(1, "一番隊", fire) }, fire.Id);
                // GlobalObject.Instance is shared, so resetting makes the panel open on the
                // default asserted below, whatever an earlier case stored.
                GlobalObject.Instance.ResetSortConditions();
                var sort = new GameObject("CharacterIconSort").AddComponent<CharacterIconSortManager>();
                sort.ElementToggleGroup = Group(sort, "Element", 7);
                sort.ConditionToggleGroup = Group(sort, "Condition", 4);
                sort.DisplayTypeToggleGroup = Group(sort, "Display", 12);
                var icons = new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>();
                var manager = new GameObject("UIPartyCharacterListManager").AddComponent<UIPartyCharacterListManager>();
                // The full list of three must be shown before the panel is opened, so the
                // narrowing is seen as a change.
                PartyHost.Wait(() => manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().Length == 3, "no list");
                Player.RunUntil(() => false, 1.5);   // the scene finishes showing

                icons.SortInfoButton.onClick.Invoke();
                Assert.True(Toggle(sort.ElementToggleGroup, 0).isOn);   // the stored setting: no element
                // The theory's string picks the group; the other group stays at its stored
                // setting.
                Toggle(group == "element" ? sort.ElementToggleGroup : sort.ConditionToggleGroup, value).isOn = true;
                sort.CharacterIconSortLongController.OnClickOk();
                sort.CharacterIconSortLongController.OnHideEnd();

                PartyHost.Wait(() => manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().Length == shown.Length, "list not narrowed");
                // Each case expects a single id, so the list's order cannot affect this check.
                Assert.Equal(shown, manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().Select(x => x.UserEquipCharacter.Id));
                // The sort info text names the chosen element or condition.
                Assert.Contains(group == "element" ? "水" : "鍵", icons.SortInfoText.text);
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
