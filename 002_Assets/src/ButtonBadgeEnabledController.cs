/*
 * An animator state behaviour that holds a badge icon prefab, a bounce ease-out easing function,
 * and fixed span and speed values for a badge animation.
 */
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ButtonBadgeEnabledController : StateMachineBehaviour {
    private const string BadgeIconGameObjectName = "BadgeIcon";
    private const float AnimationSpan = 3f;
    private const float AnimationSpeed = .2f;

    public GameObject BadgeIconPrefab;

    readonly IEasingFunction _easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutBounce);
}
