/*
 * Two resource path strings for the guard-attack and guard-break effect prefabs.
 */
namespace Burst.Shared.Dto.Battle.Core
{
    public static class BattleResourcePath
    {
        public static string GuardAttack = "Common/Prefabs/Effects/GuardBreak/GuardAttack";

        public static string GuardBreak = "Common/Prefabs/Effects/GuardBreak/GuardBreak";
    }
}
