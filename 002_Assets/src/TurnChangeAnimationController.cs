/*
 * Controls a turn-change animation: it pauses or resumes the Animator by setting its speed, and
 * shows or hides the object.
 */
using UnityEngine;

public class TurnChangeAnimationController : MonoBehaviour
{
    protected Animator Animator { get; set; }

    private void Start()
    {
        Animator = GetComponent<Animator>();
    }

    protected void AnimationStart()
    {
        Animator.speed = 1.0f;
    }

    protected void AnimationStop()
    {
        // A speed of zero freezes the animation at its current frame.
        Animator.speed = 0.0f;
    }

    protected void AnimationActive()
    {
        gameObject.SetActive(true);
    }

    protected void AnimationPassive()
    {
        gameObject.SetActive(false);
    }
}
