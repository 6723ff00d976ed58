/*
 * Two members set to 1 and 2, so the default value 0 matches neither.
 */
namespace Assets.Scripts.Core
{
    public enum RaidQuestType
    {
        王剣 = 1,
        王 = 2,
    }
}
