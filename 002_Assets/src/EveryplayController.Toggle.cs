/*
 * Switches what the Everyplay toggle does. Normally it shows or hides the panel; while recording,
 * any change stops recording. Each method first disposes the previous subscription, so only one
 * handler is active at a time.
 */
using UniRx;

public partial class EveryplayController
{
    /// <summary>
    /// トグルでEveryplayのパネルを開閉する
    /// </summary>
    private void SubscribeEveryplayToggle()
    {
        if (_openCloseToggleSubscription != null)
        {
            _openCloseToggleSubscription.Dispose();
        }

        // This UniRx form also emits the toggle's current value on subscribe, so the panel matches
        // the toggle at once, unlike the recording handler.
        _openCloseToggleSubscription = EveryplayToggle.OnValueChangedAsObservable()
            .Subscribe(isOn => EveryplayPanel.SetActive(isOn))
            .AddTo(this);
    }

    /// <summary>
    /// 録画中はトグルを押すと録画を止める
    /// </summary>
    private void SubscribeEveryplayToggleForRecording()
    {
        if (_openCloseToggleSubscription != null)
        {
            _openCloseToggleSubscription.Dispose();
        }

        _openCloseToggleSubscription = EveryplayToggle.onValueChanged.AsObservable()
            .Subscribe(_ => Everyplay.StopRecording())
            .AddTo(this);
    }
}
