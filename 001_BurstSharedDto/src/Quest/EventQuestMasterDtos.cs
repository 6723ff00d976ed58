/*
 * Returns the event quest schedule: scheduled event stages with titles, time windows and rebirth
 * details, together with app settings. TokenProperties returns these two values in a fixed order,
 * with the whole schedule reduced to one string.
 */
namespace Burst.Shared.Dto.Quest
{
    using System;
    using System.Linq;
    using Burst.Shared.Dto.Configuration;

    public class EventQuestScheduleDto : IApiResultDto
    {
        public EventQuestScheduleDetailDto[] EventScheduleDtos { get; set; }
        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        public object[] TokenProperties()
        {
            // Entries are ordered by StartDate. Entries with the same start date are ordered by
            // StageId descending, so two entries starting together with StageId 3 and 7 are
            // written 7 first, then 3. A null array yields an empty string; the settings object is
            // passed on unchanged.
            string eventScheduleDtosStr = this.EventScheduleDtos != null
                                              ? string.Join(" ", this.EventScheduleDtos.OrderBy(x => x.StartDate).ThenByDescending(x => x.StageId).Select(x => x.ToString()).ToArray())
                                              : string.Empty;

            return new object[] {eventScheduleDtosStr, this.FlexibleAppSettingsItem};
        }
    }

    public class EventQuestScheduleDetailDto
    {
        public int StageId { get; set; }
        public int EventNo { get; set; }
        public string QuestTitle { get; set; }
        public string QuestSubTitle { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public QuestRebirthDetailDto RebirthDetailDto { get; set; }

        /// <summary>
        /// Dates are written as Ticks. QuestRebirthDetailDto has no ToString override in this
        /// document, so the last field gets object's default text, or nothing when it is null.
        /// </summary>
        public override string ToString()
        {
            var list = new[] {"########### EventQuestScheduleDetailDto Start ###########",
                              string.Format("StageId:{0}", this.StageId), string.Format("EventNo:{0}", this.EventNo),
                              string.Format("QuestTitle:{0}", this.QuestTitle),
                              string.Format("QuestSubTitle:{0}", this.QuestSubTitle),
                              string.Format("StartDate:{0}", this.StartDate.Ticks),
                              string.Format("EndDate:{0}", this.EndDate.Ticks),
                              string.Format("RebirthDetailDto:{0}", this.RebirthDetailDto),
                              "########### EventQuestScheduleDetailDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
