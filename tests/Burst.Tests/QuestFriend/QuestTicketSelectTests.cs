/*
 * These tests use QuestTicketSelectListManager on its own, with no server. The constructor resets
 * the player and builds the manager with six selected-ticket display slots while its object is
 * inactive. Held makes a held ticket slot with a count and registers it through AddList. Tests
 * pick tickets by tap, by Add and by holding a slot down. They check the selected list, the held
 * counts, the slot texts and the buttons, and Dispose resets the player again.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Item;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// Picking quest tickets: the held slots and the selected list, with at most five kinds and
    /// nine of each, by tap and by holding a slot down.
    /// </summary>
    public class QuestTicketSelectTests : IDisposable
    {
        private readonly QuestTicketSelectListManager _manager;

        public QuestTicketSelectTests()
        {
            Player.Reset();
            var go = new GameObject("QuestTicketSelectList");
            go.SetActive(false);
            _manager = go.AddComponent<QuestTicketSelectListManager>();
            _manager.QuestTicketPrefabControllers = Enumerable.Range(0, 6)
                .Select(i => new GameObject("selected" + i).AddComponent<QuestTicketPrefabController>()).ToArray();
            go.SetActive(true);
        }

        public void Dispose() { Player.Reset(); }

        private QuestTicketPrefabController Held(int id, int count)
        {
            var slot = new GameObject("held" + id).AddComponent<QuestTicketPrefabController>();
            // The type equals the id, so each held slot is a ticket kind of its own.
            slot.Set(new UserEquipQuestTicketDto { ItemCount = count, QuestTicketMaster = new QuestTicketMasterDto { Id = id, Type = id } }, true, true, 140f);
            _manager.AddList(slot);
            return slot;
        }

        [Fact]
        public void TapsPickTicketsUpToNineOfAKindAndTakeThemBack()
        {
            // With 12 held, ten taps pick only 9. That leaves 12 − 9 = 3 held, shown as x03, and
            // the held button turns off at the limit.
            var held = Held(1, 12);
            for (var i = 0; i < 10; i++) held.Button.onClick.Invoke();

            Assert.Equal(9, _manager.SelectedEquipTickets.Count);
            Assert.Equal(3, held.CurrentCount);
            Assert.Equal("x03", held.HasCountText.text);
            Assert.False(held.Button.enabled);
            var shown = _manager.QuestTicketPrefabControllers[0];
            Assert.Equal("x9", shown.SelectCountText.text);

            // Tapping the shown slot puts one ticket back: 8 selected, 4 held, and the held button
            // is on again.
            shown.Button.onClick.Invoke();
            Assert.Equal(8, _manager.SelectedEquipTickets.Count);
            Assert.Equal(4, held.CurrentCount);
            Assert.True(held.Button.enabled);
        }

        [Fact]
        public void ASixthKindIsRefusedAndResetGivesEveryTicketBack()
        {
            // Six kinds with 2 each: five kinds are accepted and the sixth is refused, but a
            // second ticket of an already chosen kind still goes in, so counts read {0,1,1,1,1,2}.
            var held = Enumerable.Range(1, 6).Select(id => Held(id, 2)).ToArray();

            Assert.All(held.Take(5), x => Assert.True(_manager.Add(x)));
            Assert.False(_manager.Add(held[5]));
            Assert.True(_manager.Add(held[0]));
            Assert.Equal(new[] { 0, 1, 1, 1, 1, 2 }, held.Select(x => x.CurrentCount));

            // Reset returns every selected ticket to its held slot and empties each display slot.
            _manager.Reset();
            Assert.Empty(_manager.SelectedEquipTickets);
            Assert.All(held, x => Assert.Equal(2, x.CurrentCount));
            Assert.All(_manager.QuestTicketPrefabControllers, x => Assert.Null(x.UserEquipQuestTicket));
        }

        [Fact]
        public void HoldingASlotKeepsPickingUntilTheLimitAndTheReleasingTapPicksNoMore()
        {
            // Pressing and holding a slot with 20 held keeps picking tickets without further taps.
            var held = Held(4, 20);
            ((IPointerDownHandler)held).OnPointerDown(new PointerEventData(EventSystem.current));

            Assert.True(Player.RunUntil(() => _manager.SelectedEquipTickets.Count == 9, 10), "no repeat");
            ((IPointerUpHandler)held).OnPointerUp(new PointerEventData(EventSystem.current));
            held.Button.onClick.Invoke();

            Assert.Equal(9, _manager.SelectedEquipTickets.Count);
            // The held count is 20 − 9 = 11: the tap that follows the release adds nothing past
            // the limit.
            Assert.Equal(11, held.CurrentCount);
            Assert.Empty(Player.Exceptions);
        }
    }
}
