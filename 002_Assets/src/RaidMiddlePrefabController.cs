/*
 * Shows one raid quest-type banner, and a click writes the type id into UIRaidModeManager and
 * advances its panel. OnEnable refreshes the guerrilla label from the first stored quest row when
 * rows exist. OnBlinkAsync matches UniRx's Observable.FromCoroutine shape: it fades GuerrillaLabel
 * from a start to an end color over 0.2 seconds of real time, then emits one Unit and completes.
 * OnDestroy releases the recorded asset bundle path.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine.UI;
using Time = UnityEngine.Time;

public partial class RaidMiddlePrefabController : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject LoadingImages;
    public Image BannerImage;
    public Text QuestLabel;
    public Text GuerrillaLabel;
    public Button CurrentButton;
    private int _typeId; //タイプId
    private AssetBundleStruct _assetBundleStruct;
    private RaidQuestMasterDto[] _dtos;
    private IDisposable _disposable;

    /// <summary>
    /// Both colors are the same yellow and only alpha rises from 0.2 to 1, so each blink is a
    /// fade-in.
    /// </summary>
    private readonly UnityEngine.Color _startColor = new UnityEngine.Color(1, 1, 0, 0.2f);
    private readonly UnityEngine.Color _endColor = new UnityEngine.Color(1, 1, 0, 1);

    private void Awake()
    {
        this.LoadingImages.SetActive(false);
        this.CurrentButton.OnClickResistOverlapAction(() =>
        {
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.TypeId = _typeId;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoNextPanel();
        }, 2f);
    }

    public void PrefabDestroy() =>
        UnityEngine.Object.Destroy(gameObject);

    private void OnEnable()
    {
        if (_dtos == null)
            return;

        // FirstOrDefault yields null for an empty array, so an empty row list skips the label
        // update.
        RaidQuestMasterDto dto = this._dtos.FirstOrDefault();

        if (dto == null)
            return;

        this.SetGuerrillaLabel(dto);
    }

    private IEnumerator OnBlinkAsync(IObserver<Unit> observer, CancellationToken cancel, UnityEngine.Color startColor, UnityEngine.Color endColor)
    {
        // realtimeSinceStartup ignores Time.timeScale, so the fade keeps running even when game
        // time is scaled or paused.
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;

        //透過
        this.SetBlinkTextColor(startColor);

        while (currentTime < startTime + 0.2f)
        {
            if (cancel.IsCancellationRequested)
                yield break;

            try
            {
                // Example: 0.1 seconds after the start the percentage is 0.5, halfway between the
                // two colors.
                var percentage = (currentTime - startTime) / 0.2f;
                this.GuerrillaLabel.color = UnityEngine.Color.Lerp(startColor, endColor, percentage);

                // Adding the difference sets currentTime to the current real time for the next
                // loop test.
                currentTime += Time.realtimeSinceStartup - currentTime;
            }
            catch (Exception ex)
            {
                // On an exception the label goes back to the start color and the exception is
                // forwarded to the observer.
                if (GuerrillaLabel)
                    GuerrillaLabel.color = startColor;

                observer.OnError(ex);
            }

            yield return null;
        }

        // The loop's last percentage is below 1, so the exact end color is applied once the time
        // has elapsed.
        this.SetBlinkTextColor(endColor);

        // A cancelled run leaves through yield break and never reaches OnNext or OnCompleted.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    private void SetBlinkTextColor(UnityEngine.Color color)
    {
        if (!this.GuerrillaLabel)
            return;

        this.GuerrillaLabel.color = color;
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
