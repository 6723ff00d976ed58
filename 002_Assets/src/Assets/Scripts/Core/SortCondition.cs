/*
 * Four members, 0 to 3; なし is 0 and thus the default.
 */
namespace Assets.Scripts.Core
{
    public enum SortCondition
    {
        なし,
        強化用,
        売却用,
        鍵つき
    }
}
