/*
 * Reports a count for one mission category, with three nullable condition values that go with it.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Mission
{
    public class MissionDto
    {
        public MissionCategory MissionCategory { get; set; }
        public int Count { get; set; }
        public int? Condition1 { get; set; }
        public int? Condition2 { get; set; }
        public int? Condition3 { get; set; }
    }
}
