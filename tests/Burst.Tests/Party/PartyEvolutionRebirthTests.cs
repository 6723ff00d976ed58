/*
 * Drives the evolution and rebirth screen against the party test host. Each test logs in a roster
 * and deck, opens UIPartyEvolutionRebirthManager and waits for the listed target icon. It then
 * taps the icon and reads the confirm controller's figures. The confirm controller is given a
 * hand-built page prefab right after the manager is created, and its pages are copied from that
 * prefab. The first test goes on through the execute button and the confirm notice, then checks
 * that the server's result replaced the base in roster, deck and leader. The other tests stop at
 * the confirm page.
 */
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Party
{
    public class PartyEvolutionRebirthTests
    {
        /// <summary>The confirm page as the scene's prefab has it: five material slots, the two transform marks.</summary>
        private static GameObject ConfirmPrefab()
        {
            var prefab = new GameObject("EvolutionRebirthConfirm");
            var page = prefab.AddComponent<EvolutionRebirthConfirmPrefabController>();
            // Each material slot parent is a child of the page root, so every copy of the page
            // carries its own five slots.
            page.MaterialPrefabParents = Enumerable.Range(1, 5).Select(i =>
            {
                var parent = new GameObject("Material" + i);
                parent.transform.SetParent(prefab.transform, false);
                return parent.transform;
            }).ToArray();
            page.TransformSprites = new[] { new Sprite(), new Sprite() };
            // Shelving parents the page under an inactive object, so the page itself never starts;
            // only the copies the confirm controller makes do.
            return PartyHost.Shelve(prefab);
        }

        [Fact]
        public void AnEvolvedCharacterTakesTheBasesPlaceInRosterDeckAndLeader()
        {
            using (var host = new PartyHost())
            {
                var baseCharacter = PartyData.Character(11, 101, cost: 5);
                baseCharacter.Level = 15;   // the max level of its rarity, as evolution asks
                var other = PartyData.Character(12, 102);
                // Gold starts at 1000: the confirm page asks 800 and the result leaves 200, so the
                // later gold wait proves the server's answer was applied. The base sits in the
                // deck's second slot and is also the leader.
                PartyData.Login(new[] { baseCharacter, other }, new[] { PartyData.Deck(1, "一番隊", other, baseCharacter) }, baseCharacter.Id, 1000);
                var manager = new GameObject("UIPartyEvolutionRebirthManager").AddComponent<UIPartyEvolutionRebirthManager>();
                manager.ConfirmController.ConfirmPrefab = ConfirmPrefab();

                CharacterIconController icon = null;
                // The list fills over frames after its request, so the icon is captured inside the
                // wait condition rather than looked up once.
                PartyHost.Wait(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().SingleOrDefault()) != null, "no list");
                Assert.Same(baseCharacter, icon.UserEquipCharacter);   // only the server's targets are listed
                Assert.True(icon.EvolutionIcon.activeSelf);

                icon.Button.onClick.Invoke();
                var confirm = manager.ConfirmController;
                // The used gold text reads 800 only once this character's page is built, so it
                // serves as the sign that the confirm page is ready.
                PartyHost.Wait(() => confirm.UseGoldText.text == "800", "no confirm page");
                Assert.Equal("進化", confirm.ExecuteButtonText.text);
                Assert.True(confirm.ExecuteButton.enabled);

                confirm.ExecuteButton.onClick.Invoke();
                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.TitleText.text == "実行確認", "no confirm notice");
                // After OK, the test ends the notice's hiding itself by calling OnHideEnd before
                // waiting for the result.
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();

                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == 200, "result not taken");
                // Id 11 is gone and 21, the evolved character from the server's answer, is in its
                // place; 12 is untouched.
                Assert.Equal(new long[] { 12, 21 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(21, GlobalObject.Instance.UserInfo.LeaderEquipId);
                // Index 1 is the base's slot in the deck built at login. It must now point to 21,
                // both by id and by the attached character object, whose CharacterId 201 comes
                // from the answer.
                var slot = GlobalObject.Instance.UserDecks[0].UserDeckDetails[1];
                Assert.Equal((21L, 201), (slot.EquipCharacterId, slot.UserEquipCharacter.CharacterId));
                // One list request and one evolution request: the screen neither reloads the list
                // nor sends twice.
                Assert.Single(host.Requested("/api/PartyApi/GetEvolutionRebirthList"));
                Assert.Single(host.Requested("/api/PartyApi/Evolution"));
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void ACharacterBelowMaxLevelCannotEvolve()
        {
            using (var host = new PartyHost())
            {
                var baseCharacter = PartyData.Character(11, 101, cost: 5);   // level 1 of 15
                PartyData.Login(new[] { baseCharacter }, new[] { PartyData.Deck(1, "一番隊", baseCharacter) }, baseCharacter.Id, 1000);
                var manager = new GameObject("UIPartyEvolutionRebirthManager").AddComponent<UIPartyEvolutionRebirthManager>();
                manager.ConfirmController.ConfirmPrefab = ConfirmPrefab();
                CharacterIconController icon = null;
                PartyHost.Wait(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().SingleOrDefault()) != null, "no list");

                icon.Button.onClick.Invoke();
                var confirm = manager.ConfirmController;
                // The page still builds and shows its cost even though evolution is refused. The
                // refusal shows in the page's CanExecute, its alert and the disabled execute
                // button.
                PartyHost.Wait(() => confirm.UseGoldText.text == "800", "no confirm page");
                // Single also asserts that the confirm view holds exactly one page.
                var page = confirm.UIScrollViewController.GetComponentsInChildren<EvolutionRebirthConfirmPrefabController>().Single();
                Assert.False(page.CanExecute);
                Assert.Equal("進化に必要なキャラクターレベルが足りません。", page.AlertText.text);
                Assert.False(confirm.ExecuteButton.enabled);
            }
        }

        /// <summary>A character that can only be reborn has one page, the first, and it is the rebirth's.</summary>
        [Fact]
        public void ACharacterThatCanOnlyBeRebornConfirmsTheRebirth()
        {
            using (var host = new PartyHost())
            {
                // Serving the rebirth folder after the constructor has served the default one
                // replaces the data, so the list and confirm answers describe a rebirth instead of
                // an evolution.
                PartyHost.Serve("data-rebirth");
                var baseCharacter = PartyData.Character(11, 101, cost: 5);
                PartyData.Login(new[] { baseCharacter }, new[] { PartyData.Deck(1, "一番隊", baseCharacter) }, baseCharacter.Id, 1000);
                var manager = new GameObject("UIPartyEvolutionRebirthManager").AddComponent<UIPartyEvolutionRebirthManager>();
                manager.ConfirmController.ConfirmPrefab = ConfirmPrefab();
                CharacterIconController icon = null;
                PartyHost.Wait(() => (icon = manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>().SingleOrDefault()) != null, "no list");

                icon.Button.onClick.Invoke();
                var confirm = manager.ConfirmController;
                // 900 is the rebirth's gold cost in that data, different from the evolution's 800,
                // so the wait ends only on the rebirth figures.
                PartyHost.Wait(() => confirm.UseGoldText.text == "900", "no rebirth figures");
                Assert.Equal(TransformType.Rebirth, confirm.CurrentTransformType);
                Assert.Equal("転化", confirm.ExecuteButtonText.text);
            }
        }
    }
}
