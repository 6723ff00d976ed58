/*
 * Shows one sanctuary choice and sends an entry for it. Set stores the master and deadline, then
 * fills the name, the selection mark, the type icon and the background. OnClick asks for
 * confirmation only when a master is set. Entry then posts the entry with the loading indicator
 * shown around the request, and goes through ApiUtil, with Entry as the retry, when the request
 * fails.
 */
using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.GvG;
using UniRx;
using static Burst.Shared.Common.AppCode;

public partial class GvGSanctuarySelectPrefabController
{
    /// <summary>
    /// 聖域の表示。master が無い聖域は名前だけを出す。entrySanctuaryEndDate はエントリー完了の案内に出す締切
    /// </summary>
    public void Set(GvGSanctuaryType sanctuaryType, GvGFirstStageMasterDto master, bool isSelected, DateTimeOffset? entrySanctuaryEndDate = null)
    {
        _master = master;
        _entrySanctuaryEndDate = entrySanctuaryEndDate;

        SanctuaryText.text = master != null ? master.Name : sanctuaryType.ToString();
        SelectedIcon.gameObject.SetActive(isSelected);
        // The icons are ordered by sanctuary type, 1 (光) first.
        SanctuaryIcon.sprite = SanctuaryIcons[(int)sanctuaryType - 1];

        // Background load errors are ignored. The sprite is set only if the image still exists
        // when the load finishes.
        AssetBundlePath.GetGvGSanctuaryBackgroundObservable(sanctuaryType, out _assetBundleStruct)
            .Subscribe(x =>
            {
                if (!BackGroundImage) return;
                BackGroundImage.sprite = x;
            }, ex => { })
            .AddTo(this);
    }

    /// <summary>
    /// この聖域に次回の聖戦のエントリーをする
    /// </summary>
    private void OnClick()
    {
        // A sanctuary shown from its type alone has no master and cannot be entered.
        if (_master == null)
        {
            return;
        }

        NoticeManager.Instance.CreateNoticeShort("エントリー確認",
            string.Join(Environment.NewLine, $"<color=yellow>{_master.Name}</color>に", "エントリーしますか？"),
            "OK", Entry,
            "キャンセル", null);
    }

    private void Entry()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        var parameter = new GvGEntryParameter
        {
            GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
            SanctuaryType = (int)_master.SanctuaryType
        };
        // On success, EndLoading runs as the completion handler. On error, completion is not
        // raised, so the error branch calls EndLoading itself before the retry prompt.
        ObservableAPI.PostApiAsync("api/GvGTopApi/Entry", parameter)
            .Subscribe(
                _ => OnSuccessEntry(),
                ex =>
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    ApiUtil.OnFail(ex, Entry);
                },
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading);
    }
}
