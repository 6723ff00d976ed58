/*
 * Fills a raid quest group button from the first DTO of the group: its name, interactability,
 * bonus label and banner. The banner comes from the king or knight bundle for the DTO's country.
 * SetGuerrillaLabel shows the bonus description, the remaining time and a repeating blink until
 * the bonus ends, and hides the label otherwise.
 */
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;
using UniRx;

public partial class RaidMiddlePrefabController
{
    /// <summary>
    /// 同じタイプのクエストをまとめたボタン。バナーはタイプ（王・王剣）と国で決まる
    /// </summary>
    public void SetMiddleData(RaidQuestMasterDto[] dtos, bool isInteractable)
    {
        _dtos = dtos;
        // First throws on an empty array, so dtos needs at least one entry.
        var dto = dtos.First();
        _typeId = dto.TypeId;
        QuestLabel.text = dto.Name;
        CurrentButton.interactable = isInteractable;
        SetGuerrillaLabel(dto);

        LoadingImages.SetActive(true);
        // Every TypeId other than the king type uses the knight banner.
        var banner = dto.TypeId == (int)RaidQuestType.王
            ? AssetBundlePath.GetRaidQuestBannerKingObservable((int)dto.CountryId, out _assetBundleStruct)
            : AssetBundlePath.GetRaidQuestBannerKnightObservable((int)dto.CountryId, out _assetBundleStruct);
        banner.Subscribe(sprite =>
        {
            if (BannerImage) BannerImage.sprite = sprite;
            if (LoadingImages) LoadingImages.SetActive(false);
        }, ex =>
        {
            // The loading indicator is hidden on failure as well, so it does not stay up when the
            // banner is missing.
            if (LoadingImages) LoadingImages.SetActive(false);
        });
    }

    /// <summary>
    /// 開催中のボーナス（ゲリラ）は説明と残り時間を点滅させて出し、無ければ隠す
    /// </summary>
    private void SetGuerrillaLabel(RaidQuestMasterDto dto)
    {
        // Any earlier blink is disposed first, so reusing the button does not stack blinks.
        if (_disposable != null) _disposable.Dispose();

        var bonusRate = dto.QuestBonusRateMaster;
        var now = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        if (bonusRate == null || bonusRate.EndDate <= now)
        {
            GuerrillaLabel.gameObject.SetActive(false);
            return;
        }

        GuerrillaLabel.gameObject.SetActive(true);
        // The remaining time is computed once here and is not refreshed while the label blinks.
        GuerrillaLabel.text = string.Format("{0} あと{1}", bonusRate.Description, (bonusRate.EndDate - now).ToRemainingTimeString());
        _disposable = Observable.FromCoroutine<Unit>((observer, cancel) => OnBlinkAsync(observer, cancel, _startColor, _endColor))
            .RepeatSafe()
            .Subscribe(_ => { }, ex => { })
            .AddTo(this);
    }
}
