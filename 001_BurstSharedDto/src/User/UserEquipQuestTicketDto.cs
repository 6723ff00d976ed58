/*
 * Holds how many of one quest ticket item a user owns together with its master data, and prints it
 * all on one line.
 */
using Burst.Shared.Dto.Item;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザー取得討伐証アイテムDtoクラス
    /// </summary>
    public class UserEquipQuestTicketDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }
        /// <summary>
        /// 所持数
        /// </summary>
        public int ItemCount { get; set; }
        /// <summary>
        /// 討伐証Dtoクラス
        /// </summary>
        public QuestTicketMasterDto QuestTicketMaster { get; set; }

        public override string ToString()
        {
            // Parts are joined with single spaces instead of newlines, and the master's own
            // ToString follows its label after a space, or nothing when null.
            return string.Join(
                " ",
                "########### UserEquipQuestTicketDto Start ###########",
                $"Uid:{Uid}",
                $"ItemCount:{ItemCount}",
                $"[QuestTicketMasterDto]{" " + QuestTicketMaster}",
                "########### UserEquipQuestTicketDto End ###########"
                );
        }
    }
}
