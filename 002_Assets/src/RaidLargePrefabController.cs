/*
 * Shows one stage banner in the raid menu. SetLargeData labels the banner from the first quest row
 * and enables the button only when at least one row is displayable; otherwise it shows the unlock
 * requirement. The country banner sprite loads asynchronously behind a loading indicator, and
 * OnDestroy releases the asset bundle path recorded for that load. A click writes the stored stage
 * id into the UIRaidModeManager singleton and advances its panel.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine.UI;

public class RaidLargePrefabController : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject AlertPanel;
    public UnityEngine.GameObject LoadingImages;
    public Image BannerImage;
    public Text QuestLabel;
    public Text StateLabel;
    public Text AlertLabel;
    public Button CurrentButton;
    private int _stageId; //ステージ
    private AssetBundleStruct _assetBundleStruct;

    private void Awake()
    {
        this.LoadingImages.SetActive(false);
        // The handler is registered once here and reads _stageId only at click time, so it picks
        // up whatever SetLargeData stored later.
        this.CurrentButton.OnClickResistOverlapAction(this.OnClick, 2f);
    }

    /// <summary>
    /// ステージ（国）ごとのバナー。どのクエストも未開放なら開放条件を出して押せなくする
    /// </summary>
    public void SetLargeData(RaidQuestMasterDto[] dtos)
    {
        // dtos needs at least one element, because an empty array throws here; the name and unlock
        // text come from the first row only.
        var dto = dtos[0];
        _stageId = dto.StageId;
        QuestLabel.text = dto.Name;

        // Example: rows with IsDisplay false, true, false give isOpen true, so the button is
        // enabled and the alert text is cleared.
        var isOpen = System.Array.Exists(dtos, x => x.IsDisplay);
        CurrentButton.interactable = isOpen;
        AlertPanel.SetActive(!isOpen);
        AlertLabel.text = isOpen ? string.Empty : string.Format("{0}{1}「{2}」{1}クリアで開放", dto.NeedStageName, System.Environment.NewLine, dto.NeedAreaName);

        LoadingImages.SetActive(true);
        // The out argument fills _assetBundleStruct before Subscribe runs, so OnDestroy has a path
        // to unload even if the sprite never arrives.
        AssetBundlePath.GetRaidQuestBannerCountryObservable((int)dto.CountryId, out _assetBundleStruct)
            .Subscribe(sprite =>
            {
                // Unity's null test also catches components destroyed before the sprite arrives.
                if (BannerImage) BannerImage.sprite = sprite;
                if (LoadingImages) LoadingImages.SetActive(false);
            }, ex =>
            {
                if (LoadingImages) LoadingImages.SetActive(false);
            });
    }

    public void OnClick()
    {
        // The stage id is assigned before OnGoNextPanel, so the manager already holds it when the
        // panel changes.
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.StageId = _stageId;
        Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoNextPanel();
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
