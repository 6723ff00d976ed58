/*
 * Checks what the app schedules as local notifications when the player pauses and what it cancels
 * on resume, and how push registration and delivery mark menu buttons. Each case seeds the shared
 * GlobalObject state and PlayerPrefs, through SignIn or directly. It then pauses the simulated
 * player and reads the schedule through Scheduled as "code:title:seconds" strings. The
 * constructor's Begin runs before every case, so each case starts from a fresh host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.QuestScene.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.User;
using Prime31.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Common
{
    public class NotificationTests : CommonHost
    {
        /// <summary>
        /// PlayerPrefs key under which the pending event quests are stored as a dictionary keyed by
        /// quest id.
        /// </summary>
        private const string EventQuestsKey = "115w+yJwgCz!?";
        /// <summary>
        /// PlayerPrefs key of the full-AP reminder setting: 0 turns the reminder off, while 1 or no
        /// saved value leaves it on.
        /// </summary>
        private const string ApFullSettingKey = "mgbDKTLwVynK=dUa";

        public NotificationTests()
        {
            Begin();
        }

        /// <summary>
        /// Puts a signed-in user in GlobalObject with the last heal time set secondsSinceLastHeal
        /// in the past, so the reminder's delay counts from that moment. The tutorial state
        /// defaults to End, the state in which reminders are scheduled.
        /// </summary>
        private static void SignIn(int actionPoint, int maxActionPoint, double secondsSinceLastHeal, TutorialState tutorial = TutorialState.End)
        {
            GlobalObject.Instance.TutorialUser = new TutorialUserDto { TutorialStatus = tutorial };
            GlobalObject.Instance.UserInfo = new UserInfoDto
            {
                ActionPoint = actionPoint,
                MaxActionPoint = maxActionPoint,
                ActionPointLastHealTime = DateTime.Now.AddSeconds(-secondsSinceLastHeal),
            };
        }

        /// <summary>
        /// Flattens the schedule to "code:title:seconds" strings in the order LocalNotifications
        /// lists them, so a whole schedule can be checked with one Assert.Equal.
        /// </summary>
        private static string[] Scheduled()
        {
            return LocalNotifications.Scheduled.Select(x => $"{x.RequestCode}:{x.Title}:{x.SecondsFromNow}").ToArray();
        }

        /// <summary>
        /// Leaving the app schedules the full-AP reminder, the coming event quests and the GvG entry
        /// deadline; coming back cancels them all.
        /// </summary>
        [Fact]
        public void LeavingTheAppSchedulesTheRemindersAndComingBackCancelsThem()
        {
            SignIn(40, 50, 0);
            // Quest 10 starts in an hour, 11 started an hour ago and 12 starts in 50 seconds. Only
            // 10 is scheduled (3600 seconds), and 11 is the one dropped from the stored
            // dictionary.
            PlayerPrefsExtensions.SetClass(EventQuestsKey, new Dictionary<int, EventQuestData>
            {
                { 10, new EventQuestData { QuestName = "春祭り", EventStartDateTime = DateTime.Now.AddHours(1) } },
                { 11, new EventQuestData { QuestName = "冬祭り", EventStartDateTime = DateTime.Now.AddHours(-1) } },
                { 12, new EventQuestData { QuestName = "夏祭り", EventStartDateTime = DateTime.Now.AddSeconds(50) } },
            });
            // A notice two hours ahead, with the GvG notification enabled, gives request code 2 at
            // 7200 seconds.
            GlobalObject.Instance.GvGNotice = new GvGNoticeDto { NoticeDate = DateTime.Now.AddHours(2) };
            GlobalObject.Instance.IsGvGNotificationEnabled = true;

            Player.Pause(true);

            // 40 of 50 AP is 10 missing points at 180 seconds each, which gives 1800.
            Assert.Equal(new[] { "1:APが全回復しました！:1800", "10:【春祭り】が開始されました！:3600", "2:まもなく聖戦のエントリーが締め切りとなります:7200" }, Scheduled());
            Assert.Equal(new[] { 10, 12 }, PlayerPrefsExtensions.GetClass<Dictionary<int, EventQuestData>>(EventQuestsKey).Keys.OrderBy(x => x));

            // Resuming cancels every notification the pause scheduled.
            Player.Pause(false);

            Assert.Empty(Scheduled());
        }

        /// <summary>
        /// The full-AP reminder needs AP short of full by more than 100 seconds of healing, and the
        /// setting on (on when never saved); three minutes heal one point.
        /// </summary>
        [Theory]
        [InlineData(40, 50, 0, null, 1800)]
        [InlineData(49, 50, 60, null, 120)]
        [InlineData(49, 50, 100, null, 0)]
        [InlineData(50, 50, 0, null, 0)]
        [InlineData(40, 50, 0, 0, 0)]
        [InlineData(40, 50, 0, 1, 1800)]
        public void FullApReminderFollowsTheHealingTimeAndTheSetting(int actionPoint, int max, double sinceHeal, int? setting, int seconds)
        {
            SignIn(actionPoint, max, sinceHeal);
            // When no setting is given, nothing is saved and the reminder stays on.
            if (setting.HasValue) PlayerPrefs.SetInt(ApFullSettingKey, setting.Value);

            Player.Pause(true);

            // In the second case one missing point takes 180 seconds and 60 have passed, leaving
            // 120. The third case leaves 80, which is not over 100, so nothing is scheduled. A
            // seconds value of 0 expects an empty schedule.
            Assert.Equal(seconds == 0 ? new string[0] : new[] { "1:APが全回復しました！:" + seconds }, Scheduled());
        }

        [Fact]
        public void NothingIsScheduledDuringTheTutorial()
        {
            // Any tutorial state other than End; outside the tutorial, 40 missing points would
            // give a 7200-second reminder.
            SignIn(10, 50, 0, TutorialState.Gacha);

            Player.Pause(true);

            Assert.Empty(Scheduled());
        }

        /// <summary>
        /// The app registers for push and keeps the registration id as its device token; a talk,
        /// friend request or team timeline push marks its menu button as new, others mark nothing.
        /// </summary>
        [Theory]
        [InlineData("1", "TalkButton")]
        [InlineData(2L, "FriendListButton")]
        [InlineData("7", "TeamTimelineButton")]
        [InlineData("8", null)]
        [InlineData(null, null)]
        public void PushIsRegisteredAndMarksTheMenuButtonOfItsCategory(object category, string button)
        {
            // A fresh id on each run, so a token kept from an earlier case cannot satisfy the wait
            // below.
            PushService.RegistrationId = "registration-" + Guid.NewGuid().ToString("N");
            var menu = GlobalNavigatorSubMenuManager.Instance;
            new GameObject("Push").AddComponent<PushNotificationRegisterMonoBehaviour>();
            Assert.True(Player.RunUntil(() => PushNotificationRegisterMonoBehaviour.DeviceToken == PushService.RegistrationId, 5), "not registered");

            var data = new Dictionary<string, object> { { "message", "新着" } };
            // The category arrives as a string or as a long (2L); null leaves the key out of the
            // payload.
            if (category != null) data["category"] = category;
            PushService.Deliver(data);
            // Gives the delivered payload two frames to be handled before the balloons are read.
            Player.Step();
            Player.Step();

            // Reads each button field of the menu by reflection and keeps those whose balloon
            // shows "新着あり", so an unexpected extra mark also fails the check.
            var marked = new[] { "TalkButton", "FriendListButton", "TeamTimelineButton" }
                .Where(x => ((UnityEngine.UI.Button)typeof(GlobalNavigatorSubMenuManager).GetField(x).GetValue(menu)).GetComponent<ButtonBalloonController>().NoticeBalloonText.text == "新着あり")
                .ToArray();
            Assert.Equal(button == null ? new string[0] : new[] { button }, marked);
            // The registration id must also be saved in PlayerPrefs.
            Assert.Equal(PushService.RegistrationId, PlayerPrefs.GetString("QFFufAzw-ueoa0=*"));
        }
    }
}
