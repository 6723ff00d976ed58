/*
 * Reports a friend multi-play bonus for one user: the bonus cap count before and after, and the
 * reward obtained.
 */
namespace Burst.Shared.Dto.Quest
{
    using Burst.Shared.Dto.Common;

    public class FriendMultiBonusResultDto
    {
        public int Uid { get; set; }

        public int BeforeFriendMaxBonusCount { get; set; }
        public int AfterFriendMaxBonusCount { get; set; }

        public ItemDto GotReward { get; set; }
    }
}
