/*
 * Six members, 0 to 5; Home is 0 and so the default value.
 */
namespace Assets.Scripts.Core
{
    public enum GlobalMenu
    {
        Home,
        Party,
        Shop,
        Gacha,
        Team,
        Friends
    }
}
