/*
 * In is 0 and Out is 1, so default(Fade) is In.
 */
namespace Assets.Scripts.Core
{
    public enum Fade
    {
        In,
        Out
    }
}
