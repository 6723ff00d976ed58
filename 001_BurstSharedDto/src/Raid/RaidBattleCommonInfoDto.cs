/*
 * Carries two plain counters: a shared turn count and a total damage figure.
 */
namespace Burst.Shared.Dto.Raid
{
    public class RaidBattleCommonInfoDto
    {
        public int CommonTurnCount { get; set; }

        public int TotalDamage { get; set; }
    }
}
