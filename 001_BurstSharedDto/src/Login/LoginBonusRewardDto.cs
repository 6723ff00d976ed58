/*
 * Describes one login bonus reward: its bonus type, display name, continuous-count label,
 * description, count and item. It also carries two state flags, IsAlready and IsReceived.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.Login
{
    public class LoginBonusRewardDto
    {
        public LoginBonusType BonusType { get; set; }
        public string BonusName { get; set; }
        public string ContinuousCountString { get; set; }
        public string Description { get; set; }
        public int Count { get; set; }
        public ItemDto Item { get; set; }
        public bool IsAlready { get; set; }
        public bool IsReceived { get; set; }
    }
}
