/*
 * Groups a user's quest ticket items under a category number and prints them on one line in a
 * fixed order.
 */
using static Burst.Shared.Common.AppCode;
using System.Linq;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー取得討伐証アイテム一覧Dtoクラス
    /// </summary>
    public class UserEquipQuestTicketListDto
    {
        /// <summary>
        /// カテゴリID
        /// </summary>
        public int Category { get; set; }
        /// <summary>
        /// ユーザー取得討伐証アイテムDtoクラス配列
        /// </summary>
        public UserEquipQuestTicketDto[] UserEquipQuestTickets { get; set; }

        public override string ToString()
        {
            // Tickets are ordered by their master's Category and then Id, so the text follows that
            // order rather than the array's; every ticket must have QuestTicketMaster set, since
            // the sort reads it from each element. A null array gives an empty list after the
            // section label.
            var userEquipQuestTickets = UserEquipQuestTickets == null ? string.Empty :
                string.Join(" ", UserEquipQuestTickets.OrderBy(x => x.QuestTicketMaster.Category)
                                                      .ThenBy(x => x.QuestTicketMaster.Id)
                                                      .Select(x => $"[UserEquipQuestTickets] {x.ToString()}").ToArray());

            return string.Join(
                " ",
                "########### UserEquipQuestTicketListDto Start ###########",
                $"Category:{Category}",
                $"[UserEquipQuestTickets]{" " + userEquipQuestTickets}",
                "########### UserEquipQuestTicketListDto End ###########"
                );
        }
    }
}
