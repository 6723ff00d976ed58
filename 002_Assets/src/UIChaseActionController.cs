/*
 * Runs the timed tap minigame of a chase action. ChaseActionStart positions the scope, shows the
 * view, and asks each icon whether its character can take part. It counts those icons and sets the
 * countdown to one second per icon. AnimationChaseActionStart, reached when the ready-go animation
 * ends, starts the countdown and enables tapping. Each tap grades the icon nearest the scope's x
 * position. ChaseActionEnd runs when the timer expires or when the icons have counted
 * ChaseCharaCount down to zero, and it chooses the Perfect or the Disabled animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;
using UniRx;

public class UIChaseActionController : SingletonMonoBehaviour<UIChaseActionController>
{
    /// <summary>
    /// Half-widths, in local x units, of the zones around an icon's JudgePosition: within 60 is
    /// Great, within 80 Good, within 95 Bad, and farther away the icon is not judged at all; e.g.
    /// icon at 190 and tap at 260 is 70 away, so Good.
    /// </summary>
    const float GreateRange = 60;
    const float GoodRange = 80;
    const float BadRange = 95;

    public UIChaseTapController TapController;
    public RectTransform ScopeTransform;
    /// <summary>
    /// ForEach reaches every element of this array, so each slot must hold an icon controller.
    /// </summary>
    public UIChaseCharaIconController[] CharaIconControllers = new UIChaseCharaIconController[5];

    public Text ChaseSecTimeLabel;
    public Text ChaseMiriTimeLabel;

    public Animator SelfAnimator;

    private float _timer;

    enum AnimatorParameter
    {
        Disabled,
        ActionStart,
        ActionEnd,
        Perfect,
    }
    Dictionary<AnimatorParameter, string> _parameterStrings;

    /// <summary>
    /// The Vector2 is converted to a Vector3 with z 0; the scope is reset to this local position at
    /// every chase start.
    /// </summary>
    readonly Vector3 OffsetScopeTransform = new Vector2(-540, -90);

    public int ChaseCharaCount { get; set; }

    public bool PerfectJudge { get; set; }

    private void Awake()
    {
        base.Awake();

        // Maps each enum member to its own name, so the Animator needs triggers named exactly
        // Disabled, ActionStart, ActionEnd and Perfect.
        _parameterStrings = Enum.GetNames(typeof(AnimatorParameter)).ToDictionary(x => (AnimatorParameter)Enum.Parse(typeof(AnimatorParameter), x), y => y);
    }

    public void ChaseActionStart()
    {
        ChaseCharaCount = 0;

        ScopeTransform.transform.localPosition = OffsetScopeTransform;

        gameObject.SetActive(true);

        // InitCharaIcon returns true only for icons whose character can act, and only those are
        // counted as pending judgements.
        CharaIconControllers.ForEach(x =>
        {
            if (x.InitCharaIcon())
            {
                ChaseCharaCount++;
            }
        });
        // Perfect starts possible only when at least one icon is in play; an icon that gets Good
        // or Bad clears it.
        PerfectJudge = ChaseCharaCount > 0;

        // One second per ready icon; e.g. three icons give 3.0, shown as "03" and "00". With no
        // ready icons the timer is 0 and the countdown ends at once.
        _timer = ChaseCharaCount * 1f;
        // The second label shows the whole seconds and the other label shows the fraction times
        // 100, so 2.47 is shown as "02" and "47".
        ChaseSecTimeLabel.text = string.Format("{0:00}", Math.Floor(_timer % 60));
        ChaseMiriTimeLabel.text = string.Format("{0:00}", _timer % 1 * 100);
    }

    public void ChaseActionEnd()
    {
        // Tapping is shut off first, so no judgement can arrive after the end.
        TapController.TapButton.interactable = false;

        SelfAnimator.SetTrigger(_parameterStrings[AnimatorParameter.ActionEnd]);

        // Stops the countdown so that ending early, after the last icon is judged, does not call
        // ChaseActionEnd a second time when the timer runs out.
        StopAllCoroutines();

        // Perfect needs every counted icon judged, with none of them Good or Bad; running out of
        // time with icons still pending takes the Disabled trigger.
        if ((ChaseCharaCount <= 0) && PerfectJudge)
        {
            SelfAnimator.SetTrigger(_parameterStrings[AnimatorParameter.Perfect]);
        }
        else
        {
            AnimationChaseViewDisabled();
        }
    }

    /// <summary>
    /// The countdown starts in the same call that enables tapping.
    /// </summary>
    public void AnimationChaseActionStart()
    {
        StartCoroutine(StartTimerCountDown());

        SelfAnimator.SetTrigger(_parameterStrings[AnimatorParameter.ActionStart]);
        TapController.TapButton.interactable = true;
    }

    public void AnimationChaseViewDisabled()
    {
        SelfAnimator.SetTrigger(_parameterStrings[AnimatorParameter.Disabled]);
    }

    /// <summary>
    /// Tells the battle's chase action to exit, then hides this view.
    /// </summary>
    public void AnimationChaseViewClose()
    {
        SingletonMonoBehaviour<BattleManager>.Instance.ChaseAction.Exit();
        gameObject.SetActive(false);
    }

    public void OnClickJudge()
    {
        // The scope's local x is compared with the icons' JudgePosition values, which lie between
        // -380 and 380. The scope starts each chase at -540.
        float tapPos = ScopeTransform.transform.localPosition.x;

        CharaIconControllers.ForEach(controller =>
        {
            // Each Bad window spans 95 either side, and the icons are 190 apart, so neighbouring
            // windows only touch and the strict comparisons let one tap grade at most one icon.
            if (controller.JudgePosition - BadRange < tapPos && tapPos < controller.JudgePosition + BadRange)
            {
                JudgeTargetIcon(tapPos, controller);
            }
        });
    }

    private void JudgeTargetIcon(float tapPos, UIChaseCharaIconController controller) {
        // The tightest zone is tested first, so a tap within 60 counts as Great and not as Good.
        if ((tapPos < controller.JudgePosition + GreateRange) && (controller.JudgePosition - GreateRange < tapPos))
        {
            controller.JudgeAnimation(BattleConst.ChaseActionResultType.Great);
        }
        else if ((tapPos < controller.JudgePosition + GoodRange) && (controller.JudgePosition - GoodRange < tapPos))
        {
            controller.JudgeAnimation(BattleConst.ChaseActionResultType.Good);
        }
        else
        {
            controller.JudgeAnimation(BattleConst.ChaseActionResultType.Bad);
        }
    }

    private void OnPlaySe()
    {
        SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayChaseActionCursorSe();
    }

    private IEnumerator StartTimerCountDown()
    {
        // The last frame can push the timer below zero, so in that case the labels show "00" and
        // never a negative value.
        while (_timer > 0)
        {
            _timer -= Time.deltaTime;

            if (_timer < 0)
            {
                ChaseSecTimeLabel.text = "00";
                ChaseMiriTimeLabel.text = "00";
            }
            else
            {
                ChaseSecTimeLabel.text = string.Format("{0:00}", Math.Floor(_timer % 60));
                ChaseMiriTimeLabel.text = string.Format("{0:00}", _timer % 1 * 100);
            }
            yield return null;
        }
        ChaseSecTimeLabel.text = "00";
        ChaseMiriTimeLabel.text = "00";

        // Reached only when the timer runs out, because ChaseActionEnd stops this coroutine when
        // the icons finish first.
        ChaseActionEnd();
    }
}
