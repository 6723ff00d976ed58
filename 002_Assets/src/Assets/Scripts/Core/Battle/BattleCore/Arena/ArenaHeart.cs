/*
 * Arena Heart variant whose CanDrop always returns false.
 */
namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaHeart : Heart
    {
        public override bool CanDrop => false;
    }
}
