using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Assets.Scripts.Repositories;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Burst.Shared.Dto.News;

/// <summary>
/// Detail view for one news item; the asset bundle it records is unloaded when this object is
/// destroyed.
/// </summary>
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

    private void OnDestroy()
    {
        // Releases the bundle path recorded for this view, so the bundle does not stay loaded
        // after the detail view is gone.
        AssetBundleManager.UnloadAssetBundle(_assetBundleStruct.AssetBundlePath);
    }
}
