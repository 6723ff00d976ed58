/*
 * Shows a level number and experience gauge on a Slider, set directly through SetData or animated
 * from a before state to an after state across level-ups. OnSlideAsync walks level by level,
 * choosing each pass's start, end and maximum, runs OnSlideExpSliderAsync to fill linearly,
 * reports each full gauge to the observer with the new level, and then completes the observer. On
 * cancellation it stops early and snaps the gauge to the final state instead of completing. Max
 * level shows "MAX" on a full gauge of 100.
 */
using System;
using System.Collections;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using UniRx;
using Burst.Shared.Dto.Common;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class ExpSliderController : MonoBehaviour
{
    /// <summary>
    /// Fixed 0–100 scale used for max level and for intermediate levels.
    /// </summary>
    private const int DefaultMaxValue = 100;
    public Text LevelText;
    public Slider ExpSlider;
    /// <summary>
    /// Seconds a full gauge sweep takes; set by OnSlideAsync and read by OnSlideExpSliderAsync.
    /// </summary>
    private float _moveTime;

    /// <summary>
    /// ゲージを外部設定
    /// </summary>
    /// <param name="currentValue"></param>
    public void SetData(float currentValue)
    {
        ExpSlider.value = currentValue;
    }

    /// <summary>
    /// ゲージとレベル表示を外部設定
    /// </summary>
    /// <param name="currentValue"></param>
    /// <param name="level"></param>
    public void SetData(float currentValue, int level, bool isMaxLevel = false)
    {
        LevelText.text = GetLevelText(level, isMaxLevel);
        ExpSlider.value = currentValue;
    }

    /// <summary>
    /// ゲージとレベル表示を外部設定
    /// </summary>
    /// <param name="currentValue"></param>
    /// <param name="maxValue"></param>
    /// <param name="level"></param>
    public void SetData(float currentValue, float maxValue, int level, bool isMaxLevel = false)
    {
        LevelText.text = GetLevelText(level, isMaxLevel);
        ExpSlider.minValue = 0;
        if (isMaxLevel)
        {
            // At max level the gauge is forced full, whatever values are passed.
            ExpSlider.maxValue = DefaultMaxValue;
            ExpSlider.value = DefaultMaxValue;
        }
        else
        {
            ExpSlider.maxValue = maxValue;
            ExpSlider.value = currentValue;
        }
    }

    private static string GetLevelText(int level, bool isMaxLevel)
    {
        return isMaxLevel ? "MAX" : level.ToString();
    }

    public IEnumerator OnSlideAsync(IObserver<int> observer, CancellationToken cancel, ExpDto beforeExpDto,
       ExpDto afterExpDto, float moveTime = 1f)
    {
        _moveTime = moveTime;
        var currentLevel = beforeExpDto.Level;
        var currentExp = beforeExpDto.Exp;
        // One pass per level from the before level to the after level inclusive, unless broken
        // early; levels 3 to 5 give passes 3, 4 and 5.
        while (currentLevel <= afterExpDto.Level)
        {
            if (cancel.IsCancellationRequested)
            {
                break;
            }

            // The gauge sound starts on each pass and is stopped once after the loop.
            SystemSeController.Play(SystemSE.ゲージ);
            // ゲージが最後まで行くかどうかの判定
            var isMaxGauge = false;
            var isMaxLevel = false;
            float endValue;
            float maxValue;
            int endLevel;

            // 現在のレベルと目標値のレベルが同じ場合
            if (beforeExpDto.Level == afterExpDto.Level)
            {
                if (beforeExpDto.IsMaxLevel)
                {
                    // Start and end are both 100, so the fill duration is 1/100 × 0 = 0 and the
                    // gauge is simply shown full.
                    currentExp = DefaultMaxValue;
                    endValue = DefaultMaxValue;
                    maxValue = DefaultMaxValue;
                }
                else
                {
                    endValue = afterExpDto.Exp;
                    maxValue = afterExpDto.NeedTotalExp;
                }
                endLevel = afterExpDto.Level;
                isMaxLevel = afterExpDto.IsMaxLevel;
            }
            // 現在のレベルと目標値のレベルが違う場合は、ゲージの最後まで動作させる
            else
            {
                if (currentLevel == beforeExpDto.Level)
                {
                    // First pass of a level-up: fill from the before Exp to that level's full
                    // NeedTotalExp.
                    endValue = beforeExpDto.NeedTotalExp;
                    maxValue = beforeExpDto.NeedTotalExp;
                    endLevel = currentLevel + 1;
                    isMaxGauge = true;
                }
                else if (currentLevel == afterExpDto.Level)
                {
                    // Last pass: fill from 0 to the after Exp.
                    endValue = afterExpDto.Exp;
                    maxValue = afterExpDto.NeedTotalExp;
                    endLevel = afterExpDto.Level;
                }
                else
                {
                    // Intermediate levels sweep empty to full on the 0–100 scale.
                    endValue = DefaultMaxValue;
                    maxValue = DefaultMaxValue;
                    endLevel = currentLevel + 1;
                    isMaxGauge = true;
                }
                // Set only on the pass that reaches the final level, so "MAX" appears when that
                // fill ends.
                isMaxLevel = afterExpDto.IsMaxLevel && currentLevel + 1 == afterExpDto.Level;
            }

            yield return StartCoroutine(
                OnSlideExpSliderAsync(cancel, currentLevel, endLevel, currentExp, endValue, maxValue, isMaxLevel));
            currentLevel++;
            // Every pass after the first starts from an empty gauge.
            currentExp = 0;

            // Going from 3 to 5 emits 4 and then 5.
            if (isMaxGauge) observer.OnNext(currentLevel);

            // 最後のレベルまで行った場合かつ、獲得経験値が0なら終了
            if (currentLevel == afterExpDto.Level && afterExpDto.Exp == 0)
            {
                // 獲得経験値が0だが、必要経験値が0出ないならゲージを初期化
                if (afterExpDto.NeedExp != 0)
                {
                    // The two-argument overload shows an empty gauge with the plain level number;
                    // when NeedExp is 0 the full gauge is left as it is.
                    SetData(0, afterExpDto.Level);
                }
                break;
            }
        }

        SystemSeController.Stop();

        // Normal finish completes the observer; a cancelled run skips that and jumps to the final
        // state below.
        if (!cancel.IsCancellationRequested)
        {
            observer.OnCompleted();
            yield break;
        }
        if (afterExpDto.Exp == 0)
        {
            // With 0 exp the gauge is shown empty, or full when NeedExp is 0, on the 0–100 scale;
            // max level forces it full.
            SetData((afterExpDto.NeedExp != 0 ? 0 : DefaultMaxValue), DefaultMaxValue, afterExpDto.Level,
                afterExpDto.IsMaxLevel);
        }
        else
        {
            SetData(afterExpDto.Exp, afterExpDto.NeedTotalExp, afterExpDto.Level);
        }
    }

    private IEnumerator OnSlideExpSliderAsync(CancellationToken cancel,
        int startLevel, int endLevel, float startValue, float endValue, float maxValue, bool isMaxLevel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);
        SetData(startValue, maxValue, startLevel);
        // Reads the range that SetData just applied, so it must run after it. Duration is
        // proportional to the distance from the start to the slider maximum: moveTime 1, max 200,
        // start 50 gives 0.75 s.
        var time = _moveTime / (ExpSlider.maxValue - ExpSlider.minValue) * (ExpSlider.maxValue - startValue);
        while (currentTime < startTime + time)
        {
            if (cancel.IsCancellationRequested)
            {
                // Leaves the gauge mid-way; OnSlideAsync then snaps it to the final state.
                yield break;
            }

            var percentage = (currentTime - startTime) / time;
            var value = easingFunction.Calculate(startValue, endValue, percentage);
            SetData(value);
            currentTime += Time.deltaTime;
            yield return null;
        }
        // Ends exactly on endValue and shows the end level, or "MAX".
        SetData(endValue, endLevel, isMaxLevel);
    }
}
