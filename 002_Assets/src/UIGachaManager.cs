/*
 * Runs the gacha top screen for the gacha type kept in GlobalObject. Awake sets the page title.
 * For diamond it disables the buy buttons and the detail button until loading ends, and an unknown
 * type falls back to diamond. Start fetches the gacha data. A successful fetch shows the panels
 * for the type, gives the master to the buy buttons and starts OnSuccess. OnSuccess loads the
 * detail prefab from an asset bundle and fills the pickup scroll view. When the pickups finish,
 * the buttons are enabled and the detail button is wired to switch between the main and detail
 * panels. A failed fetch is retried through ApiUtil.OnFail.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Gacha;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public partial class UIGachaManager : SingletonMonoBehaviour<UIGachaManager>
{
    /// <summary>
    /// Reads the global on every access, so the fallback written in Awake applies to all later
    /// reads.
    /// </summary>
    private static GachaType GachaType => GlobalObject.Instance.GachaType;
    public GachaMasterDto GachaMaster { get; private set; }

    public CanvasGroup MainCanvasCanvasGroup;
    public Button DiamondGacha1Button;
    public CanvasGroup DiamondGacha1CanvasGroup;
    public GameObject CurrentFriendPointPanel;
    public Text CurrentFriendPointText;

    public GameObject DiamondPanel;
    public GameObject FriendPointPanel;

    public GameObject ScrollView;
    private UIScrollViewController _uiScrollViewController;

    public GameObject MainPanel;
    public GameObject DetailPanel;
    public Button DetailButton;
    private GameObject _detail;

    public GameObject DotGroupPanel;
    public Font Font;

    public GameObject PickupPrefab;
    public GameObject LoadingImages;

    public UIGachaBuyFriendPointController[] FriendGachaBuyButtonControllers;
    public UIGachaBuyDiamondController[] GachaBuyButtonControllers;

    private void Awake()
    {
        _uiScrollViewController = ScrollView.GetComponent<UIScrollViewController>();
        switch (GachaType)
        {
            case GachaType.Diamond:

                GlobalNavigatorSettings.Instance.PageTitle = "ダイヤガチャ";
                // With ignoreParentGroups off, this group follows its parent canvas groups, such
                // as the main canvas.
                DiamondGacha1CanvasGroup.ignoreParentGroups = false;
                // The diamond buy buttons stay off until OnSuccess has finished the pickup images.
                GachaBuyButtonControllers.ForEach(x => x.Button.enabled = false);
                DetailButton.enabled = false;
                break;
            case GachaType.FriendPoint:
                GlobalNavigatorSettings.Instance.PageTitle = "フレンドガチャ";
                break;
            default:
                // An unknown type is rewritten to Diamond, so the request and the panel choice
                // below use Diamond.
                GlobalObject.Instance.GachaType = GachaType.Diamond;
                GlobalNavigatorSettings.Instance.PageTitle = "ダイヤガチャ";
                break;
        }
        base.Awake();
    }

    private void Start()
    {
        RequestApi();
    }

    /// <summary>
    /// The buy buttons get the master of the gacha shown: diamond buttons take it as is, the
    /// friend point buttons are a single draw and a multi draw, in that order.
    /// </summary>
    private void RequestApi()
    {
        // The gacha type is sent as its integer value in the query string.
        ObservableAPI.GetApiAsync<GachaDto>(string.Format("api/GachaApi/Get?GachaType={0}", (int)GachaType))
            .Subscribe(data =>
            {
                // Null data skips all panel and button setup, and OnSuccess stops on null as well.
                if (data != null)
                {
                    GachaMaster = data.GachaMaster;
                    DiamondPanel.SetActive(GachaType == GachaType.Diamond);
                    FriendPointPanel.SetActive(GachaType == GachaType.FriendPoint);
                    CurrentFriendPointPanel.SetActive(GachaType == GachaType.FriendPoint);
                    CurrentFriendPointText.text = GlobalObject.Instance.UserInfo.GachaPoint.ToString();
                    GachaBuyButtonControllers.ForEach(x => x.GachaMaster = data.GachaMaster);
                    if (GachaType == GachaType.FriendPoint)
                    {
                        FriendGachaBuyButtonControllers[0].Set(data.GachaMaster);
                        FriendGachaBuyButtonControllers[1].SetMulti(data.GachaMaster);
                    }
                }
                StartCoroutine(OnSuccess(data));
            }, ex => ApiUtil.OnFail(ex, RequestApi));
    }

    private IEnumerator OnSuccess(GachaDto data)
    {
        var gacha = data;
        if (gacha == null)
        {
            yield break;
        }

        // The detail loads alongside the pickups and is not awaited here.
        StartCoroutine(LoadDetail(gacha.DetailAssetBundleName));
        // Waits for every pickup entry. Errors are swallowed, so the code after this still runs
        // when some entries fail.
        yield return Observable.StartAsCoroutine(
            gacha.ImageIds.Select(x => _uiScrollViewController.AddData(PickupPrefab, x, SetDataToScrollView)).WhenAll(),
            _ => { },
            ex => { });

        // This turns the buttons back on even if some pickup loads failed.
        GachaBuyButtonControllers.ForEach(x => x.Button.enabled = true);
        DetailButton.enabled = true;

        DetailButton.OnClickResistOverlapAction(() =>
        {
            StartCoroutine(Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                new GameObject[]{ MainPanel }
                , new GameObject[]{ DetailPanel }
                , "ガチャ詳細"
                , string.Empty
                , () =>
                {
                    // The detail view's back callback reverses the switch. Once the main panel is
                    // back, the scroll view is reset if it has entries and made active.
                    StartCoroutine(Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                        new GameObject[] { DetailPanel }
                        , new GameObject[] { MainPanel }
                        , "ダイヤガチャ"
                        , string.Empty
                        , () =>
                        {
                            // ResetPosition runs only when the scroll view has content.
                            if (_uiScrollViewController.ContentCount != 0)
                            {
                                _uiScrollViewController.ResetPosition();
                            }
                            _uiScrollViewController.SetActiveScrollView(true);
                        }
                        ));
                }));
        });
    }

    private void SetDataToScrollView(GameObject targetObj, int imageId, int index)
    {
        // PickupPrefab must carry a UIGachaPickupPrefabController.
        var gacha = targetObj.GetComponent<UIGachaPickupPrefabController>();
        gacha.SetImage(GachaType, imageId);
    }

    private IEnumerator LoadDetail(string assetBundleName)
    {
        // Only one detail instance is made, and a second call returns at once.
        if (_detail != null)
        {
            yield break;
        }

        LoadingImages.SetActive(true);

        var assetBundleStruct = AssetBundlePath.GachaDetail(assetBundleName);
        yield return Observable.StartAsCoroutine(ObservableAssetBundle
            .LoadAssetBundleAsync<GameObject>(assetBundleStruct)
            .Where(prefab => prefab && DetailPanel)
            , prefab =>
            {
                if (prefab == null)
                {
                    return;
                }

                _detail = Instantiate(prefab);
                _detail.transform.SetParent(DetailPanel.transform, false);
                // Placed as first sibling, so it draws behind the other children of DetailPanel.
                _detail.transform.SetAsFirstSibling();

                // Every Text in the detail prefab is given this screen's Font.
                _detail.GetComponentsInChildren<Text>().ForEach(x => x.font = Font);

                var canvasGroup = _detail.GetOrAddComponent<CanvasGroup>();
                canvasGroup.Show();

                LoadingImages.SetActive(false);

                StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(canvasGroup));
            });

        // The bundle is unloaded once loading has finished, whether or not a prefab arrived.
        AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath);
    }
}
