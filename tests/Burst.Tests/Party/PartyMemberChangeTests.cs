/*
 * Covers the party member change screen. OpenMemberChange logs in four characters with the first
 * three in deck 1 and _a as leader. It builds four member slots and the icon manager in member
 * change mode, then opens the manager and waits for the four icons. Tests tap slots and icons and
 * read CurrentUserDeckDetails. The save button sends ChangeMember and returns to the deck scene.
 * Refused edits show a notice and leave the members as they were.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    public class PartyMemberChangeTests
    {
        /// <summary>
        /// xUnit makes these fresh for each test; _d starts outside the deck.
        /// </summary>
        private readonly UserEquipCharacterDto _a = PartyData.Character(11, 101);
        private readonly UserEquipCharacterDto _b = PartyData.Character(12, 102);
        private readonly UserEquipCharacterDto _c = PartyData.Character(13, 103);
        private readonly UserEquipCharacterDto _d = PartyData.Character(14, 104);

        private UIPartyMemberChangeManager OpenMemberChange()
        {
            PartyData.Login(new[] { _a, _b, _c, _d }, new[] { PartyData.Deck(1, "一番隊", _a, _b, _c) }, _a.Id);
            new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartyMemberChange;
            // The four member slots of the scene.
            var list = new GameObject("PartyMemberSelectList").AddComponent<PartyMemberSelectListManager>();
            list.PartyMemberPrefabControllers = Enumerable.Range(1, 4)
                .Select(i => new GameObject("Member" + i).AddComponent<PartyMemberPrefabController>())
                .ToArray();
            var manager = new GameObject("UIPartyMemberChangeManager").AddComponent<UIPartyMemberChangeManager>();
            // The manager is not handed the list, so this checks that it found the one created
            // above.
            Assert.Same(list, manager.PartyMemberSelectListManager);
            PartyHost.Wait(() => Icons(manager).Length == 4, "no character list");
            return manager;
        }

        private static CharacterIconController[] Icons(UIPartyMemberChangeManager manager)
        {
            return manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>();
        }

        private static void TapSlot(UIPartyMemberChangeManager manager, int position)
        {
            // Positions are one-based, as DeckPosition numbers them, while the array is
            // zero-based.
            manager.PartyMemberSelectListManager.PartyMemberPrefabControllers[position - 1].Button.onClick.Invoke();
        }

        private static void TapIcon(UIPartyMemberChangeManager manager, UserEquipCharacterDto character)
        {
            Icons(manager).Single(x => x.UserEquipCharacter == character).Button.onClick.Invoke();
        }

        [Fact]
        public void APickedSlotTakesTheTappedCharacterAndTheDeckIsSaved()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenMemberChange();
                Assert.Equal("一番隊", manager.PartyNameText.text);

                TapSlot(manager, 2);
                TapIcon(manager, _d);
                // Slot 2 now holds _d (14) and _b has left the party; nothing has been sent yet.
                Assert.Equal(new long[] { 11, 14, 13 }, manager.CurrentUserDeckDetails.OrderBy(x => x.DeckPositionId).Select(x => x.EquipCharacterId));
                // Full alpha marks the save button as available after an edit.
                Assert.Equal(1f, manager.SaveButtonCanvasGroup.alpha);

                manager.SaveButton.onClick.Invoke();

                // Saving ends with a load of the deck scene, which is the sign that the request
                // has finished.
                PartyHost.Wait(() => Player.SceneLoads.Contains("PartyDeckScene"), "not back on the deck screen");
                var deck = GlobalObject.Instance.UserDecks[0];
                Assert.Equal(new[] { (DeckPosition.Position1, 11L), (DeckPosition.Position2, 14L), (DeckPosition.Position3, 13L) },
                    deck.UserDeckDetails.OrderBy(x => x.DeckPositionId).Select(x => (x.DeckPositionId, x.EquipCharacterId)));
                // The saved detail references the _d object itself, not only its id.
                Assert.Same(_d, deck.UserDeckDetails[1].UserEquipCharacter);
                Assert.Single(host.Requested("/api/PartyApi/ChangeMember"));
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void TwoTappedSlotsSwapTheirMembers()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenMemberChange();

                TapSlot(manager, 1);
                // Slot 4 starts empty, so the swap moves the leader to position 4 and leaves
                // position 1 without a detail; the selection is cleared after the second tap.
                TapSlot(manager, 4);

                Assert.Equal(new[] { (DeckPosition.Position2, 12L), (DeckPosition.Position3, 13L), (DeckPosition.Position4, 11L) },
                    manager.CurrentUserDeckDetails.OrderBy(x => x.DeckPositionId).Select(x => (x.DeckPositionId, x.EquipCharacterId)));
                Assert.Null(manager.PartyMemberSelectListManager.SelectedUserDeckDetail.Value);
            }
        }

        [Theory]
        [InlineData(1, 11, "リーダーを外すことはできません")]            // the leader's own slot
        [InlineData(2, 13, "パーティを変更する場合は解除する必要があります。")] // a member of another slot
        public void RefusedChangesLeaveTheMembersAsTheyWere(int slot, long character, string message)
        {
            using (var host = new PartyHost())
            {
                var manager = OpenMemberChange();

                // Slot 1 with character 11 taps the leader onto its own slot, which would take it
                // out. Slot 2 with 13 picks a character already sitting in slot 3.
                TapSlot(manager, slot);
                TapIcon(manager, GlobalObject.Instance.UserEquipCharacters.Single(x => x.Id == character));

                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.DetailText.text != "", "no notice");
                Assert.Equal(message, notice.DetailText.text);
                // All three members stay in their original positions.
                Assert.Equal(new long[] { 11, 12, 13 }, manager.CurrentUserDeckDetails.OrderBy(x => x.DeckPositionId).Select(x => x.EquipCharacterId));
            }
        }

        [Fact]
        public void AnEmptiedPartyIsNotSent()
        {
            using (var host = new PartyHost())
            {
                // Deck 2 holds only _b and CurrentDeckId selects it, so clearing slot 1 empties
                // the whole party; the leader _a is in deck 1.
                PartyData.Login(new[] { _a, _b }, new[] { PartyData.Deck(1, "一番隊", _a), PartyData.Deck(2, "二番隊", _b) }, _a.Id);
                GlobalObject.Instance.CurrentDeckId = 2;
                // The scene type is left at its default here, yet the list still shows both
                // characters.
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>();
                var list = new GameObject("PartyMemberSelectList").AddComponent<PartyMemberSelectListManager>();
                list.PartyMemberPrefabControllers = Enumerable.Range(1, 4).Select(i => new GameObject("Member" + i).AddComponent<PartyMemberPrefabController>()).ToArray();
                var manager = new GameObject("UIPartyMemberChangeManager").AddComponent<UIPartyMemberChangeManager>();
                PartyHost.Wait(() => Icons(manager).Length == 2, "no character list");

                TapSlot(manager, 1);
                TapIcon(manager, _b);   // the same character again takes it out of the slot
                manager.SaveButton.onClick.Invoke();

                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.DetailText.text != "", "no notice");
                Assert.Equal("パーティを空にすることはできません。", notice.DetailText.text);
                // The empty party is refused before sending, so no ChangeMember request is made.
                Assert.Empty(host.Requested("/api/PartyApi/ChangeMember"));
            }
        }
    }
}
