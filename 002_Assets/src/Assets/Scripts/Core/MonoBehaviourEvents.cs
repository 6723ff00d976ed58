/*
 * Three members with implicit values 0 to 2; Start is the default.
 */
namespace Assets.Scripts.Core
{
    public enum MonoBehaviourEvents
    {
        Start,
        Update,
        OnDestroy,
    }
}
