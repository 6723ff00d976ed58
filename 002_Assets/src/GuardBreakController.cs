/*
 * Carries a guard effect's type and a completion callback, which the animation event
 * AnimationPassive invokes; GuardBreakSpawner sets both and uses the type to pool the object.
 */
using System;
using UniRx;
using UnityEngine;

public class GuardBreakController : MonoBehaviour {

    private ParticleSystem[] _particleSystems;

    #region Public Method

    public GuardBreakSpawner.GuardBreakType GuardBreakType { get; set; }

    private Action CompleteAction { get; set; }

    public void SetEventAction(Action completeAction)
    {
        CompleteAction = completeAction;
    }

    #endregion

    #region AnimationEvent

    private void AnimationPassive()
    {
        if (CompleteAction != null)
        {
            CompleteAction();
        }
    }

    #endregion
}
