/*
 * Holds two quest shapes: an event stage with its time window, quests and rebirth details, and a
 * helper player offered for a quest with their leader character. Each ToString builds a single
 * line from a start marker, Name:value pairs and an end marker, joined by spaces. Enums are cast
 * to int and dates are written as tick counts.
 */
namespace Burst.Shared.Dto.Quest
{
    using System;
    using System.Linq;
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Character;

    public class EventStageMasterDto
    {
        public int      StageId    { get; set; }
        public int      EventNo    { get; set; }
        public int      CountryId  { get; set; }
        public string   Name       { get; set; }
        public int      BannerId  { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate   { get; set; }

        /// <summary>
        /// In ToString, each element of this array is written with its own text, prefixed by
        /// [EventQuestMasterDtos].
        /// </summary>
        public QuestMasterDto[] EventQuestMasterDtos { get; set; }

        public QuestRebirthDetailDto RebirthDetailDto { get; set; }

        public int EventQuestType { get; set; }

        public override string ToString()
        {
            // The quests are sorted by StageId before joining, so the same quests give the same
            // text whatever order the array holds. A null array becomes an empty string instead of
            // throwing.
            string eventQuestMasterDtos = this.EventQuestMasterDtos != null
                                                ? string.Join(" ", this.EventQuestMasterDtos.OrderBy(x => x.StageId).Select(x => "[EventQuestMasterDtos] " + x.ToString()).ToArray())
                                                : string.Empty;

            var list = new[] {"########### QuestMasterDto Start ###########",
                              string.Format("StageId:{0}", this.StageId), string.Format("EventNo:{0}", this.EventNo),
                              string.Format("CountryId:{0}", this.CountryId),
                              string.Format("BannerId:{0}", this.BannerId),
                              string.Format("StartDate:{0}", this.StartDate.Ticks),
                              string.Format("EndDate:{0}", this.EndDate.Ticks),
                              string.Format("EventQuestMasterDtos:{0}", eventQuestMasterDtos),
                              string.Format("EventQuestType:{0}", this.EventQuestType),
                              "########### QuestMasterDto End ###########"};

            return string.Join(" ", list);
        }
    }

    public class QuestHelperDto
    {
        public int HelperUid { get; set; }
        public string Nickname { get; set; }
        public int Rank { get; set; }

        public UserRelationType RelationType { get; set; }
        public int FriendPoint { get; set; }

        public UserEquipCharacterDto LeaderCharacter { get; set; }

        public override string ToString()
        {
            var list = new[] {"########### QuestHelperDto Start ###########",
                              string.Format("HelperUid:{0}", this.HelperUid), string.Format("Rank:{0}", this.Rank),
                              string.Format("RelationType:{0}", (int) this.RelationType),
                              string.Format("FriendPoint:{0}", this.FriendPoint),
                              string.Format("LeaderCharacter:{0}", this.LeaderCharacter),
                              "########### QuestHelperDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
