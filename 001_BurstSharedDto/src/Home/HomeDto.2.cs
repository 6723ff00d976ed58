using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Home
{
    public class QuestDto
    {
        public string Notice { get; set; }
    }

    /// <summary>
    /// Home-screen raid notice state; the deck may be null.
    /// </summary>
    public class RaidDto
    {
        public bool IsOpen { get; set; }
        public bool IsNotice { get; set; }
        public UserDeckDto UseRaidBattleDeck { get; set; }
    }
}
