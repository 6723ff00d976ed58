/*
 * Starts the program for each test and drives NoticeManager's short and long notice controllers
 * and the age-check overlay. Tests press buttons by invoking their onClick directly and call
 * OnHideEnd themselves where the hide animation would end. A notice's action runs only after its
 * hide ends, so the order click, then OnHideEnd, matters. Actions are recorded in _clicked to show
 * which of them ran and in what order.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Common
{
    public class NoticeTests : CommonHost
    {
        /// <summary>
        /// Records which notice actions ran, in order.
        /// </summary>
        private readonly List<string> _clicked = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test begins from its own start-up.
        /// </summary>
        public NoticeTests() { Begin(); }

        private static NoticeShortController Short { get { return NoticeManager.Instance.NoticeShortController; } }

        private static NoticeLongController Long { get { return NoticeManager.Instance.NoticeLongController; } }

        [Fact]
        public void ShortNoticeShowsItsTextsAndTheClickedButtonsActionRunsOnceItHides()
        {
            // Two buttons are given, so OK and Cancel show and the third stays hidden.
            NoticeManager.Instance.CreateNotice("確認", "ダイヤを3個使います。", "OK", () => _clicked.Add("ok"), "キャンセル", () => _clicked.Add("cancel"));
            Assert.True(Player.RunUntil(() => Short.gameObject.activeSelf, 5), "no notice");

            Assert.Equal("確認", Short.TitleText.text);
            Assert.Equal("ダイヤを3個使います。", Short.DetailText.text);
            Assert.True(Short.OkButton.gameObject.activeSelf);
            Assert.True(Short.CancelButton.gameObject.activeSelf);
            Assert.False(Short.OtherButton.gameObject.activeSelf);

            Short.CancelButton.onClick.Invoke();
            // The click alone runs no action; the action waits for the hide to end.
            Assert.Empty(_clicked);
            Short.OnHideEnd(); // the end of the hide animation

            Assert.Equal(new[] { "cancel" }, _clicked);
            Assert.False(Short.gameObject.activeSelf);
            Assert.False(NoticeManager.Instance.IsActive);
        }

        /// <summary>More than 100 characters of detail take the long notice.</summary>
        [Theory]
        [InlineData(100, false)]
        [InlineData(101, true)]
        public void DetailLongerThanAHundredCharactersTakesTheLongNotice(int length, bool isLong)
        {
            // A string of 'あ' counts one character each, so 100 takes the short notice and 101 the
            // long one.
            NoticeManager.Instance.CreateNotice("お知らせ", new string('あ', length), "OK");
            Assert.True(Player.RunUntil(() => NoticeManager.Instance.IsActive, 5), "no notice");

            Assert.Equal(isLong, Long.gameObject.activeSelf);
            Assert.Equal(!isLong, Short.gameObject.activeSelf);
        }

        [Fact]
        public void NoticeWithoutDetailShowsNothing()
        {
            // An empty detail opens no notice at all.
            NoticeManager.Instance.CreateNotice("お知らせ", "", "OK");
            for (var i = 0; i < 3; i++) Player.Step();

            Assert.False(NoticeManager.Instance.IsActive);
            Assert.False(Short.gameObject.activeSelf);
        }

        /// <summary>A second notice closes the open one without running its action, then shows.</summary>
        [Fact]
        public void SecondNoticeClosesTheOpenOneWithoutItsAction()
        {
            NoticeManager.Instance.CreateNoticeShort("一つ目", "最初", "OK", () => _clicked.Add("first"));
            Assert.True(Player.RunUntil(() => Short.TitleText.text == "一つ目", 5), "no first notice");

            NoticeManager.Instance.CreateNoticeShort("二つ目", "次", "OK", () => _clicked.Add("second"));
            // After a step, the first notice is still shown; the second waits for the first one's
            // hide to end.
            Player.Step();
            Assert.Equal("一つ目", Short.TitleText.text);
            Short.OnHideEnd(); // the first one's hide animation ends
            Assert.True(Player.RunUntil(() => Short.TitleText.text == "二つ目", 5), "no second notice");

            Short.OkButton.onClick.Invoke();
            Short.OnHideEnd();
            // Only the second action ran, so the first notice was closed without its own.
            Assert.Equal(new[] { "second" }, _clicked);
        }

        /// <summary>
        /// The age check before the shop: twenty and over goes straight on; under twenty asks for
        /// the parents' consent first; closing goes nowhere.
        /// </summary>
        [Theory]
        [InlineData("Over20", AgeCategory.Over20, false, true)]
        [InlineData("Under16", AgeCategory.Under16, true, true)]
        [InlineData("From16To19", AgeCategory.Between16And19, true, false)]
        public void AgeCheckLeadsToTheShopOrAsksForConsentFirst(string button, AgeCategory category, bool asksConsent, bool consents)
        {
            var overlay = GlobalNavigatorOverlayManager.Instance;
            var panel = overlay.AgeVerificationPanelController;
            Player.Step();

            // The scene name is where the check leads once it passes.
            overlay.SetActiveAgeVerificationPanel(true, "LimitedShopScene");
            Assert.True(panel.gameObject.activeSelf);
            // Reads the public field named after the choice, such as "Over20Button", to press that
            // choice.
            var choice = (UnityEngine.UI.Button)typeof(AgeVerificationPanelController).GetField(button + "Button").GetValue(panel);
            choice.onClick.Invoke();
            panel.OnHideEnd(); // the end of the hide animation

            // The chosen category is stored on GlobalObject whether or not consent follows.
            Assert.Equal(category, GlobalObject.Instance.AgeCategory);
            Assert.False(panel.gameObject.activeSelf);
            if (asksConsent)
            {
                Assert.True(Player.RunUntil(() => Short.gameObject.activeSelf, 5), "no consent notice");
                Assert.Equal("購入確認", Short.TitleText.text);
                // No scene load after the first recorded one while the consent notice is open.
                Assert.Empty(Player.SceneLoads.Skip(1));
                (consents ? Short.OkButton : Short.CancelButton).onClick.Invoke();
                Short.OnHideEnd();
            }
            // The wait's result is not checked; when no shop load comes, it simply waits out its
            // limit of 1.
            Player.RunUntil(() => Player.SceneLoads.Contains("LimitedShopScene"), 1);

            Assert.Equal(consents, Player.SceneLoads.Contains("LimitedShopScene"));
        }

        [Fact]
        public void AgeCheckClosedGoesNowhere()
        {
            var overlay = GlobalNavigatorOverlayManager.Instance;
            var panel = overlay.AgeVerificationPanelController;
            Player.Step();
            overlay.SetActiveAgeVerificationPanel(true);

            // Closing the age check is pressed, and no category choice is made.
            panel.CloseButton.onClick.Invoke();
            panel.OnHideEnd();
            // Waits out the limit, in case a load of ShopScene comes.
            Player.RunUntil(() => Player.SceneLoads.Contains("ShopScene"), 1);

            Assert.False(panel.gameObject.activeSelf);
            Assert.DoesNotContain("ShopScene", Player.SceneLoads);
            Assert.False(NoticeManager.Instance.IsActive);
        }
    }
}
