/*
 * Plain data holder for a raid stage's identifiers and its clear flag.
 */
namespace Burst.Shared.Dto.Raid
{
    public class UserRaidQuestDto
    {
        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
        public bool IsClear { get; set; }
    }
}
