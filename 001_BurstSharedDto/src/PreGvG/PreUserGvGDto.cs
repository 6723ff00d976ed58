/*
 * User entry with a team ID, nickname and quest tickets, offering only a debug ToString.
 */
using Burst.Shared.Dto.User;
using System.Linq;

namespace Burst.Shared.Dto.PreGvG
{
    public class PreUserGvGDto
    {
        public long TeamId { get; set; }
        public int Uid { get; set; }
        public string NickName { get; set; }
        public UserEquipQuestTicketDto[] QuestTicketDtos { get; set; }
        /// <summary>
        /// デバッグ用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Tickets are sorted by QuestTicketMaster.Id, so each ticket needs a non-null
            // QuestTicketMaster or the sort throws a NullReferenceException. Each ticket's text is
            // prefixed with "[QuestTicketDtos]-", and a null or empty array gives an empty string.
            string userEquipTicketStrings =
                (QuestTicketDtos != null && QuestTicketDtos.Any())
                ? string.Join(" ", QuestTicketDtos.OrderBy(x => x.QuestTicketMaster.Id).Select(x => "[QuestTicketDtos]-" + x.ToString()).ToArray())
                : string.Empty;

            return string.Join(" ",
                "########### UserGvGDto Start ###########",
                string.Format("TeamId:{0}", TeamId),
                string.Format("UserId:{0}", Uid),
                string.Format("NickName:{0}", NickName),
                string.Format("QuestTicketDtos:{0}", userEquipTicketStrings),
                "########### UserGvGDto End ###########");
        }
    }
}
