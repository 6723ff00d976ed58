/*
 * Checks the party character list and its detail panel. Opening the list with one unread character
 * sends one ReadCharacters request and clears that character's flag. Tapping a character opens its
 * detail, where the lock button locks it. After the detail is shown again with Set, a second tap
 * unlocks it. An extra half second of running then confirms that no third ChangeLock request
 * follows.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Party
{
    public class PartyCharacterListTests
    {
        [Fact]
        public void TheListMarksNewCharactersReadAndTheDetailLocksOne()
        {
            using (var host = new PartyHost())
            {
                var a = PartyData.Character(11, 101, hp: 120);
                var b = PartyData.Character(12, 102);
                var fresh = PartyData.Character(13, 103);
                fresh.Unread = true;
                PartyData.Login(new[] { a, b, fresh }, new[] { PartyData.Deck(1, "一番隊", a) }, a.Id);
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>();
                var manager = new GameObject("UIPartyCharacterListManager").AddComponent<UIPartyCharacterListManager>();

                CharacterIconController[] icons = null;
                PartyHost.Wait(() => (icons = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>()).Length == 3, "no list");
                // The wait is for exactly one request, so a second ReadCharacters would fail here
                // too.
                PartyHost.Wait(() => host.Requested("/api/PartyApi/ReadCharacters").Length == 1, "new character not marked read");
                Assert.False(fresh.Unread);

                Player.RunUntil(() => false, 1.5);   // the scene finishes showing
                icons.Single(x => x.UserEquipCharacter == a).Button.onClick.Invoke();
                // Passing true also finds an inactive detail. The result may still be null, hence
                // the null check in the wait.
                var detail = manager.CharacterDetailParent.GetComponentInChildren<CharacterDetailPrefabController>(true);
                PartyHost.Wait(() => detail != null && detail.HpText.text == "120", "no detail");
                Assert.Equal("タイプ：バランス", detail.StatusTypeText.text);

                detail.LockButton.onClick.Invoke();
                PartyHost.Wait(() => a.Lock, "not locked");
                // The lock button's image switches to the locked sprite once the lock is saved.
                Assert.Equal(detail.LockImage, detail.LockButtonImage.sprite);

                // Shown again, the detail still sends one request a tap.
                detail.Set(a, () => { }, true);
                PartyHost.Wait(() => detail.LockButtonImage.sprite == detail.LockImage && detail.HpText.text == "120", "not shown again", 2);
                Player.RunUntil(() => false, 0.6);
                detail.LockButton.onClick.Invoke();
                PartyHost.Wait(() => !a.Lock && host.Requested("/api/PartyApi/ChangeLock").Length == 2, "not unlocked");
                // Running on after the unlock gives any late duplicate request time to arrive
                // before the count is checked.
                Player.RunUntil(() => false, 0.5);
                Assert.Equal(2, host.Requested("/api/PartyApi/ChangeLock").Length);
                Assert.False(a.Lock);
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
