/*
 * Stores an event quest's name and start time, and gives the time left until that start, measured
 * from the NtpDateTime singleton's Now.
 */
using System;
using Assets.Scripts.Components.Common;

namespace Assets.Scripts.Components.QuestScene.Common
{
    public class EventQuestData
    {
        public DateTime EventStartDateTime { get; set; }

        public string QuestName { get; set; }

        public TimeSpan CalcStartEventTimeSpan()
        {
            var now = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
            var result = EventStartDateTime - now;

            // Once the start has passed, zero is returned instead of a negative span.
            return (result <= TimeSpan.Zero) ? TimeSpan.Zero : result;
        }
    }
}
