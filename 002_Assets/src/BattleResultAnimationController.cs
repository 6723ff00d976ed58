/*
 * Holds a completion callback that AnimationPassive runs when it has been set.
 */
using UnityEngine;
using UnityEngine.Events;

public class BattleResultAnimationController : MonoBehaviour
{
    public UnityAction CompleteAction { get; set; }

    private void AnimationPassive()
    {
        if (CompleteAction != null)
        {
            CompleteAction();
        }
    }
}
