/*
 * Drives the login bonus screen from a hand-built reward DTO, in the order the screen walks it.
 * First the days are shown, then a tap opens one popup per reward got today, and the home notice
 * stack runs only after the last popup closes. The tests build the day rows and empty the comeback
 * rows themselves before starting. Reward builds every DTO, so the expected texts follow from its
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Common;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Login;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UniRx.Triggers;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class LoginBonusTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>
        /// The monthly pass type gets the pass's name and every other type the continuous name. A
        /// count of 2 gives "2日目". The item is always gold, named from its amount, so 300 gives
        /// "ゴルド300". already marks a day as got, and received marks a reward got today.
        /// </summary>
        private static LoginBonusRewardDto Reward(AppCode.LoginBonusType type, int count, int itemNum, bool already, bool received, string description = null)
        {
            return new LoginBonusRewardDto
            {
                BonusType = type,
                BonusName = type == AppCode.LoginBonusType.マンスリーパス ? "マンスリーパス" : "連続ログインボーナス",
                ContinuousCountString = count + "日目",
                Description = description,
                Count = count,
                Item = new ItemDto { EquipCategory = AppCode.EquipCategory.ゴルド, ItemId = 1, Name = "ゴルド" + itemNum, ItemNum = itemNum },
                IsAlready = already,
                IsReceived = received,
            };
        }

        /// <summary>
        /// The login bonus as home starts it: the monthly pass's diamonds are credited, the days
        /// are shown, each reward got today pops up in turn, and once the last is closed the
        /// screen hides and the next home notice runs.
        /// </summary>
        [Fact]
        public void TodaysRewardsPopUpInTurnThenTheNextHomeNoticeRuns()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9, PaidDiamond = 3 });
            var manager = new GameObject("LoginBonusManager").AddComponent<LoginBonusManager>();
            var detail = manager.DetailController;
            // One row per continuous reward. The DTO below lists three.
            detail.Controllers = Enumerable.Range(1, 3).Select(i => new GameObject("Day" + i).AddComponent<LoginBonusItemPrefabController>()).ToList();
            // Given an empty list rather than left unset, since the screen is built with both the
            // detail and comeback controllers.
            manager.ComebackDetailController.Controllers = new List<LoginBonusItemPrefabController>();
            // The scene holds the dialogs hidden.
            detail.gameObject.SetActive(false);
            manager.LongConfirmController.gameObject.SetActive(false);
            manager.ShortConfirmController.gameObject.SetActive(false);
            var nextNotice = false;
            // The flag shows when the home notice stack moves on. It must still be false while a
            // popup is open.
            GlobalObject.Instance.HomeNoticeActions.Push(() => nextNotice = true);
            var dto = new LoginBonusDto
            {
                TotalLogin = 3,
                CurrentLoginCount = 2,
                ContinuousRewardDtos = new List<LoginBonusRewardDto>
                {
                    Reward(AppCode.LoginBonusType.通常連続, 3, 300, false, false),
                    Reward(AppCode.LoginBonusType.通常連続, 1, 100, true, false),
                    Reward(AppCode.LoginBonusType.通常連続, 2, 200, true, true),
                },
                ElapsedDaysRewardDtos = new List<LoginBonusRewardDto> { Reward(AppCode.LoginBonusType.継続, 5, 500, false, false) },
                MonthlyPassRewardDto = Reward(AppCode.LoginBonusType.マンスリーパス, 0, 10, false, true, "30日間毎日もらえます"),
            };

            manager.StartLoginBonus(dto);

            Assert.True(Player.RunUntil(() => detail.Controllers[1].GetImage.activeSelf && detail.TotalController.BonusCount.text != string.Empty, 10), "no days shown");
            // The 3 paid diamonds the player started with, plus the pass's 10.
            Assert.Equal(13, GlobalObject.Instance.UserInfo.PaidDiamond);
            Assert.Equal("連続ログイン　2日目", detail.TitleText.text);
            // The next elapsed-day reward is at 5 logins and TotalLogin is 3, which leaves 2 days.
            Assert.Equal("次の継続ボーナスまで" + Environment.NewLine + "あと 2 日", detail.TotalText.text);
            Assert.Equal(new[] { "連続1日", "連続2日", "連続3日" }, detail.Controllers.Select(x => x.BonusDayCount.text));
            // The got image follows IsAlready: days 1 and 2 are true, day 3 is false.
            Assert.Equal(new[] { true, true, false }, detail.Controllers.Select(x => x.GetImage.activeSelf));

            ((IPointerClickHandler)detail.GetComponent<ObservableEventTrigger>()).OnPointerClick(new PointerEventData(EventSystem.current));
            var longPopup = manager.LongConfirmController;
            Assert.True(Player.RunUntil(() => longPopup.gameObject.activeSelf, 5), "no monthly pass popup");
            Assert.Equal("30日間毎日もらえます", longPopup.SpecialText.text);
            Assert.Equal(string.Join(Environment.NewLine, "マンスリーパス", "0日目", "ゴルド10", "GET!!しました。"), longPopup.ConfirmText.text);
            longPopup.OnClickClose();
            // The hide end is called by the test after the close. The next popup is only awaited
            // once both have run.
            longPopup.OnHideEnd();

            var shortPopup = manager.ShortConfirmController;
            Assert.True(Player.RunUntil(() => shortPopup.gameObject.activeSelf, 5), "no day 2 popup");
            Assert.StartsWith("連続ログインボーナス" + Environment.NewLine + "2日目", shortPopup.ConfirmText.text);
            // Day 2's popup is still open, so the home notice must not have run yet.
            Assert.False(nextNotice);
            shortPopup.OnClickClose();
            shortPopup.OnHideEnd();

            Assert.True(Player.RunUntil(() => nextNotice, 5), "the next home notice did not run");
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>With no elapsed-day rewards the days are still shown, with no days left to count.</summary>
        [Fact]
        public void WithoutElapsedDayRewardsTheDaysAreStillShown()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var manager = new GameObject("LoginBonusManager").AddComponent<LoginBonusManager>();
            var detail = manager.DetailController;
            detail.Controllers = Enumerable.Range(1, 2).Select(i => new GameObject("Day" + i).AddComponent<LoginBonusItemPrefabController>()).ToList();
            manager.ComebackDetailController.Controllers = new List<LoginBonusItemPrefabController>();
            var dto = new LoginBonusDto
            {
                TotalLogin = 2,
                CurrentLoginCount = 1,
                ContinuousRewardDtos = new List<LoginBonusRewardDto>
                {
                    Reward(AppCode.LoginBonusType.通常連続, 1, 100, true, true),
                    Reward(AppCode.LoginBonusType.通常連続, 2, 200, false, false),
                },
                ElapsedDaysRewardDtos = new List<LoginBonusRewardDto>(),
            };

            manager.StartLoginBonus(dto);

            Assert.True(Player.RunUntil(() => detail.Controllers[1].BonusDayCount.text == "連続2日", 5), "no days shown");
            // With no elapsed-day rewards, no target exists to count toward, and the text shows 0
            // days.
            Assert.Equal("次の継続ボーナスまで" + Environment.NewLine + "あと 0 日", detail.TotalText.text);
            Assert.Empty(Player.Exceptions);
        }
    }
}
