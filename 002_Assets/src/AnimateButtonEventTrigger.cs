using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Buttonにアニメーションをつけるクラス
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimateButtonEventTrigger : EventTrigger
{
    /// <summary>
    /// アニメーション設定
    /// </summary>
    Animator _animator;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // RequireComponent makes sure an Animator is present, so this lookup returns one.
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// 指を離したタイミング
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerUp(PointerEventData eventData)
    {
        // Both releasing the finger and sliding off the button fire the same KeyUp trigger, so the
        // button returns to rest either way.
        _animator.SetTrigger("KeyUp");
    }

    /// <summary>
    /// 指がボタンから離れたタイミング
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerExit(PointerEventData eventData)
    {
        _animator.SetTrigger("KeyUp");
    }
}
