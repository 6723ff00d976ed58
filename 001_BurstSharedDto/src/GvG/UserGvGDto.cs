/*
 * Holds one user's GvG standing within a team: whether they joined each round, holy points earned
 * in each round, their first-round battle id, their leader character and the quest tickets they
 * own. ToString folds this into one log line, which TeamGvGDto embeds for each member.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// ユーザーのGvG情報
    /// </summary>
    public class UserGvGDto
    {
        public int GvGId { get; set; }
        public long TeamId { get; set; }
        public int Uid { get; set; }
        public string NickName { get; set; }
        public bool IsJoinFirstRound { get; set; }
        public bool IsJoinSecondRound { get; set; }
        /// <summary>
        /// 1回戦での聖杯ポイント
        /// </summary>
        public int FirstHolyPoint { get; set; }
        /// <summary>
        /// 2回戦での聖杯ポイント
        /// </summary>
        public int SecondHolyPoint { get; set; }
        /// <summary>
        /// 1回戦でのバトル戦ID
        /// </summary>
        public long? FirstBattleId { get; set; }
        /// <summary>
        /// リーダーキャラクター
        /// </summary>
        public UserEquipCharacterDto LeaderCharacterDto { get; set; }
        /// <summary>
        /// 所持しているクエストチケットの情報
        /// </summary>
        public UserEquipQuestTicketDto[] QuestTicketDtos { get; set; }

        public override string ToString()
        {
            // Tickets are ordered by QuestTicketMaster.Id and each one gets the prefix
            // "[QuestTicketDtos]-". A null or empty array gives an empty section.
            var QuestTicketDtosStr = QuestTicketDtos == null || !QuestTicketDtos.Any() ? string.Empty : string.Join(" ",
                QuestTicketDtos.OrderBy(x => x.QuestTicketMaster.Id).Select(x => "[QuestTicketDtos]-" + x));

            // Uid is printed under the label UserId. A null FirstBattleId prints 0, which looks
            // the same as an id of 0. LeaderCharacterDto is not part of the line.
            return string.Join(" ",
                "########### UserGvGDto Start ###########",
                string.Format("GvGId:{0}", GvGId),
                string.Format("TeamId:{0}", TeamId),
                string.Format("UserId:{0}", Uid),
                string.Format("NickName:{0}", NickName),
                string.Format("IsJoinFirstRound:{0}", IsJoinFirstRound),
                string.Format("IsJoinSecondRound:{0}", IsJoinSecondRound),
                string.Format("FirstHolyPoint:{0}", FirstHolyPoint),
                string.Format("SecondHolyPoint:{0}", SecondHolyPoint),
                string.Format("FirstBattleId:{0}", FirstBattleId ?? 0),
                string.Format("QuestTicketDtos:{0}", QuestTicketDtosStr),
                "########### UserGvGDto End ###########"
            );
        }
    }
}
