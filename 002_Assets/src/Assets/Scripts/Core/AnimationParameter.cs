/*
 * Four implicit values, 0 to 3; reordering the members changes their numbers.
 */
namespace Assets.Scripts.Core
{
    public enum AnimationParameter
    {
        FusionSuccess,
        FusionGreatSuccess,
        PlusSuccess,
        PlusGreatSuccess,
    }
}
