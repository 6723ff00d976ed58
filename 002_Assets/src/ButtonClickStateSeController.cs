/*
 * Plays the button sound effect through SystemSeController each time the animator enters the
 * attached state.
 */
using Assets.Scripts.EnumValues;
using UnityEngine;

/// <summary>
/// ボタン押下の際のサウンド制御
/// </summary>
public class ButtonClickStateSeController : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        SystemSeController.Play(SystemSE.ボタン);
    }
}
