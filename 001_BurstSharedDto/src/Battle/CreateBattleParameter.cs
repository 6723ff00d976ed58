/*
 * Request parameters for creating a battle, exposed as an IPostParameter. TokenProperties returns
 * the scalar fields, the helper object and two flattened dictionaries in a fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.MultiQuest;
using Burst.Shared.Dto.Quest;

namespace Burst.Shared.Dto.Battle
{
    public class CreateBattleParameter : IPostParameter
    {
        public long BattleId { get; set; }
        public int StageId { get; set; }
        public int AreaId { get; set; }
        public int EventNo { get; set; }
        public QuestType QuestType { get; set; }
        public bool IsMultiQuest { get; set; }
        public int DeckId { get; set; }
        public bool IsTutorial { get; set; }
        public QuestHelperDto Helper { get; set; }

        public Dictionary<DeckPosition, RoomUserDto> RoomUsers { get; set; }

        public Dictionary<int, BattleConstBase.EnemyDeckType> EnemyDeckTypes { get; set; }

        public object[] TokenProperties()
        {
            // A null or empty dictionary gives an empty string. Entries are sorted by the
            // RoomUserDto's own DeckPosition, not by the dictionary key, then written as the key's
            // integer value, a dash and the user's ToString.
            var roomUsersString = RoomUsers != null && RoomUsers.Any()
                    ? string.Join(" ", RoomUsers.OrderBy(x => x.Value.DeckPosition).Select(x => string.Format("{0}-{1}", (int)x.Key, x.Value)).ToArray())
                    : string.Empty;

            // Sorted by the int key, with the deck type written as an integer; key 5 with type
            // value 1 gives "5-1".
            var enemyDeckTypesString = EnemyDeckTypes != null && EnemyDeckTypes.Any()
                    ? string.Join(" ", EnemyDeckTypes.OrderBy(x => x.Key).Select(x => string.Format("{0}-{1}", x.Key, (int)x.Value)).ToArray())
                    : string.Empty;

            // QuestType goes out as its integer value. Helper is returned as an object and may be
            // null.
            return new object[]
            {
                BattleId,
                StageId,
                AreaId,
                EventNo,
                (int)QuestType,
                IsMultiQuest,
                DeckId,
                IsTutorial,
                Helper,
                roomUsersString,
                enemyDeckTypesString
            };
        }
    }
}
