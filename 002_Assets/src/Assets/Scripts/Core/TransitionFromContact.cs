/*
 * None is 0 and so the default; Help is 1 and Faq is 2.
 */
namespace Assets.Scripts.Core
{
    public enum TransitionFromContact
    {
        None,
		Help,
		Faq
    }
}
