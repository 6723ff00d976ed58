/*
 * Three members with implicit values 0 to 2; the first is the default.
 */
namespace Assets.Scripts.Core
{
    public enum QuestMode
    {
        ソロ,
        マルチ参加,
        マルチ募集,
    }
}
