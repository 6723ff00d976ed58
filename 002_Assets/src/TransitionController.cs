/*
 * Shows a transition overlay, stores a completion callback, and ends the global loading indicator.
 * AnimationPassive hides the overlay and runs that callback, while StartImage only hides it.
 */
using System;
using Assets.Scripts.Components.Common;
using UnityEngine;

public class TransitionController : MonoBehaviour
{
    private Action _completeAction;

    public void AnimationActive(Action complete)
    {
        _completeAction = complete;
        gameObject.SetActive(true);

        GlobalNavigatorController.Instance.EndLoading();
    }

    /// <summary>
    /// シーンを覆っているトランジションを終える
    /// </summary>
    public void StartImage()
    {
        // Hides the overlay without invoking the stored callback.
        gameObject.SetActive(false);
    }

    private void AnimationPassive()
    {
        gameObject.SetActive(false);

        if (_completeAction != null)
        {
            _completeAction();
        }
    }
}
