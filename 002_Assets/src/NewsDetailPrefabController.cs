/*
 * Fills the detail view from one news item, showing either a plain text layout or a banner layout.
 * For banner items it loads the banner sprite from an asset bundle and, when the item names a
 * scene, makes a banner tap load that scene. The asset bundle record from the banner load is kept
 * so the bundle can be unloaded when this object is destroyed.
 */
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Burst.Shared.Dto.News;

public class NewsDetailPrefabController : MonoBehaviour
{
    public GameObject NormalPanel;
    public GameObject BannerPanel;
    public Text CategoryText;
    public Text DateText;
    public Text TitleText;
    public Text DescriptionText;
    public Button Banner;
    public Text BodyText;

    private AssetBundleStruct _assetBundleStruct;

    /// <summary>
    /// A banner item shows its banner, which opens the scene the item names when there is one.
    /// </summary>
    public void Set(NewsDto data)
    {
        var isBanner = data.PrefabType == Burst.Shared.Common.AppCode.NewsPrefabType.Banner;
        NormalPanel.SetActive(!isBanner);
        BannerPanel.SetActive(isBanner);
        CategoryText.text = data.Category.ToString();
        DateText.text = data.StartDate.ToString("yyyy 年 MM 月 dd 日 HH:mm 配信");
        TitleText.text = data.Title;
        DescriptionText.text = data.Description;
        BodyText.text = data.Body;

        // Listeners are cleared before the type check, so a view reused for a normal item after a
        // banner item drops the earlier scene-loading handler.
        Banner.onClick.RemoveAllListeners();
        if (!isBanner)
        {
            return;
        }

        var image = Banner.GetComponent<Image>();
        // Load errors are swallowed, so the image keeps whatever sprite it already had.
        AssetBundlePath.GetNewsBannerObservable(data.Id, out _assetBundleStruct)
            .Subscribe(sprite => image.sprite = sprite, ex => { });
        if (!string.IsNullOrEmpty(data.SceneName))
        {
            Banner.onClick.AddListener(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(data.SceneName));
        }
    }

    private void OnDestroy()
    {
        // Releases the bundle recorded by the latest banner load in Set.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
