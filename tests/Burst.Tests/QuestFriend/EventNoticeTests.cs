/*
 * Checks the quest campaign notice built from the global event data: four days of events are set
 * around today and the notice list is created. The test waits for the list's content to show
 * before reading the day rows, their item titles and their times.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Home;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.QuestFriend
{
    public class EventNoticeTests : QuestFriendHost
    {
        /// <summary>
        /// The campaign notice lists each day's quest events from today on, by the server clock;
        /// a day without events is left out.
        /// </summary>
        [Fact]
        public void TheCampaignNoticeListsTheEventDaysFromTodayOn()
        {
            BeginOnQuestFriendData();
            // Today is taken from the server clock's date, so the data's days match what the
            // notice counts as today.
            var today = NtpDateTime.Instance.Now.Date;
            // Each event runs from 10:00 to 22:00 on the day given as an offset from today, which
            // is the time text checked at the end.
            EventNoticeQuestDetailDto Event(string title, int day) =>
                new EventNoticeQuestDetailDto { Title = title, SubTitle = "", StartDate = today.AddDays(day).AddHours(10), EndDate = today.AddDays(day).AddHours(22) };
            // Yesterday falls before today and tomorrow has no events, so only today (two events)
            // and the day after tomorrow (one event) should become rows.
            GlobalObject.Instance.EventNotice = new EventNoticeDto
            {
                EventNoticeQuests = new[]
                {
                    new EventNoticeQuestDto { Date = today.AddDays(-1), Details = new[] { Event("昨日の祭り", -1) } },
                    new EventNoticeQuestDto { Date = today, Details = new[] { Event("収穫祭", 0), Event("経験値2倍", 0) } },
                    new EventNoticeQuestDto { Date = today.AddDays(1), Details = new EventNoticeQuestDetailDto[0] },
                    new EventNoticeQuestDto { Date = today.AddDays(2), Details = new[] { Event("月見祭", 2) } },
                }
            };
            var notices = new GameObject("EventNoticeManager").AddComponent<EventNoticeManager>();
            var prefab = Resources.Load<GameObject>("Prefabs/EventNotice/EventNoticeQuestPrefab");
            prefab.AddComponent<EventNoticeQuestPrefabController>();
            var notice = notices.EventNoticeLongController;
            notice.EventNoticeQuestPrefab = prefab;
            // Hidden first, so its coming up after Create is the sign that the list is built.
            notice.Content.SetActive(false);
            Player.Step();

            notices.Create(EventNoticeType.Quest);

            Assert.True(Player.RunUntil(() => notice.Content.activeSelf, 5), "no list");
            Assert.Equal("キャンペーン情報", notice.TitleText.text);
            var days = notice.Parent.GetComponentsInChildren<EventNoticeQuestPrefabController>();
            // Only the part of the date text before " (" is compared, in M / d form.
            Assert.Equal(new[] { today, today.AddDays(2) }.Select(x => x.ToString("M / d")), days.Select(x => x.DateText.text.Split(" (")[0]));
            Assert.Equal(new[] { "収穫祭", "経験値2倍" }, days[0].ItemParent.GetComponentsInChildren<EventNoticeQuestItemPrefabController>().Select(x => x.TitleText.text));
            Assert.Equal("10:00～22:00", days[1].ItemParent.GetComponentInChildren<EventNoticeQuestItemPrefabController>().TimeText.text);
            Assert.False(notice.LoadingImageParent.activeSelf);
            Assert.Empty(Player.Exceptions);
        }
    }
}
