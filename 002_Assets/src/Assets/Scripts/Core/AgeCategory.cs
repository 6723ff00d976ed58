/*
 * Three members with implicit values 0, 1 and 2, in declaration order.
 */
namespace Assets.Scripts.Core
{
    public enum AgeCategory
    {
        Under16,
        Between16And19,
        Over20
    }
}
