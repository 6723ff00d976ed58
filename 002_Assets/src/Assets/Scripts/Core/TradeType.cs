/*
 * Recruit is 0 and Search is 1; Recruit is the default.
 */
namespace Assets.Scripts.Core
{
    public enum TradeType
    {
        Recruit,
        Search,
    }
}
