/*
 * 降順 is 0 and 昇順 is 1, so 降順 is the default.
 */
namespace Assets.Scripts.Core
{
    public enum SortType
    {
        降順,
        昇順,
    }
}
