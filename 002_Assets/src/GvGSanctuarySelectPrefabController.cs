/*
 * Backs one sanctuary choice button. Start wires the button's click to OnClick, and
 * SetButtonInteractable lets callers turn the button on or off. OnSuccessEntry shows the
 * entry-complete notice, built from _master's name and the optional change deadline. Closing that
 * notice reloads GvGTopScene after clearing the top manager's IsChangeBgmWhenDestroy flag, when
 * such a manager exists.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GvG;
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class GvGSanctuarySelectPrefabController : MonoBehaviour
{
    public Button CurrentButton;

    public Image SelectedIcon;

    public Text SanctuaryText;

    public Image SanctuaryIcon;

    public Image BackGroundImage;

    public Sprite[] SanctuaryIcons;

    private GvGFirstStageMasterDto _master;

    private DateTimeOffset? _entrySanctuaryEndDate;

    private AssetBundleStruct _assetBundleStruct;

    private void Start()
    {
        CurrentButton.OnClickResistOverlapAction(OnClick, 2f);
    }

    public void SetButtonInteractable(bool isEnabled)
    {
        CurrentButton.interactable = isEnabled;
    }
    
    private void OnSuccessEntry()
    {
        // Formats the deadline as a zero-padded month and day with 24-hour time. With no deadline,
        // the last notice line keeps only its fixed suffix.
        var endDateText = _entrySanctuaryEndDate?.ToString("MM月dd日 HH:mm") ?? string.Empty;

        // _master must already be set, because a null master throws here.
        var text = string.Join(Environment.NewLine, "次回の聖戦で", $"<color=yellow>{_master.Name}</color>に", "参戦するように設定しました。", $"{endDateText} まで変更可能です。");

        NoticeManager.Instance.CreateNoticeShort("エントリー完了",
            text,
            "OK",
            () =>
            {
                if (SingletonMonoBehaviour<UIGvGTopManager>.Instance)
                    SingletonMonoBehaviour<UIGvGTopManager>.Instance.IsChangeBgmWhenDestroy = false;

                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
            });
    }

    private void OnDestroy()
    {
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath, false);
    }
}
