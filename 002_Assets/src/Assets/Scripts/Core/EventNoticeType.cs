/*
 * Three members with implicit values 0 to 2, in declaration order.
 */
namespace Assets.Scripts.Core
{
    public enum EventNoticeType
    {
        Gacha,
        LimitedShop,
        Quest
    }
}
