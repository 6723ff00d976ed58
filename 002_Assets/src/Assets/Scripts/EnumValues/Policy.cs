/*
 * Two members: 利用規約 is 0 and the default, and the other is 1.
 */
namespace Assets.Scripts.EnumValues
{
    public enum Policy
    {
        利用規約,
        プライバシーポリシー,
    }
}
