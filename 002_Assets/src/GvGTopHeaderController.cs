/*
 * Drives the red ribbon header of the GvG top screen. SetTopHeader first resets every ribbon
 * element, panel and effect, then switches on the UI state to choose the wave characters, ribbon
 * text, colors, win or lose effects and any countdown. SetWaveText fills the character slots and
 * swaps the countdown panel for the character panel. Start captures the visible character slots a
 * few frames after startup; OnWaveAsync waits for that capture, then runs a staggered scale-up and
 * scale-down over them through OnUpDownScaleAsync and OnUpdateScaleAsync. OnDripAnimation
 * separately grows DrippingImage's height from zero to MaxSizeY through OnDripAsync.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Observer = UniRx.Observer;

/// <summary>
/// GvGトップの赤いリボン部の表示
/// </summary>
public partial class GvGTopHeaderController : MonoBehaviour
{
    /// <summary>
    /// し炎滴るアニメーションの再生時間（sec）
    /// </summary>
    private const float DrppingAnimationTime = 4.0f;

    /// <summary>
    /// し炎を滴らせる画像の最大サイズ（縦）
    /// </summary>
    private const float MaxSizeY = 240f;

    /// <summary>
    /// 背景のImage
    /// </summary>
    public Image BackgroundImage;

    /// <summary>
    /// 勝った時に見えてくる画像
    /// </summary>
    public Image WinBackgroundImage;

    /// <summary>
    /// 回転する画像
    /// </summary>
    public Image RotateImage;

    /// <summary>
    /// 回転する速さ
    /// </summary>
    public float RotateSpeed = 0.1f;

    /// <summary>
    /// し炎滴るアニメーション
    /// </summary>
    public Image DrippingImage;

    /// <summary>
    /// 表示する文字
    /// </summary>
    public Text[] Chars;

    /// <summary>
    /// TextPanel
    /// </summary>
    public GameObject CharTextPanel;

    /// <summary>
    /// 残り時間表示パネル
    /// </summary>
    public GameObject CountDownTextPanel;

    /// <summary>
    /// 時間表示用テキスト
    /// </summary>
    public Text[] TimeTexts;

    /// <summary>
    /// リボン中央部に表示するテキスト
    /// </summary>
    public Text RibbonNormalText;

    /// <summary>
    /// リボン中央部に表示するテキスト
    /// </summary>
    public Text RibbonBurstFontText;

    /// <summary>
    /// リボンに表示する残り時間表示パネル
    /// </summary>
    public GameObject RibbonCountDownTextPanel;

    /// <summary>
    /// リボンに表示する残り時間用テキスト
    /// </summary>
    public Text[] RibbonTimeTexts;

    /// <summary>
    /// キラキラエフェクトのPanel
    /// </summary>
    public GameObject GlitterEffect;

    /// <summary>
    /// 花びらのPanel
    /// </summary>
    public GameObject FlowersPanel;

    /// <summary>
    /// wave演出で拡大されるオブジェクト
    /// </summary>
    private GameObject[] _charObjs;

    /// <summary>
    /// 残り時間計算用（秒単位）総時間数
    /// </summary>
    private double _timerTotalSeconds;

    /// <summary>
    /// 残り時間計算用 時間を取得するための時刻
    /// </summary>
    private DateTimeOffset _timerTargetDate;

    /// <summary>
    /// Wave演出の購読
    /// </summary>
    private IDisposable _disposableWave;

    /// <summary>
    /// 拡大の最大倍率
    /// </summary>
    public static float MaxRate = 1.3f;

    /// <summary>
    /// 拡大の時間
    /// </summary>
    public static float AnimationTime = 0.3f;

    /// <summary>
    /// 次の文字を拡大するまでの待機時間
    /// </summary>
    public static float WaitTime = 0.1f;

    /// <summary>
    /// Wave演出が行われた後に次の文字を表示させるまでの時間
    /// </summary>
    public static float IntervalSeconds = 3;

    /// <summary>
    /// 拡大縮小する際に使用するEase
    /// </summary>
    public static EaseType EaseType = EaseType.EaseOutBack;

    private IEnumerator Start()
    {
        // Waits three frames before capturing, so the slot visibility set during those frames is
        // what gets captured; OnWaveAsync polls until this array is assigned.
        yield return null;
        yield return null;
        yield return null;
        // Keeps the parent objects rather than the Text components, because the parents are what
        // SetWaveText toggles and what the wave scales; only slots whose parent is active at this
        // moment are included, and later SetWaveText calls do not change this array.
        _charObjs = Chars.Where(x => x.transform.parent.gameObject.activeSelf).Select(x => x.gameObject.transform.parent.gameObject).ToArray();
    }

    /// <summary>
    /// Waveを出して、X文字表示させる
    /// </summary>
    /// <param name="chars"></param>
    public void SetWaveText(string[] chars)
    {
        var textCount = Chars.Count();
        var charCount = chars.Count();

        // An empty array returns before any panel is touched, so the panel state left by the
        // caller stays as it was.
        if (charCount == 0)
        {
            // 文字数が0 = HOLY BATTLEを表示する場合なので関数を呼ばなくてOK
            return;
        }

        // Any non-empty call hides the countdown panel and shows the character panel, overriding
        // the reset done at the top of SetTopHeader.
        CountDownTextPanel.gameObject.SetActive(false);
        CharTextPanel.SetActive(true);

        // Slots are filled in order and the rest are hidden; e.g. with 5 slots and {"W","I","N"},
        // slots 0 to 2 show W, I, N and slots 3 and 4 are hidden. Characters beyond the slot count
        // are ignored because the loop is bounded by the slot count.
        for (var i = 0; i < textCount; i++)
        {
            if (i < charCount)
            {
                Chars[i].transform.parent.gameObject.SetActive(true);
                Chars[i].text = chars[i];
            }
            else
            {
                Chars[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 状態に応じたヘッダーの表示を設定する
    /// </summary>
    /// <param name="type"></param>
    public void SetTopHeader(UIGvGTopController.GvGTopUIType type)
    {
        // 装飾の色の初期化
        RotateImage.color = new Color32(0, 0, 0, 255);

        // リボンの各オブジェクトを非表示
        RibbonNormalText.gameObject.SetActive(false);
        RibbonCountDownTextPanel.gameObject.SetActive(false);
        RibbonBurstFontText.gameObject.SetActive(false);
        BackgroundImage.gameObject.SetActive(true);
        WinBackgroundImage.gameObject.SetActive(false);

        // し炎半透明を非表示
        DrippingImage.gameObject.SetActive(false);

        // 残り時間用パネルとテキストパネルを初期化
        CountDownTextPanel.SetActive(true);
        CharTextPanel.SetActive(false);
        GlitterEffect.SetActive(false);
        FlowersPanel.SetActive(false);

        // Each case builds on the reset state above; cases that call SetWaveText end with the
        // character panel shown, while 予選開催前 and default keep the countdown panel shown.
        switch (type)
        {
            case UIGvGTopController.GvGTopUIType.不参加:
                // 標準表示の設定
                SetWaveText(new[] { "不", "参", "加" });
                // リボンパターンを変更
                RibbonNormalText.gameObject.SetActive(false);
                RibbonCountDownTextPanel.gameObject.SetActive(false);
                RibbonBurstFontText.gameObject.SetActive(true);
                RibbonBurstFontText.text = "HOLY BATTLE";
                break;

            case UIGvGTopController.GvGTopUIType.予選開催前:
                RibbonNormalText.gameObject.SetActive(true);
                RibbonNormalText.text = "次回開催まで";

                // 残り時間表示パネルを表示
                CountDownTextPanel.SetActive(true);
                CharTextPanel.SetActive(false);

                // Counts down to the next GvG's first start date on the main countdown panel; the
                // callback passed here sets the cached status to 予選開催中 and enables the sanctuary
                // select button with its go-to-battlefield label, without calling SetTopHeader
                // again.
                SetCountDownTimer(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.NextGvGMasterDto.FirstStartDate,
                    CountDownTextPanel, TimeTexts,
                    () =>
                    {
                        SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGStatus = GvGStatus.予選開催中;
                        SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopController.SanctuarySelectButtonText.text = "戦場に向かう";
                        SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopController.SetInteractableSanctuarySelectButton(true);
                    });
                break;

            case UIGvGTopController.GvGTopUIType.予選開催中:
                // 標準表示の設定
                SetWaveText(new[] { "予", "選", "開", "催", "中" });

                // リボンパターンを変更
                RibbonCountDownTextPanel.SetActive(true);
                // The in-progress and tallying states all set this same orange background and
                // yellow rotating image.
                BackgroundImage.color = new Color32(255, 180, 0, 255);
                RotateImage.color = ClientConst.CommonYellowColor32;
                // Unlike the pre-start case, this countdown runs in the ribbon panel, targets the
                // first round's end date and passes no completion callback.
                SetCountDownTimer(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto.FirstEndDate,
                    RibbonCountDownTextPanel, RibbonTimeTexts, null);
                break;

            case UIGvGTopController.GvGTopUIType.予選集計中:
                // 標準表示の設定
                SetWaveText(new[] { "集", "計", "中" });
                // リボンパターンを変更
                RibbonBurstFontText.gameObject.SetActive(true);
                BackgroundImage.color = new Color32(255, 180, 0, 255);
                RotateImage.color = ClientConst.CommonYellowColor32;
                RibbonBurstFontText.text = "HOLY BATTLE";
                break;

            case UIGvGTopController.GvGTopUIType.予選通過:
                // 光っぽいエフェクトを出す
                GlitterEffect.SetActive(true);

                // リボンパターンを変更
                RibbonBurstFontText.gameObject.SetActive(true);
                RibbonBurstFontText.text = "HOLY BATTLE";

                // 標準表示の設定
                SetWaveText(new[] { "予", "選", "通", "過" });
                RotateImage.color = ClientConst.CommonYellowColor32;
                WinBackgroundImage.gameObject.SetActive(true);
                FlowersPanel.SetActive(true);
                break;

            case UIGvGTopController.GvGTopUIType.予選不通過:
                // 標準表示の設定
                SetWaveText(new[] { "予", "選", "不", "通", "過" });
                // リボンパターンを変更
                RibbonNormalText.gameObject.SetActive(false);
                RibbonCountDownTextPanel.gameObject.SetActive(false);
                RibbonBurstFontText.gameObject.SetActive(true);
                RibbonBurstFontText.text = "HOLY BATTLE";
                // し炎滴るエフェクトを開く
                DrippingImage.gameObject.SetActive(true);
                // Starts the height animation from zero; if it fails, the error handler in
                // OnDripAnimation leaves the image at full height.
                OnDripAnimation();
                break;

            case UIGvGTopController.GvGTopUIType.本戦開催中:
                // 標準表示の設定
                SetWaveText(new[] { "本", "戦", "開", "催", "中" });
                // リボンパターンを変更
                RibbonBurstFontText.gameObject.SetActive(true);
                RibbonBurstFontText.text = "HOLY BATTLE";
                BackgroundImage.color = new Color32(255, 180, 0, 255);
                RotateImage.color = ClientConst.CommonYellowColor32;

                // Counts down in the ribbon to the second round's end date, with no completion
                // callback.
                SetCountDownTimer(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto.SecondEndDate,
                    RibbonCountDownTextPanel, RibbonTimeTexts, null);
                break;

            case UIGvGTopController.GvGTopUIType.本戦集計中:
                // 標準表示の設定
                SetWaveText(new[] { "集", "計", "中" });
                // リボンパターンを変更
                RibbonBurstFontText.gameObject.SetActive(true);
                BackgroundImage.color = new Color32(255, 180, 0, 255);
                RotateImage.color = ClientConst.CommonYellowColor32;
                RibbonBurstFontText.text = "HOLY BATTLE";
                break;

            case UIGvGTopController.GvGTopUIType.本戦勝利:
                // リボンパターンを変更
                RibbonNormalText.gameObject.SetActive(false);
                RibbonCountDownTextPanel.gameObject.SetActive(false);
                RibbonBurstFontText.gameObject.SetActive(true);
                RibbonBurstFontText.text = "HOLY BATTLE";

                // 標準表示の設定
                SetWaveText(new[] { "W", "I", "N" });
                WinBackgroundImage.gameObject.SetActive(true);
                RotateImage.color = ClientConst.CommonYellowColor32;
                // 光っぽいエフェクトを出す
                GlitterEffect.SetActive(true);
                FlowersPanel.SetActive(true);
                break;

            case UIGvGTopController.GvGTopUIType.本戦敗北:
                // リボンパターンを変更
                RibbonNormalText.gameObject.SetActive(false);
                RibbonCountDownTextPanel.gameObject.SetActive(false);
                RibbonBurstFontText.gameObject.SetActive(true);
                RibbonBurstFontText.text = "HOLY BATTLE";

                // 標準表示の設定
                SetWaveText(new[] { "L", "O", "S", "E" });
                DrippingImage.gameObject.SetActive(true);
                OnDripAnimation();
                break;

            // Unlisted states show the same ribbon text and countdown panel as 予選開催前 but start no
            // timer.
            default:
                RibbonNormalText.gameObject.SetActive(true);
                RibbonNormalText.text = "次回開催まで";

                // 残り時間表示パネルを表示
                CountDownTextPanel.SetActive(true);
                CharTextPanel.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// 文字に対して、波を立てるアニメーションをAsync処理として返す
    /// </summary>
    /// <param name="observer"></param>
    /// <returns></returns>
    private IEnumerator OnWaveAsync(IObserver<Unit> observer)
    {
        // 設定が終わるまで待つ
        while (_charObjs == null)
        {
            // Polls each frame until Start has captured the character slots.
            yield return null;
        }

        // When the countdown panel is hidden, this waits one extra frame before continuing; it
        // does not loop.
        if (!CountDownTextPanel.activeSelf)
        {
            yield return null;
        }

        // Destroyed Unity objects compare equal to null, so a destroyed slot ends the coroutine
        // without calling OnNext or OnCompleted.
        if (_charObjs.Any(x => x == null))
        {
            yield break;
        }

        // Resets every slot to normal size, so a scale stopped partway earlier does not stay
        // enlarged; the IntervalSeconds pause follows before the wave.
        _charObjs.ForEach(x => x.transform.localScale = Vector3.one);
        yield return new WaitForSeconds(IntervalSeconds);

        // Starts one scale coroutine per slot, delayed by index times WaitTime, and resumes when
        // all have finished; with the defaults and 5 slots the delays are 0, 0.1, 0.2, 0.3 and 0.4
        // s, and each slot takes 0.3 s up plus 0.3 s down, so the wave ends about 1.0 s after it
        // starts.
        yield return Observable.WhenAll(_charObjs.Select((v, i) => Observable.FromCoroutine<Unit>((o, c) => OnUpDownScaleAsync(o, c, v, i * WaitTime)))).StartAsCoroutine();

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// 待機後に文字の拡大と縮小を行う
    /// </summary>
    /// <param name="observer"></param>
    /// <param name="cancel"></param>
    /// <param name="target"></param>
    /// <param name="waitSeconds"></param>
    /// <returns></returns>
    private IEnumerator OnUpDownScaleAsync(IObserver<Unit> observer, CancellationToken cancel, GameObject target, float waitSeconds)
    {
        yield return new WaitForSeconds(waitSeconds);

        // A cancellation during the delay stops the coroutine before any scaling.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        try
        {
            // Stops quietly when the manager singleton is gone or this controller is destroyed or
            // inactive; an exception thrown by these checks is passed to the observer as an error
            // instead.
            if (!SingletonMonoBehaviour<UIGvGTopManager>.Instance || gameObject == null || !gameObject.activeInHierarchy)
            {
                yield break;
            }
        }
        catch (Exception ex)
        {
            observer.OnError(ex);
            yield break;
        }

        // The two halves run one after the other on this MonoBehaviour: 1 to MaxRate, then MaxRate
        // back to 1, each lasting AnimationTime.
        yield return StartCoroutine(OnUpdateScaleAsync(cancel, 1, MaxRate, target));
        yield return StartCoroutine(OnUpdateScaleAsync(cancel, MaxRate, 1, target));

        // Completion is reported only if there was no cancellation during scaling, since a
        // cancelled scale can stop partway.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// 文字の拡大縮小を行う
    /// </summary>
    /// <param name="cancel"></param>
    /// <param name="startRate"></param>
    /// <param name="endRate"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private IEnumerator OnUpdateScaleAsync(CancellationToken cancel, float startRate, float endRate, GameObject target)
    {
        // Elapsed time is tracked in currentTime, which starts at Time.time and is advanced by
        // Time.deltaTime only on frames that actually apply a scale.
        var startTime = Time.time;
        var currentTime = Time.time;
        var easingFunction = EasingFunctionFactory.Create(EaseType);
        while (currentTime < startTime + AnimationTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            if (gameObject == null)
            {
                yield break;
            }

            // While this controller is inactive in the hierarchy, the loop waits without advancing
            // currentTime, so the animation pauses rather than skipping ahead.
            while (!gameObject.activeInHierarchy)
            {
                yield return null;
            }

            try
            {
                // The percentage runs from 0 toward 1; with AnimationTime 0.3 and 0.15 s
                // accumulated it is 0.5, and the easing function maps it to a value between
                // startRate and endRate.
                var percentage = (currentTime - startTime) / AnimationTime;
                var scale = easingFunction.Calculate(startRate, endRate, percentage);
                target.transform.localScale = new Vector3(scale, scale, scale);
                currentTime += Time.deltaTime;
            }
            catch (Exception)
            {
                // Any exception ends the animation with the target at its last scale, skipping the
                // final snap below.
                yield break;
            }

            yield return null;
        }

        // The loop exits before the percentage reaches exactly 1, so the final scale is set
        // directly to endRate.
        target.transform.localScale = new Vector3(endRate, endRate, endRate);
    }

    /// <summary>
    /// し炎滴るアニメーションの再生
    /// </summary>
    public void OnDripAnimation()
    {
        // し炎滴る画像の動きをAsync処理として作成
        var drippingSource = Observable.FromCoroutine<Unit>(OnDripAsync);
        // The success handler does nothing; on error the image is forced to the full height
        // MaxSizeY, and DisposeByOnDisable ties the subscription to the top controller.
        drippingSource
            .Subscribe(_ => { }, ex =>
            {
                DrippingImage.rectTransform.sizeDelta = new Vector2(DrippingImage.rectTransform.sizeDelta.x, MaxSizeY);
            })
            .DisposeByOnDisable(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopController);
    }

    /// <summary>
    /// し炎滴るアニメーション再生で使用するAsync処理
    /// </summary>
    /// <param name="observer"></param>
    /// <param name="cancel"></param>
    /// <returns></returns>
    private IEnumerator OnDripAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        // Uses the same time-accumulation scheme as OnUpdateScaleAsync, but runs over
        // DrppingAnimationTime with a quartic in-out ease.
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutQuart);
        while (currentTime < startTime + DrppingAnimationTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            // Pauses without advancing time while this controller is inactive in the hierarchy.
            while (!gameObject.activeInHierarchy)
            {
                yield return null;
            }

            try
            {
                // At 2 s of the 4 s animation the percentage is 0.5; the height eases from 0 to
                // MaxSizeY while the current width is kept.
                var percentage = (currentTime - startTime) / DrppingAnimationTime;
                var sizeY = easingFunction.Calculate(0, MaxSizeY, percentage);
                DrippingImage.rectTransform.sizeDelta = new Vector2(DrippingImage.rectTransform.sizeDelta.x, sizeY);
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // Errors are forwarded to the observer, whose handler in OnDripAnimation sets the
                // image to full height.
                observer.OnError(ex);
                yield break;
            }

            yield return null;
        }

        // Snaps to full height because the loop ends just short of percentage 1, then reports
        // completion.
        DrippingImage.rectTransform.sizeDelta = new Vector2(DrippingImage.rectTransform.sizeDelta.x, MaxSizeY);
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
