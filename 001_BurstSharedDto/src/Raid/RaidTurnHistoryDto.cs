/*
 * Plain data holder for one user's turn state in a raid room, with enemy abnormal states grouped
 * by deck position.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using System;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Raid
{
    public class RaidTurnHistoryDto
    {
        public int RoomId { get; set; }
        public int Uid { get; set; }
        public bool IsTurnEnd { get; set; }
        /// <summary>
        /// Nullable, so null stands for no end time set.
        /// </summary>
        public DateTimeOffset? TurnEndTime { get; set; }
        public Dictionary<DeckPosition, AbnormalStateStruct[]> EnemyAbnormalStates { get; set; }
    }
}
