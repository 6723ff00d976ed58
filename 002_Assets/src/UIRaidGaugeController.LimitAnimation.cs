/*
 * Starts endless blink loops for the raid gauge and its dot. Each loop repeats its color-change
 * coroutine through RepeatSafe and is tied to this object's lifetime by AddTo.
 */
using UniRx;

public partial class UIRaidGaugeController
{
    /// <summary>
    /// ゲージの点滅を始める（止めるまで繰り返す）
    /// </summary>
    private void StartLimitGaugeAnimation()
    {
        // While _disposableLimit holds a subscription, a further call is ignored, so only one
        // gauge blink runs at a time.
        if (_disposableLimit != null)
            return;

        // RepeatSafe restarts the coroutine each time it completes. Errors are swallowed so the
        // loop ends quietly.
        _disposableLimit = Observable.FromCoroutine<Unit>((observer, cancel) => ChangeLimitGaugeColor(observer, cancel))
            .RepeatSafe()
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);
    }

    /// <summary>
    /// ドットの点滅を始める（止めるまで繰り返す）
    /// </summary>
    private void StartLimitDotAnimation()
    {
        if (_disposableDot != null)
            return;

        // Same pattern as the gauge: _disposableDot guards against a second dot loop.
        _disposableDot = Observable.FromCoroutine<Unit>((observer, cancel) => ChangeLimitDotColor(observer, cancel))
            .RepeatSafe()
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);
    }
}
