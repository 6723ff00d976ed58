/*
 * Tests the data transfer screen through the shared host. Each test signs in a fresh user, adds
 * the screen's manager, runs one frame, then presses buttons and reads the short notice. Issuing a
 * code goes through a confirmation to the server's answer. A transfer is checked with a counter on
 * the shared server's requests, and Dispose resets the player after every test.
 */
using System;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class DataTransferTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        private static UIDataTransferManager OpenDataTransfer()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var transfer = new GameObject("UIDataTransferManager").AddComponent<UIDataTransferManager>();
            // One frame runs before the test touches the screen, so it acts after the screen's
            // first frame rather than straight after AddComponent.
            Player.Step();
            return transfer;
        }

        /// <summary>A confirmed code issue shows the server's code, password and expiry.</summary>
        [Fact]
        public void IssuedCodeIsShown()
        {
            var transfer = OpenDataTransfer();

            transfer.CreateConfirmButton.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no confirmation");
            Assert.Equal("コード発行確認", notice.TitleText.text);
            HomeShopHost.PressOk(notice);

            // The code appears only after the server answers, so the test polls for up to ten
            // seconds instead of reading the text at once.
            Assert.True(Player.RunUntil(() => transfer.ResultCode.text == "123456789012", 10), "no code");
            Assert.Equal("pass1234", transfer.ResultPassword.text);
            Assert.Equal("2000/04/01 18:05:09", transfer.ResultExpireDate.text);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A transfer needs both fields and a numeric code; otherwise an error says so and no
        /// request is made.
        /// </summary>
        [Theory]
        [InlineData("", "pass", "パスワードが入力されていません。")]
        [InlineData("1234", "", "パスワードが入力されていません。")]
        [InlineData("12a4", "pass", "パスワードが違います。")]
        public void TransferNeedsBothFieldsAndANumericCode(string code, string password, string lastLine)
        {
            var transfer = OpenDataTransfer();
            var requests = 0;
            // Counts every request the shared server reports while subscribed; the method, path
            // and status are ignored.
            Action<string, string, int> count = (method, path, status) => requests++;
            Burst.Tests.Start.StartHost.Server.Requested += count;
            try
            {
                transfer.TransferCode.text = code;
                transfer.Password.text = password;
                transfer.TransferButton.onClick.Invoke();

                var notice = NoticeManager.Instance.NoticeShortController;
                Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no error");
                // EndsWith is used because the detail can hold more text before the line that
                // names the failure; for example, "12a4" is not numeric and ends in the
                // wrong-password line.
                Assert.EndsWith(lastLine, notice.DetailText.text);
                // Zero requests shows the check stopped the transfer before anything reached the
                // server.
                Assert.Equal(0, requests);
            }
            finally
            {
                // Unsubscribed in finally, so a failed assertion does not leave the counter
                // attached to the static server for later tests.
                Burst.Tests.Start.StartHost.Server.Requested -= count;
            }
        }
    }
}
