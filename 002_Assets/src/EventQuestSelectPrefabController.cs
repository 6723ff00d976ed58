/*
 * Fills one event stage banner card with its banner image, name and, for stages ending within
 * about a month, the time left. SetData serves selectable list cards and wires the button to
 * QuestSelectManager.OnSelectEventStage. SetAreaTitle reuses the same card as a header that cannot
 * be clicked. Both choose the banner source from the quest type of the stage's first quest.
 * SetBannerIcon loads the banner asynchronously and keeps the asset bundle handle so OnDestroy can
 * unload it.
 */
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class EventQuestSelectPrefabController : MonoBehaviour
{
    public GameObject LoadingImages;
    public Button SelfButton;
    public Image BannerIcon;
    public Text Title;
    public Text State;

    private AssetBundleStruct _assetBundleStruct;

    public void SetData(EventStageMasterDto eventStageMaster, bool isBanner = false)
    {
        var questSelectManager = SingletonMonoBehaviour<QuestSelectManager>.Instance;
        SelfButton.OnClickResistOverlapAction(() =>
        {
            // A banner card first has quest select load event quests, then selects the stage with
            // the extra true flag once loading is done; a list card selects the stage at once.
            if (isBanner)
            {
                SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.OnLoadQuest(QuestType.イベント,
                    () => { questSelectManager.OnSelectEventStage(this, eventStageMaster, true); });
            }
            else
            {
                questSelectManager.OnSelectEventStage(this, eventStageMaster);
            }
        });

        // First() throws on a stage without quests, so every stage passed here needs at least one.
        var firstMasters = eventStageMaster.EventQuestMasterDtos.First().QuestType;
        SetBannerIcon(firstMasters, eventStageMaster.BannerId);
        Title.text = eventStageMaster.Name;
        var nowDate = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        var span = eventStageMaster.EndDate - nowDate;

        // TimeSpan.Days counts whole days. A span of 30 days 23 hours still shows text, while 31
        // days or more returns early and leaves State as it was.
        if (span.Days > 30)
        {
            return;
        }

        var str = span.ToRemainingTimeString();

        // An empty remaining-time string clears State rather than showing the "あと" prefix on its
        // own.
        State.text = !string.IsNullOrEmpty(str) ? "あと" + str : string.Empty;
    }

    public void SetAreaTitle(EventStageMasterDto eventStageMaster)
    {
        // Header use: the card shows the stage but cannot be tapped.
        SelfButton.interactable = false;

        var firstMasters = eventStageMaster.EventQuestMasterDtos.First().QuestType;
        SetBannerIcon(firstMasters, eventStageMaster.BannerId);
        Title.text = eventStageMaster.Name;
    }

    /// <summary>
    /// Sanctuary stages take their banner from the sanctuary banners, every other type from the
    /// event banners.
    /// </summary>
    private void SetBannerIcon(QuestType questType, int bannerId)
    {
        LoadingImages.SetActive(true);
        var banner = questType == QuestType.聖域
            ? AssetBundlePath.GetSanctuaryQuestBannerObservable(bannerId, out _assetBundleStruct)
            : AssetBundlePath.GetEventQuestBannerObservable(bannerId, out _assetBundleStruct);
        banner.Subscribe(x =>
            {
                // Skips the result if the Image was destroyed before the sprite arrived. On error
                // only the image is hidden, and LoadingImages stays shown. AddTo(this) ends the
                // subscription when this object is destroyed.
                if (!BannerIcon) return;
                LoadingImages.SetActive(false);
                BannerIcon.sprite = x;
                BannerIcon.enabled = true;
            }, ex => { BannerIcon.enabled = false; })
            .AddTo(this);
    }

    void OnDestroy()
    {
        // Each SetBannerIcon call overwrites _assetBundleStruct, so only the bundle from the
        // latest call is unloaded here.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
