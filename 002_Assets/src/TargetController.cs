/*
 * Shows a target icon that fades in, holds, then fades out and hides itself. Start caches the
 * sprite renderer, shrinks and hides the object, and creates a TargetMotion that subscribes the
 * icon. OnEnableTargetIcon then positions and sorts the icon through that motion and runs the fade
 * sequence. Start must have run first, because _targetMotion is only created there.
 */
using System.Collections;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using UnityEngine;

public class TargetController : MonoBehaviour
{
    private const float ShowAlpha = 1.0f;
    private const float HideAlpha = 0.0f;

    private const float AnimationTime = 0.2f;

    private readonly Vector3 _scale = new Vector3(0.7f, 0.7f, 0.7f);

    private BattleManager _battleManager;
    private TargetMotion _targetMotion;

    public SpriteRenderer SelfSpriteRenderer { get; private set; }

    private void Start()
    {
        _battleManager = BattleManager.Instance;

        SelfSpriteRenderer = GetComponent<SpriteRenderer>();

        transform.localScale = _scale;
        gameObject.SetActive(false);

        // The motion object is created with this controller as its argument and handles the icon's
        // position and sorting.
        _targetMotion = (TargetMotion)_battleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.TargetMotion, this);
        _targetMotion.SubscribeTargetIcon();
    }

    public void OnEnableTargetIcon()
    {
        // The icon is shown only on the player's turn, outside a turn change and outside skill
        // mode.
        if (!_battleManager.Turn.IsPlayer.Value ||
            _battleManager.Turn.IsChanging.Value ||
            UIRootManager.Instance.IsSkillMode)
        {
            return;
        }

        //アイコンの位置を変更する
        _targetMotion.ChangePosition();
        //ソーティングを変更する
        _targetMotion.ChanageSortingLayer();

        gameObject.SetActive(true);

        // Cancels any fade already running so that a repeated call restarts the sequence cleanly:
        // a 0.2 s fade-in, a 3 s hold, then a 0.2 s fade-out.
        StopAllCoroutines();
        this.StartCoroutineContinue(new[]
                               {
                                   OnFadeInTargetIcon(),
                                   OnShowingTargetIcon(),
                                   OnFadeOutTargetIcon()
                               }, null);
    }

    public void OnDisableTargetIcon()
    {
        // Skips the fade-out if the icon is already hidden.
        if (!gameObject.activeSelf)
        {
            return;
        }

        StartCoroutine(OnFadeOutTargetIcon());
    }

    public void ChanageSortingLayer()
    {
        // Covers calls made before Start has cached the renderer.
        if (SelfSpriteRenderer == null)
        {
            SelfSpriteRenderer = GetComponent<SpriteRenderer>();
        }
        _targetMotion.ChanageSortingLayer();
    }

    private IEnumerator OnFadeInTargetIcon()
    {
        float startTime = Time.time;
        float currentTime = Time.time;

        IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseInQuart);

        Color color = SelfSpriteRenderer.color;

        // Time advances by deltaTime from the start, so percentage climbs from 0 toward 1. For
        // example, after 0.1 s it is 0.5 and alpha follows the EaseInQuart curve.
        while (currentTime < startTime + AnimationTime)
        {
            float percentage = (currentTime - startTime) / AnimationTime;
            float alpha = easingFunction.Calculate(HideAlpha, ShowAlpha, percentage);

            SelfSpriteRenderer.color = new Color(color.r, color.g, color.b, alpha);

            currentTime += Time.deltaTime;

            yield return null;
        }

        // Snaps to full alpha, because the loop exits before percentage reaches 1.
        SelfSpriteRenderer.color = new Color(color.r, color.g, color.b, ShowAlpha);
    }

    private IEnumerator OnShowingTargetIcon()
    {
        yield return BattleYielders.WaitForSeconds(3f);
    }

    private IEnumerator OnFadeOutTargetIcon()
    {
        float startTime = Time.time;
        float currentTime = Time.time;

        IEasingFunction easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutQuart);

        Color color = SelfSpriteRenderer.color;

        while (currentTime < startTime + AnimationTime)
        {
            float percentage = (currentTime - startTime) / AnimationTime;
            float alpha = easingFunction.Calculate(ShowAlpha, HideAlpha, percentage);

            SelfSpriteRenderer.color = new Color(color.r, color.g, color.b, alpha);

            currentTime += Time.deltaTime;

            yield return null;
        }

        // Snaps to zero alpha, then hides the object, which is what ends the icon's display.
        SelfSpriteRenderer.color = new Color(color.r, color.g, color.b, HideAlpha);

        gameObject.SetActive(false);
    }
}
