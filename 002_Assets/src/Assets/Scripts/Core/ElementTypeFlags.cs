/*
 * Bit values: なし is 0 and each other member owns one bit, from 1 to 32.
 */
namespace Assets.Scripts.Core
{
    public enum ElementTypeFlags
    {
        なし = 0,
        火 = 1 << 0,
        水 = 1 << 1,
        木 = 1 << 2,
        闇 = 1 << 3,
        光 = 1 << 4,
        無 = 1 << 5,
    }
}
