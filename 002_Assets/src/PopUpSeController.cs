/*
 * Animator state callback that plays the pop-up open sound when a state named Show is entered and
 * the close sound for Hide; other states play nothing.
 */
using Assets.Scripts.EnumValues;
using UnityEngine;

public class PopUpSeController : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Show"))
        {
            SystemSeController.Play(SystemSE.ポップアップ開く);
        }
        else if (stateInfo.IsName("Hide"))
        {
            SystemSeController.Play(SystemSE.ポップアップ閉じる);
        }
    }
}
