/*
 * Contract that pairs an EaseType with a Calculate over start, target and percentage.
 */
namespace Assets.Scripts.Core.EasingFunctions
{
    public interface IEasingFunction
    {
        EaseType EaseType { get; }
        float Calculate(float start, float target, float percentage);
    };
}
