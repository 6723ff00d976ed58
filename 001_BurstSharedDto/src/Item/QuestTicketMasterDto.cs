/*
 * Master data for a quest ticket: its ID, category, type and name, with a one-line dump for
 * logging.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Item
{
    public class QuestTicketMasterDto
    {
        public int Id { get; set; }
        public QuestTicketCategory Category { get; set; }
        public int Type { get; set; } //種別
        public string Name { get; set; } //名前

        public override string ToString()
        {
            // Casts Category to int so that the log shows its numeric code rather than its name.
            // The parts are joined with spaces onto one line, and Name is not part of the output.
            return string.Join(" ", new[]
            {
                "########### QuestTicketMasterDto Start ###########",
                string.Format("Id:{0}", Id),
                string.Format("Category:{0}", (int)Category),
                string.Format("Type:{0}", Type),
                "########### QuestTicketMasterDto End ###########",
            });
        }
    }
}
