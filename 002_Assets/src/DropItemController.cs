/*
 * Relays the animation's exit event to whatever callback was set, and does nothing when none is
 * set.
 */
using System;
using UnityEngine;

public class DropItemController : MonoBehaviour {

    #region Event

    public Action AnimationExitAction { get; set; }
    
    #endregion

    #region AnimationEvent

    private void OnAnimationExit()
    {
        if (AnimationExitAction != null)
        {
            AnimationExitAction();
        }
    }

    #endregion
}
