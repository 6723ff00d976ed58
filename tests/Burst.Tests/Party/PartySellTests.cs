/*
 * Drives the sell screen inside a PartyHost with four owned characters worth 300, 1200, 50 and 70
 * gold. Of these, 13 is the deck member and leader and 14 is locked. Tests tap icons and read the
 * gained, total and count labels. They confirm the sale through the short notice with its OK
 * button and OnHideEnd, then wait until the gold and the character list have changed. The last
 * test builds its own 101 characters to check which page is shown after a sale.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Party
{
    public class PartySellTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets fresh DTOs, and setting
        /// Lock on _locked reaches no other test.
        /// </summary>
        private readonly UserEquipCharacterDto _a = PartyData.Character(11, 101, sellGold: 300);
        private readonly UserEquipCharacterDto _b = PartyData.Character(12, 102, sellGold: 1200);
        private readonly UserEquipCharacterDto _inDeck = PartyData.Character(13, 103, sellGold: 50);
        private readonly UserEquipCharacterDto _locked = PartyData.Character(14, 104, sellGold: 70);

        private UIPartySellManager OpenSellScreen(int gold)
        {
            // Lock is set before login, so the list the screen reads already has character 14
            // locked.
            _locked.Lock = true;
            PartyData.Login(new[] { _a, _b, _inDeck, _locked }, new[] { PartyData.Deck(1, "一番隊", _inDeck) }, _inDeck.Id, gold);
            new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartySell;
            var manager = new GameObject("UIPartySellManager").AddComponent<UIPartySellManager>();
            // All four get icons, including the deck member and the locked one; they are refused
            // only when tapped.
            PartyHost.Wait(() => Icons(manager).Length == 4, "no character list");
            return manager;
        }

        private static CharacterIconController[] Icons(UIPartySellManager manager)
        {
            return manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>();
        }

        private static void Tap(UIPartySellManager manager, UserEquipCharacterDto character)
        {
            // Icons are matched by the DTO reference; Single throws if the character has no icon
            // on the shown page or has more than one.
            Icons(manager).Single(x => x.UserEquipCharacter == character).Button.onClick.Invoke();
        }

        [Fact]
        public void SellingTheChosenCharactersAddsTheirGoldAndTakesThemOut()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenSellScreen(1000);

                Tap(manager, _a);
                Tap(manager, _b);
                // Gained is 300 + 1200 = 1500, and the total after the sale is 1000 + 1500 = 2500.
                Assert.Equal("1500", manager.GetGoldText.text);
                Assert.Equal("2500", manager.TotalGoldText.text);
                Assert.Equal("<color=yellow>2</color>/10", manager.SelectCountText.text);

                manager.ExecuteButton.onClick.Invoke();
                var notice = NoticeManager.Instance.NoticeShortController;
                // The notice counts as shown once it is active with the sale's title.
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.TitleText.text == "売却確認", "no confirm");
                Assert.Contains("<color=yellow>2体</color>", notice.DetailText.text);
                Assert.Contains("1,500", notice.DetailText.text);
                notice.OkButton.onClick.Invoke();
                // After OK, OnHideEnd is called by hand at the point where the notice's hide
                // animation would end.
                notice.OnHideEnd();

                // Gold reaches 2500, and only the deck member 13 and the locked 14 are left.
                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == 2500, "gold not added");
                Assert.Equal(new long[] { 13, 14 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
                // Both characters go in a single request to the sell path.
                Assert.Single(host.Requested("/api/PartyApi/Sell"));
                // After the sale the selection is empty and the gained label is back to 0.
                Assert.Empty(CharacterIconManager.Instance.SelectedCharacters);
                Assert.Equal("0", manager.GetGoldText.text);
                Assert.Empty(Player.Exceptions);
            }
        }

        /// <summary>Reset drops the selection too, so a character chosen before it is not sold.</summary>
        [Fact]
        public void ResetDropsTheSelectionSoOnlyLaterChoicesAreSold()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenSellScreen(1000);

                Tap(manager, _a);
                // Reset drops _a from the selection, so only _b's 1200 is gained.
                manager.ResetButton.onClick.Invoke();
                Tap(manager, _b);
                Assert.Equal("1200", manager.GetGoldText.text);

                manager.ExecuteButton.onClick.Invoke();
                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.TitleText.text == "売却確認", "no confirm");
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();

                // 1000 + 1200 = 2200; _a, id 11, stays owned.
                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == 2200, "gold not added");
                Assert.Equal(new long[] { 11, 13, 14 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
            }
        }

        [Fact]
        public void GoldStopsAtTheCap()
        {
            using (var host = new PartyHost())
            {
                // 99999500 + 1500 would be 100001000; the total label shows the cap of 99999999
                // instead.
                var manager = OpenSellScreen(99999500);

                Tap(manager, _a);
                Tap(manager, _b);
                Assert.Equal("99999999", manager.TotalGoldText.text);

                // The cap warning comes first, then the sale's own confirmation.
                manager.ExecuteButton.onClick.Invoke();
                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.DetailText.text.Contains("ゴルドは99,999,999以上増加しません。"), "no cap warning");
                // OK on the warning, then its hide end, leads on to the sale's own confirmation.
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.TitleText.text == "売却確認", "no confirm");
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();

                // The gold is stored at the cap, not at the uncapped sum.
                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == 99999999, "gold not capped");
            }
        }

        [Theory]
        [InlineData(13, "パーティに編成中のため、")]
        [InlineData(14, "ロックされているため、")]
        public void DeckMembersAndLockedCharactersAreNotSold(long id, string reason)
        {
            using (var host = new PartyHost())
            {
                var manager = OpenSellScreen(1000);

                // Tapping 13 or 14 brings up a refusal notice instead of selecting the character.
                Tap(manager, GlobalObject.Instance.UserEquipCharacters.Single(x => x.Id == id));

                var notice = NoticeManager.Instance.NoticeShortController;
                // The detail text is empty until the refusal notice is filled.
                PartyHost.Wait(() => notice.DetailText.text != "", "no notice");
                Assert.Equal("売却できません", notice.TitleText.text);
                Assert.StartsWith(reason, notice.DetailText.text);
                // The refused character did not get into the selection.
                Assert.Empty(CharacterIconManager.Instance.SelectedCharacters);
            }
        }

        /// <summary>
        /// 101 characters make three pages of 50; selling the one on page 3 leaves two pages, and
        /// the list comes back on a full page 1, not an empty page 3.
        /// </summary>
        [Fact]
        public void SellingTheLastPagesCharacterShowsAFilledPage()
        {
            using (var host = new PartyHost())
            {
                // 101 characters make pages of 50, 50 and 1.
                var characters = Enumerable.Range(1, 101).Select(i => PartyData.Character(i, 101)).ToArray();
                // Character 101 is the deck's member and the leader.
                PartyData.Login(characters, new[] { PartyData.Deck(1, "一番隊", characters[100]) }, 101);
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartySell;
                var manager = new GameObject("UIPartySellManager").AddComponent<UIPartySellManager>();
                var right = new PointerEventData(null) { delta = new Vector2(-130f, 0f) };
                PartyHost.Wait(() => Icons(manager).Length == 50, "no character list");
                // Two right turns lead from page 1 to page 3; the half second of frames before
                // each turn lets the scene or the previous turn finish.
                for (var i = 0; i < 2; i++)
                {
                    Player.RunUntil(() => false, 0.5);
                    // A drag of -130 along x turns to the page on the right.
                    manager.UIScrollViewController.OnBeginDrag(right);
                    manager.UIScrollViewController.OnDrag(right);
                    manager.UIScrollViewController.OnEndDrag(right);
                }
                // Page 3 holds the single character left over after two pages of 50.
                PartyHost.Wait(() => Icons(manager).Length == 1, "no page 3");
                Player.RunUntil(() => false, 0.5);

                // The one icon is selected and the sale is started.
                Icons(manager)[0].Button.onClick.Invoke();
                manager.ExecuteButton.onClick.Invoke();
                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.TitleText.text == "売却確認", "no confirm");
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();

                // Selling one leaves 100 characters, which is two full pages, so page 3 no longer
                // exists.
                PartyHost.Wait(() => GlobalObject.Instance.UserEquipCharacters.Length == 100, "not sold");
                // 50 icons show that the list left the vanished page 3 for a full page.
                PartyHost.Wait(() => Icons(manager).Length == 50, "no filled page after the sale");
            }
        }
    }
}
