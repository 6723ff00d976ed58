/*
 * Members take integer values from 0 upward in declaration order. EaseInBack is 0, Linear is 30
 * and EaseInOutQuadBack is 34. Inserting a member anywhere but the end shifts every later value
 * wherever these are stored as numbers.
 */
namespace Assets.Scripts.Core.EasingFunctions
{
    /// <summary>
    /// イージングの種類。EasingFunctionFactory が種類ごとに関数を作る
    /// </summary>
    public enum EaseType
    {
        EaseInBack,
        EaseInBounce,
        EaseInCirc,
        EaseInCubic,
        EaseInElastic,
        EaseInExpo,
        EaseInOutBack,
        EaseInOutBounce,
        EaseInOutCirc,
        EaseInOutCubic,
        EaseInOutElastic,
        EaseInOutExpo,
        EaseInOutQuad,
        EaseInOutQuart,
        EaseInOutQuint,
        EaseInOutSine,
        EaseInQuad,
        EaseInQuart,
        EaseInQuint,
        EaseInSine,
        EaseOutBack,
        EaseOutBounce,
        EaseOutCirc,
        EaseOutCubic,
        EaseOutElastic,
        EaseOutExpo,
        EaseOutQuad,
        EaseOutQuart,
        EaseOutQuint,
        EaseOutSine,
        Linear,
        Punch,
        Shake,
        Spring,
        EaseInOutQuadBack,
    }
}
