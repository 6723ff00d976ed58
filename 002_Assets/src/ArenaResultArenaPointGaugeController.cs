/*
 * Drives the arena-point gauge on the arena result screen: a vertical fill, a current-points label
 * and a gained-or-lost label, both placed at the fill's height. SetPreparedData shows the
 * pre-battle state, and SetRankUpDownData resets it for a rank change, starting empty on a rank up
 * and full on a rank down. Three coroutines take the observer and cancellation arguments of
 * UniRx's FromCoroutine and animate the fill and the two numbers linearly after a delay. The next
 * button loads the arena top scene.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ArenaResultArenaPointGaugeController : MonoBehaviour
{
    /// <summary>
    /// Pixel height of a full gauge; labels sit at fillAmount times this, so a half-full gauge puts
    /// them at Y 230.
    /// </summary>
    private const float MaxHeight = 460f;
    /// <summary>
    /// Each coroutine waits this many seconds, then animates for AnimationTime seconds.
    /// </summary>
    private const float DelayTime = 0.6f;
    private const float AnimationTime = 0.6f;

    public Text ArenaRankText;
    public Button SelfNextButton;
    public Image Gauge;
    public RectTransform CurrentArenaPointRect;
    public RectTransform AddArenaPointRect;
    public Text CurrentArenaPoinText;
    public Text AddArenaPoinText;
    public Text AddArenaPointTitle;
    public Image AddArenaPointArrow;

    /// <summary>
    /// Red marks gains and rank-up bonuses; yellow-green marks losses and down penalties.
    /// </summary>
    private readonly Color32 _rankUpColor = new Color32(255, 0, 0, 255);
    private readonly Color32 _rankDownColor = new Color32(150, 255, 0, 255);

    // Use this for initialization
    private void Start()
    {
        SelfNextButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ArenaTopScene"));
    }

    /// <summary>
    /// Shows the pre-battle rank and points with the title hidden; the sign and colour follow
    /// rawAddArenaPoint, so 0 counts as a gain.
    /// </summary>
    public void SetPreparedData(Burst.Shared.Dto.Common.ExpDto beforeExp, int rawAddArenaPoint)
    {
        ArenaRankText.text = beforeExp.Name;
        // The gauge is set before either label because both labels take their Y from the current
        // fillAmount.
        SetGaugeValue(beforeExp.Exp);
        SetCurrentArenaPoint(beforeExp.Exp);
        SetAddArenaPointTitle(false, false);
        SetAddArenaPoint(rawAddArenaPoint, rawAddArenaPoint >= 0, true);
    }

    /// <summary>
    /// On rank up the gauge starts empty and the add label shows afterExp.Exp; on rank down it
    /// starts full and shows afterExp.Exp minus the range, so with a range of 1000 and 900 points
    /// after a drop it reads －100 in the down colour.
    /// </summary>
    public void SetRankUpDownData(bool isArenaRankUp, Burst.Shared.Dto.Common.ExpDto afterExp, int rawAddArenaPoint)
    {
        ArenaRankText.text = afterExp.Name;
        SetGaugeValue(isArenaRankUp ? 0 : AppCode.ArenaPointByRankRange);
        SetCurrentArenaPoint(isArenaRankUp ? 0 : AppCode.ArenaPointByRankRange);
        SetAddArenaPointTitle(isArenaRankUp, true);
        SetAddArenaPoint(!isArenaRankUp ? afterExp.Exp - AppCode.ArenaPointByRankRange : afterExp.Exp, isArenaRankUp, true);
    }

    private float GetPointPositionY()
    {
        if (!Gauge)
        {
            return 0;
        }

        return Gauge.fillAmount * MaxHeight;
    }

    private void SetGaugeValue(float arenaPoint)
    {
        if (!Gauge)
        {
            return;
        }

        // Converts points to a fill fraction: with a range of 1000, 250 points give 0.25 and
        // labels at Y 115.
        Gauge.fillAmount = arenaPoint / AppCode.ArenaPointByRankRange;
    }

    private void SetCurrentArenaPoint(int currentArenaPoint)
    {
        if (!CurrentArenaPoinText)
        {
            return;
        }

        CurrentArenaPoinText.text = currentArenaPoint.ToString();
        CurrentArenaPointRect.anchoredPosition = new Vector2(CurrentArenaPointRect.anchoredPosition.x, GetPointPositionY());
    }

    private void SetAddArenaPoint(int addArenaPoint, bool isIncrement, bool changeColor)
    {
        if (!AddArenaPoinText)
        {
            return;
        }

        // Colour depends only on the sign of addArenaPoint and changes only when changeColor is
        // set; the animation passes false, so earlier colours stay.
        var isArenaRankUp = addArenaPoint >= 0;

        if (changeColor)
        {
            AddArenaPoinText.color = isArenaRankUp ? _rankUpColor : _rankDownColor;
            AddArenaPointArrow.color = isArenaRankUp ? _rankUpColor : _rankDownColor;
        }

        AddArenaPointRect.anchoredPosition = new Vector2(AddArenaPointRect.anchoredPosition.x, GetPointPositionY());
        // With isIncrement false the value is negated behind a full-width minus, so -30 reads －30;
        // otherwise a full-width plus is prefixed.
        AddArenaPoinText.text = !isIncrement ? "－" + -addArenaPoint : "＋" + addArenaPoint;
    }

    private void SetAddArenaPointTitle(bool isArenaRankUp, bool isEnabled)
    {
        if (!isEnabled)
        {
            AddArenaPointTitle.gameObject.SetActive(false);
            return;
        }

        if (isArenaRankUp)
        {
            AddArenaPointTitle.text = "ランクアップボーナス";
            AddArenaPointTitle.color = _rankUpColor;
        }
        else
        {
            AddArenaPointTitle.text = "ダウンペナルティ";
            AddArenaPointTitle.color = _rankDownColor;
        }

        AddArenaPointTitle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Animates the fill to toPoint points, then emits one value and completes; cancellation ends
    /// it without either call. Only the fill moves, so labels keep their positions until they are
    /// set again.
    /// </summary>
    public IEnumerator OnGaugeAsync(IObserver<Unit> observer, UniRx.CancellationToken cancel, int toPoint)
        {
            yield return new WaitForSeconds(DelayTime);

            // カウント開始直前の時間
            var startTime = Time.time;

            // 現在時間
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

            // The start is read back from the fill, so the animation begins wherever the gauge
            // currently stands.
            var fromValue = Gauge.fillAmount * AppCode.ArenaPointByRankRange;
            var toValue = toPoint;

            // Time advances by each frame's deltaTime; with 0.15 s frames the percentages are 0,
            // 0.25, 0.5 and 0.75, and the next step reaches 0.6 and ends the loop.
            while (currentTime < startTime + AnimationTime)
            {
                if (cancel.IsCancellationRequested) yield break;

                // The yield stays outside because C# forbids yield return inside a try block that
                // has a catch.
                try
                {
                    var percentage = (currentTime - startTime) / AnimationTime;
                    var value = easingFunction.Calculate(fromValue, toValue, percentage);

                    SetGaugeValue(value);

                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }
                yield return null;
            }

            // カウンティング中に強制的に終了した場合は終了させて処理を止める
            if (cancel.IsCancellationRequested) yield break;

            // アニメーションが終了したら一応終点を強制セット
            SetGaugeValue(toValue);

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Counts the current-points label from fromPoint to toPoint, truncating each frame's value
        /// to an int and placing the label at the fill's present height.
        /// </summary>
        public IEnumerator OnIncrementCurrentArenaPointAsync(IObserver<Unit> observer, UniRx.CancellationToken cancel, int fromPoint, int toPoint)
        {
            yield return new WaitForSeconds(DelayTime);

            // カウント開始直前の時間
            var startTime = Time.time;

            // 現在時間
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

            while (currentTime < startTime + AnimationTime)
            {
                if (cancel.IsCancellationRequested) yield break;

                try
                {
                    var percentage = (currentTime - startTime) / AnimationTime;
                    var value = easingFunction.Calculate(fromPoint, toPoint, percentage);

                    SetCurrentArenaPoint((int)value);

                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }
                yield return null;
            }

            if (cancel.IsCancellationRequested) yield break;

            SetCurrentArenaPoint(toPoint);

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public IEnumerator OnIncrementAddArenaPointAsync(IObserver<Unit> observer, UniRx.CancellationToken cancel, int fromPoint, int toPoint)
        {
            yield return new WaitForSeconds(DelayTime);

            // カウント開始直前の時間
            var startTime = Time.time;

            // 現在時間
            var currentTime = Time.time;
            var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

            // isIncrement is fixed once, true when fromPoint exceeds toPoint, and used for every
            // frame's sign prefix.
            var isIncrement = fromPoint > toPoint;

            while (currentTime < startTime + AnimationTime)
            {
                if (cancel.IsCancellationRequested) yield break;

                try
                {
                    var percentage = (currentTime - startTime) / AnimationTime;
                    var value = easingFunction.Calculate(fromPoint, toPoint, percentage);

                    SetAddArenaPoint((int)value, isIncrement, false);

                    currentTime += Time.deltaTime;
                }
                catch (System.Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }
                yield return null;
            }

            if (cancel.IsCancellationRequested) yield break;

            // アニメーションが終了したら一応終点を強制セット
            SetAddArenaPoint(toPoint, isIncrement, false);

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
}
