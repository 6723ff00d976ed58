/*
 * Walks the character exchange screen from the item list to the reload. Four characters are given
 * luck, and one of them sits in a deck. The exchange item asks for luck 3 from ★2 or above, so
 * only the two ★2 characters outside any deck are offered. Picking both reaches the needed luck
 * and enables the exchange. After the confirm, the result notice appears, both traded characters
 * leave GlobalObject, and OK reloads the scene.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Party
{
    public class CharacterExchangeTests
    {
        [Fact]
        public void CharactersOfEnoughLuckAreTradedForTheChosenItem()
        {
            using (var host = new PartyHost())
            {
                var low = PartyData.Character(11, 101, rarity: 1);    // below the item's rarity 2
                var two = PartyData.Character(12, 102, rarity: 2);
                var one = PartyData.Character(13, 103, rarity: 2);
                var member = PartyData.Character(14, 104, rarity: 3);  // in a deck
                low.PlusLuck = 5; two.PlusLuck = 2; one.PlusLuck = 1; member.PlusLuck = 4;
                PartyData.Login(new[] { low, two, one, member }, new[] { PartyData.Deck(1, "一番隊", member) }, member.Id);
                new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.CharacterExchange;
                var confirm = new GameObject("CharacterConfirmNotice").AddComponent<CharacterConfirmNoticeManager>();
                var manager = new GameObject("CharacterExchangeManager").AddComponent<CharacterExchangeManager>();

                CharacterExchangeItemPrefabController item = null;
                // Waiting on the luck text as well as the item means the asserts below read a
                // filled-in row.
                PartyHost.Wait(() => (item = manager.ExchangeItemScrollView.GetComponentsInChildren<CharacterExchangeItemPrefabController>().FirstOrDefault()) != null
                    && item.NeedLuckText.text == "3", "no exchange item");
                Assert.Equal("★2以上3体以内で", item.ConditionText.text);
                Player.RunUntil(() => false, 1.5);   // the scene finishes showing
                item.Button.onClick.Invoke();

                CharacterIconController[] icons = null;
                PartyHost.Wait(() => (icons = manager.CharacterScrollView.GetComponentsInChildren<CharacterIconController>()).Length == 2, "no candidates");
                // 11 is left out as rarity 1 and 14 as a deck member. The ids are sorted because
                // the scroll view's order is not checked.
                Assert.Equal(new long[] { 12, 13 }, icons.Select(x => x.UserEquipCharacter.Id).OrderBy(x => x));

                icons.Single(x => x.UserEquipCharacter == two).Button.onClick.Invoke();
                // Two's luck 2 alone is below the item's need of 3.
                Assert.False(manager.ExchangeButton.enabled);   // luck 2 of 3
                icons.Single(x => x.UserEquipCharacter == one).Button.onClick.Invoke();
                // The picked lucks add up: 2 from two plus 1 from one gives 3.
                Assert.Equal("3", manager.SummaryLuckText.text);
                Assert.True(manager.ExchangeButton.enabled);

                manager.ExchangeButton.onClick.Invoke();
                var longNotice = confirm.CharacterConfirmNoticeLongController;
                PartyHost.Wait(() => longNotice.gameObject.activeSelf, "no confirm");
                // The test calls OnHideEnd itself, in place of the end of the hide clip, so the
                // confirmed exchange goes on.
                longNotice.OnClickOk();
                longNotice.OnHideEnd();

                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => notice.gameObject.activeSelf && notice.TitleText.text == "交換完了", "no result");
                Assert.StartsWith("<color=yellow>ダイヤ×100</color>", notice.DetailText.text);
                // Only the untraded 11 and 14 are left in the player's list.
                Assert.Equal(new long[] { 11, 14 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
                Assert.Single(host.Requested("/api/CharacterExchangeApi/Exchange"));
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();
                // OK on the result notice loads the exchange scene again.
                PartyHost.Wait(() => Player.SceneLoads.Contains("CharacterExchangeScene"), "no reload");
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
