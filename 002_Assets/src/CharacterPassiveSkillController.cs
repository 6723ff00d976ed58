/*
 * Fills two passive-skill rows with names and descriptions and, when enabled, collapses or expands
 * both rows together with a one-second linear height animation. Set or SetFrinedSkill writes the
 * texts. A triangle click goes through StartAnimation, which cancels any running animation and
 * subscribes to AnimationAsync, which picks Open or Close from _currentState. Each coroutine flips
 * _currentState at its start, so a cancelled animation still counts as toggled and the next click
 * reverses it.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Burst.Shared.Dto.Character;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class CharacterPassiveSkillController : MonoBehaviour
{
    private enum State
    {
        Open,
        Close
    }

    // 開閉アニメーションの速さ
    private const float AnimationSpeed = 1.0f;

    // 表示時の高さ
    private const float TargetHeight = 48;

    /// <summary>
    /// Holds only the subscription of the running animation; StartAnimation clears it to cancel
    /// that animation before starting the next.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public Text PassiveSkill1NameText;
    public Text PassiveSkill1DescriptionText;
    /// <summary>
    /// Its preferredHeight is animated between 0 and TargetHeight in step with
    /// PassiveSkill2LayoutElement's.
    /// </summary>
    public LayoutElement PassiveSkill1LayoutElement;

    public Text PassiveSkill2NameText;
    public Text PassiveSkill2DescriptionText;
    public LayoutElement PassiveSkill2LayoutElement;

    /// <summary>
    /// These show ▼ while open, ▲ while closed, and nothing when Set was called without animation.
    /// </summary>
    public Text[] TriangleTexts;

    /// <summary>
    /// Starts as Open, the enum's default value, so the first click runs Close.
    /// </summary>
    private State _currentState;

    private bool _doAnimation;

    public void Set(PassiveSkillMasterDto[] passiveSkillMasters, bool doAnimation = false)
    {
        // Stored so OnTriangleClick ignores clicks when the latest Set turned animation off.
        _doAnimation = doAnimation;
        
        if (!_doAnimation)
        {
            TriangleTexts.ForEach(x => x.text = string.Empty);
        }

        // Null or empty input shows the no-data text in both rows. Exactly two skills fill both
        // rows. Any other count, such as one or three, fills only the first row from element 0.
        if (passiveSkillMasters == null || !passiveSkillMasters.Any())
        {
            PassiveSkill1NameText.text = "パッシブ１：" + ClientConst.NoDataString;
            PassiveSkill1DescriptionText.text = string.Empty;
            PassiveSkill2NameText.text = "パッシブ２：" + ClientConst.NoDataString;
            PassiveSkill2DescriptionText.text = string.Empty;
        }
        else if (passiveSkillMasters.Count() == 2)
        {
            PassiveSkill1NameText.text = "パッシブ１：" + passiveSkillMasters[0].Name;
            PassiveSkill1DescriptionText.text = passiveSkillMasters[0].Description;
            PassiveSkill2NameText.text = "パッシブ２：" + passiveSkillMasters[1].Name;
            PassiveSkill2DescriptionText.text = passiveSkillMasters[1].Description;
        }
        else
        {
            PassiveSkill1NameText.text = "パッシブ１：" + passiveSkillMasters[0].Name;
            PassiveSkill1DescriptionText.text = passiveSkillMasters[0].Description;
            PassiveSkill2NameText.text = "パッシブ２：" + ClientConst.NoDataString;
            PassiveSkill2DescriptionText.text = string.Empty;
        }
    }

    public void SetFrinedSkill(PassiveSkillMasterDto passiveSkillMaster, bool isFriend)
    {
        if (passiveSkillMaster == null)
        {
            // A missing skill hides the whole panel rather than showing placeholder text.
            gameObject.SetActive(false);
        }
        else
        {
            // Both rows show the same skill; when isFriend is false, the description is replaced
            // by a yellow rich-text notice.
            PassiveSkill1NameText.text = passiveSkillMaster.Name;
            PassiveSkill1DescriptionText.text = !isFriend ? "<color=yellow>フレンドではないため発動しません</color>" : passiveSkillMaster.Description;
            PassiveSkill2NameText.text = passiveSkillMaster.Name;
            PassiveSkill2DescriptionText.text = !isFriend ? "<color=yellow>フレンドではないため発動しません</color>" : passiveSkillMaster.Description;
        }
    }

    private IObservable<Unit> AnimationAsync()
    {
        return _currentState == State.Open
            ? Observable.FromCoroutine<Unit>(Close)
            : Observable.FromCoroutine<Unit>(Open);
    }

    private IEnumerator Open(IObserver<Unit> observer, UniRx.CancellationToken cancel)
    {
        _currentState = State.Open;

        TriangleTexts.ForEach(x => x.text = "▼");
        var startTime = Time.time;
        var currentTime = Time.time;

        var function = EasingFunctionFactory.Create(EaseType.Linear);

        // The loop steps currentTime by Time.deltaTime instead of re-reading Time.time, and stops
        // once one AnimationSpeed has accumulated.
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            // percentage runs from 0 toward 1 over AnimationSpeed seconds, for example 0.5 after
            // half a second. The start argument is the current height on each frame rather than
            // the height at the beginning, so the start point moves along with the result.
            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentHeight = function.Calculate(PassiveSkill1LayoutElement.preferredHeight, TargetHeight, percentage);
            PassiveSkill1LayoutElement.preferredHeight = PassiveSkill2LayoutElement.preferredHeight = currentHeight;
            currentTime += Time.deltaTime;

            yield return null;
        }

        // A cancel that arrives after the last frame skips the final snap and never signals the
        // observer.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        // Snaps to the exact target, because the loop ends before percentage reaches 1.
        PassiveSkill1LayoutElement.preferredHeight = PassiveSkill2LayoutElement.preferredHeight = TargetHeight;

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    private IEnumerator Close(IObserver<Unit> observer, UniRx.CancellationToken cancel)
    {
        _currentState = State.Close;

        TriangleTexts.ForEach(x => x.text = "▲");
        var startTime = Time.time;
        var currentTime = Time.time;

        var function = EasingFunctionFactory.Create(EaseType.Linear);

        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            var percentage = (currentTime - startTime) / AnimationSpeed;
            // Same stepping as Open, but toward a height of 0.
            var currentHeight = function.Calculate(PassiveSkill1LayoutElement.preferredHeight, 0, percentage);
            PassiveSkill1LayoutElement.preferredHeight = PassiveSkill2LayoutElement.preferredHeight = currentHeight;
            currentTime += Time.deltaTime;

            yield return null;
        }

        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        PassiveSkill1LayoutElement.preferredHeight = PassiveSkill2LayoutElement.preferredHeight = 0;

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// 開閉アニメーションを始める。動いている途中のものは止める
    /// </summary>
    private void StartAnimation()
    {
        // Clear disposes the previous subscription, which cancels its coroutine through the
        // cancellation token before the new one starts.
        _disposable.Clear();
        AnimationAsync().Subscribe().AddTo(_disposable);
    }

    private void OnTriangleClick(PointerEventData eventData)
    {
        if (_doAnimation)
        {
            StartAnimation();
        }
    }
}
