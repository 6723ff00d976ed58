using System;
using Assets.Scripts.Core;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class ContactTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>
        /// An opinion can be sent only once written; the server's answer is confirmed and OK goes
        /// home with the menu closed.
        /// </summary>
        [Fact]
        public void WrittenOpinionIsSentAndOkGoesHome()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 3 });
            GlobalObject.Instance.HomeShowMenu = true;
            var contact = new GameObject("UIContactManager").AddComponent<UIContactManager>();
            Player.Step();
            Assert.False(contact.OpinionSendButton.interactable);

            contact.OpinionInputField.text = "ガチャをもっと";
            Assert.True(contact.OpinionSendButton.interactable);
            contact.OpinionSendButton.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("送信完了", notice.TitleText.text);
            Assert.Equal(string.Empty, contact.OpinionInputField.text);
            HomeShopHost.PressOk(notice);

            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "HomeScene", 10), "no load of HomeScene");
            Assert.False(GlobalObject.Instance.HomeShowMenu);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Help and the FAQ open the help scene marked as coming from here; back from there loads
        /// this scene again, with the inquiry panel after Help.
        /// </summary>
        [Theory]
        [InlineData(true, TransitionFromContact.Help)]
        [InlineData(false, TransitionFromContact.Faq)]
        public void HelpAndFaqOpenHelpAndComeBack(bool help, TransitionFromContact transition)
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 3 });
            var contact = new GameObject("UIContactManager").AddComponent<UIContactManager>();
            Player.Step();

            (help ? contact.HelpButton : contact.PopularQuestionButton).onClick.Invoke();
            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "HelpScene", 10), "no load of HelpScene");
            Assert.Equal(transition, GlobalObject.Instance.TransitionFromContact);
            Assert.Equal(help, GlobalObject.Instance.ContactShowInquiry);

            Player.Step(); // the frame the navigator gives the new scene before it takes another load
            GlobalNavigatorController.Instance.SubscribedBackButtonAction();
            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "ContactScene", 10), "no load of ContactScene");
        }
    }
}
