/*
 * Holds one GvG event's status and its schedule as offset-aware timestamps: the entry deadline,
 * start and end of each of the two rounds, and the sanctuary end. It also holds a minimum holy
 * point value tied to the second round. It is data only.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// GvGのマスター情報
    /// </summary>
    public class GvGMasterDto
    {
        public int Id { get; set; }
        public Burst.Shared.Common.AppCode.GvGStatus Status { get; set; }
        public System.DateTimeOffset FirstEntryEndDate { get; set; }
        public System.DateTimeOffset FirstStartDate { get; set; }
        public System.DateTimeOffset FirstEndDate { get; set; }
        public System.DateTimeOffset SecondEntryEndDate { get; set; }
        public System.DateTimeOffset SecondStartDate { get; set; }
        public System.DateTimeOffset SecondEndDate { get; set; }
        public System.DateTimeOffset SanctuaryEndDate { get; set; }
        public int NeedMinHolyPointToSecondRound { get; set; }
    }
}
