/*
 * Tests the deck editing screen: totals, position swaps, a refused save and its retry, the leader
 * change and renaming. The four characters have hp 100, 200, 400 and 800. Deck 1 holds the first
 * three and leaves its fourth slot empty, while deck 2 holds only the fourth character.
 * OpenDeckScreen logs in and builds the manager with the deck prefab. It waits for deck 1's four
 * cards and a shown name before each test acts. Every test runs inside a PartyHost using block.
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
    public class PartyDeckTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets fresh
        /// characters. The doubling hp values make each member's share of a total visible.
        /// </summary>
        private readonly UserEquipCharacterDto _a = PartyData.Character(11, 101, hp: 100);
        private readonly UserEquipCharacterDto _b = PartyData.Character(12, 102, hp: 200);
        private readonly UserEquipCharacterDto _c = PartyData.Character(13, 103, hp: 400);
        private readonly UserEquipCharacterDto _d = PartyData.Character(14, 104, hp: 800);

        /// <summary>One deck page as the scene's prefab has it: four slots for the members.</summary>
        private static GameObject DeckPrefab()
        {
            var prefab = new GameObject("PartyDeck");
            var controller = prefab.AddComponent<PartyDeckPrefabController>();
            // Enumerable.Range(1, 4) gives slots named Position1 to Position4, one per deck
            // position.
            controller.DeckPositionTransforms = Enumerable.Range(1, 4).Select(i =>
            {
                var slot = new GameObject("Position" + i);
                slot.transform.SetParent(prefab.transform, false);
                return slot.transform;
            }).ToArray();
            return PartyHost.Shelve(prefab);
        }

        private UIPartyDeckManager OpenDeckScreen(PartyHost host)
        {
            PartyData.Login(new[] { _a, _b, _c, _d }, new[] { PartyData.Deck(1, "一番隊", _a, _b, _c), PartyData.Deck(2, "二番隊", _d) }, _a.Id);
            var manager = new GameObject("UIPartyDeckManager").AddComponent<UIPartyDeckManager>();
            manager.PartyDeckPrefab = DeckPrefab();
            // The wait needs both the four cards and a non-empty name, so the asserts read a
            // filled page.
            PartyHost.Wait(() => Cards(manager, 1).Length == 4 && manager.PartyNameText.text != "", "no deck page");
            return manager;
        }

        /// <summary>
        /// Cards are filtered to one deck and sorted by DeckPosition. This makes index 0 always
        /// Position1, whatever the child order, and empty slots keep their place.
        /// </summary>
        private static PartyDeckDetailPrefabController[] Cards(UIPartyDeckManager manager, int deckId)
        {
            return manager.UIScrollViewController.GetComponentsInChildren<PartyDeckPrefabController>()
                .Where(x => x.DeckId == deckId)
                .SelectMany(x => x.GetComponentsInChildren<PartyDeckDetailPrefabController>())
                .OrderBy(x => x.DeckPosition)
                .ToArray();
        }

        [Fact]
        public void TheDeckPageShowsTheFirstDeckAndItsTotals()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenDeckScreen(host);

                Assert.Equal("一番隊", manager.PartyNameText.text);
                // The empty fourth slot has no UserDeckDetail, so ?. turns it into a null entry.
                Assert.Equal(new long?[] { 11, 12, 13, null }, Cards(manager, 1).Select(x => x.UserDeckDetail?.EquipCharacterId));
                // Only the first card shows the leader icon, since the login made the first
                // character the leader.
                Assert.Equal(new[] { true, false, false, false }, Cards(manager, 1).Select(x => x.LeaderIcon.activeSelf));
                // 100 + 200 + 400 = 700; the fourth character is in deck 2, so it is left out.
                PartyHost.Wait(() => manager.UserDeckStatusPrefabController.TotalHpText.text == "700", "no hp total");
                // The three members cost 5 each, for 15 against the MaxDeckCost of 50 set at
                // login.
                Assert.Equal("15/50", manager.UserDeckStatusPrefabController.TotalCostText.text);
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void SwappingTwoSlotsSavesTheDeckInItsNewOrder()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenDeckScreen(host);

                // The first press starts swap mode and the second ends it, which is when the save
                // is sent.
                manager.PositionChangeButton.onClick.Invoke();
                Cards(manager, 1)[0].Button.onClick.Invoke();
                // The first character moves to the empty fourth slot, which leaves Position1 empty
                // and the other two where they were.
                Cards(manager, 1)[3].Button.onClick.Invoke();   // the empty fourth slot
                manager.PositionChangeButton.onClick.Invoke();

                var deck = GlobalObject.Instance.UserDecks.First(x => x.DeckId == 1);
                PartyHost.Wait(() => deck.UserDeckDetails.Any(x => x.DeckPositionId == DeckPosition.Position4), "deck not saved");
                // No Position1 entry is expected, since the empty slot moved to the front.
                Assert.Equal(new[] { (DeckPosition.Position2, 12L), (DeckPosition.Position3, 13L), (DeckPosition.Position4, 11L) },
                    deck.UserDeckDetails.OrderBy(x => x.DeckPositionId).Select(x => (x.DeckPositionId, x.EquipCharacterId)));
                Assert.Single(host.Requested("/api/PartyApi/ChangeMember"));
                // After the save, the screen is expected to return to Idle mode.
                PartyHost.Wait(() => manager.CurrentMode.Value == UIPartyDeckManager.PartyDeckMode.Idle, "still swapping");
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void AnUnchangedSwapSendsNothing()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenDeckScreen(host);

                manager.PositionChangeButton.onClick.Invoke();
                Cards(manager, 1)[1].Button.onClick.Invoke();   // one slot picked, none to swap with
                manager.PositionChangeButton.onClick.Invoke();
                // One step lets a frame run before checking that nothing was sent.
                Player.Step();

                Assert.Equal(UIPartyDeckManager.PartyDeckMode.Idle, manager.CurrentMode.Value);
                Assert.Empty(host.Requested("/api/PartyApi/ChangeMember"));
            }
        }

        [Fact]
        public void ARefusedSaveKeepsTheDeckAndItsRetrySavesIt()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenDeckScreen(host);
                // From here the host answers from the data-refused set, so the swap's save is
                // turned down.
                PartyHost.Serve("data-refused");

                manager.PositionChangeButton.onClick.Invoke();
                Cards(manager, 1)[0].Button.onClick.Invoke();
                Cards(manager, 1)[1].Button.onClick.Invoke();
                manager.PositionChangeButton.onClick.Invoke();

                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.DetailText.text == "編成を保存できませんでした", "no notice");
                Assert.Equal("リトライ", notice.OKButtonText.text);
                // After the refusal, the deck in GlobalObject keeps its old order.
                Assert.Equal(new long[] { 11, 12, 13 }, GlobalObject.Instance.UserDecks[0].UserDeckDetails.OrderBy(x => x.DeckPositionId).Select(x => x.EquipCharacterId));

                // Switching back before pressing retry means the second attempt is answered from
                // the normal data.
                PartyHost.Serve("data");
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();
                // After the retry saves the swap, the second character comes first.
                PartyHost.Wait(() => GlobalObject.Instance.UserDecks[0].UserDeckDetails.OrderBy(x => x.DeckPositionId).First().EquipCharacterId == 12, "not saved on retry");
                // Two requests are counted: the refused one and its retry.
                Assert.Equal(2, host.Requested("/api/PartyApi/ChangeMember").Length);
            }
        }

        [Fact]
        public void TheLeaderMovesToTheTappedMember()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenDeckScreen(host);

                manager.LeaderChangeButton.onClick.Invoke();
                // One frame runs between entering leader mode and tapping a card.
                Player.Step();
                // Index 2 is the third character, id 13.
                Cards(manager, 1)[2].Button.onClick.Invoke();
                manager.LeaderChangeButton.onClick.Invoke();

                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.LeaderEquipId == 13, "leader not saved");
                Assert.Single(host.Requested("/api/PartyApi/ChangeLeader"));
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void RenamingTheShownDeckStoresItsNewName()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenDeckScreen(host);

                manager.PartyNameChangeButton.onClick.Invoke();
                var nameChange = manager.PartyNameChangePrefabController;
                PartyHost.Wait(() => nameChange.CurrentName.text == "一番隊", "no name panel");
                // The name is typed with spaces around it, and the trimmed "新選組" is the one
                // expected to be saved.
                nameChange.InputField.text = " 新選組 ";
                nameChange.Button.onClick.Invoke();

                PartyHost.Wait(() => GlobalObject.Instance.UserDecks[0].Name == "新選組", "name not saved");
                Assert.Equal("新選組", manager.PartyNameText.text);
                Assert.Single(host.Requested("/api/PartyApi/ChangeName"));
                // Renaming only changes the shown deck; deck 2 keeps its name.
                Assert.Equal("二番隊", GlobalObject.Instance.UserDecks[1].Name);
            }
        }
    }
}
