/*
 * Drives one row of the news list. It shows the normal or banner layout by item type, loads the
 * banner image from an asset bundle, and renders the date with a coloured read or unread tag.
 * Tapping an unread item posts the read call first; only when that succeeds does the row mark
 * itself read, remove the id from UINewsManager.UnreadNewsIds and open the detail. A read item
 * opens its detail directly. The item passed to Set is kept and changed in place, so its IsRead
 * flag is what later taps check.
 */
using System;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Burst.Shared.Dto.News;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;

public class UINewsPrefabController : MonoBehaviour
{
    public Button Button;
    public GameObject NormalPanel;
    public Text NormalCategoryText;
    public Text NormalDateText;
    public Text NormalTitleText;
    public Text NormalDescriptionText;
    public GameObject BannerPanel;
    public Text BannerCategoryText;
    public Text BannerDateText;
    public Image BannerImage;

    /// <summary>
    /// SetIsRead writes IsRead on this object, so Set must run before OnClick or SetIsRead.
    /// </summary>
    private NewsDto _newsDto;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// Fills the row in the layout its type names; a tap marks the item read and opens its detail.
    /// </summary>
    public void Set(NewsDto data)
    {
        _newsDto = data;
        SwitchPanel(data.PrefabType);
        if (data.PrefabType == AppCode.NewsPrefabType.Normal)
        {
            NormalCategoryText.text = data.Category.ToString();
            NormalTitleText.text = data.Title;
            NormalDescriptionText.text = data.Description;
        }
        else
        {
            BannerCategoryText.text = data.Category.ToString();
            // The image stays hidden until the sprite arrives; if the load fails, it stays hidden.
            BannerImage.enabled = false;
            AssetBundlePath.GetNewsBannerObservable(data.Id, out _assetBundleStruct)
                .Subscribe(sprite =>
                {
                    BannerImage.sprite = sprite;
                    BannerImage.enabled = true;
                }, ex => { });
        }
        // The date text is set here rather than in the branches above because its tag depends on
        // the read state.
        SetIsRead(data.IsRead);
        Button.OnClickResistOverlapAction(OnClick, 2f);
    }

    private void OnClick()
    {
        if (_newsDto.IsRead)
        {
            SingletonMonoBehaviour<UINewsManager>.Instance.ShowDetail(_newsDto);
            return;
        }

        // If the post fails, the retry runs OnClick again, which checks IsRead once more.
        ObservableAPI.PostApiAsync("api/NewsApi/Read", new NewsParameter { Id = _newsDto.Id })
            .Subscribe(_ =>
            {
                SetIsRead(true);
                SingletonMonoBehaviour<UINewsManager>.Instance.UnreadNewsIds.Remove(_newsDto.Id);
                SingletonMonoBehaviour<UINewsManager>.Instance.ShowDetail(_newsDto);
            }, ex => ApiUtil.OnFail(ex, OnClick));
    }

    public void SetIsRead(bool isRead)
    {
        _newsDto.IsRead = isRead;

        if (_newsDto.PrefabType == AppCode.NewsPrefabType.Normal)
        {
            NormalDateText.text = GetDateString((DateTimeOffset) _newsDto.StartDate, _newsDto.IsRead);
        }
        else
        {
            BannerDateText.text = GetDateString((DateTimeOffset) _newsDto.StartDate, _newsDto.IsRead);
        }
    }

    private static String GetDateString(DateTimeOffset date, bool isRead)
    {
        // Uses rich-text colour tags: an unread item gets its date followed by a yellow 未読 tag,
        // and a read item gets a white 既読 tag.
        var stateText = isRead ? "<color=white>(既読)</color>" : "<color=yellow>(未読)</color>";
        return date.ToString("yyyy 年 MM 月 dd 日 HH:mm 配信 ") + stateText;
    }

    private void SwitchPanel(AppCode.NewsPrefabType prefabType)
    {
        // Any other type leaves both panels as they were.
        switch (prefabType)
        {
            case AppCode.NewsPrefabType.Normal:
                NormalPanel.SetActive(true);
                BannerPanel.SetActive(false);
                break;
            case AppCode.NewsPrefabType.Banner:
                NormalPanel.SetActive(false);
                BannerPanel.SetActive(true);
                break;
        }
    }

    private void OnDestroy()
    {
        // Releases the bundle recorded by the latest banner load in Set.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
