/*
 * The single member is set to 1, so the default value 0 matches no member.
 */
namespace Assets.Scripts.Core
{
    public enum HelpCategory
    {
        よくある質問 = 1,
    }
}
