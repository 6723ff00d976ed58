/*
 * Shows the second-round ranking list for one sanctuary. Awake builds a fixed pool of row
 * instances once. When the panel is about to fade in, BeforeFadeInAction calls RequestApi with the
 * current GvG id and sanctuary type. The API success callback runs OnSuccess, which fills the rows
 * through SetScrollItems, ends the global loading indicator and fades the list in. OnDisable hides
 * the list again through its CanvasGroup, so each showing starts from alpha 0.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;

public class UIGvGSecondRoundRankingController : UIAbstractGvGTopController
{
    /// <summary>
    /// Fixed row count built in Awake; extra entries are never displayed, e.g. 15 ranking entries
    /// show only the first 10.
    /// </summary>
    private const int RankingViewCount = 10;
    public UIScrollViewController UIScrollViewController;
    public GameObject Content;
    public GameObject EmptyText;
    public GameObject GvGSecondRoundRankingPrefab;
    public GvGSanctuaryType CurrentSanctuaryType;
    /// <summary>
    /// Row controllers kept in ranking order, filled once in Awake and reused on every refresh
    /// instead of re-instantiating.
    /// </summary>
    private readonly System.Collections.Generic.List<GvGSecondRoundRankingPrefabController> _prefabControllers =  new System.Collections.Generic.List<GvGSecondRoundRankingPrefabController>();

    private CanvasGroup _scrollViewCanvasGroup;

    public override string Title
    {
        get
        {
            // The sanctuary enum value is formatted by its name into the header text.
            return string.Format("{0}　本戦戦況", CurrentSanctuaryType);
        }
    }

    public override string SubTitle
    {
        get
        {
            return string.Empty;
        }
    }

    public override UIAbstractGvGTopController NextController
    {
        get
        {
            return null;
        }
    }

    public override UIAbstractGvGTopController PreviousController
    {
        get
        {
            return SingletonMonoBehaviour<UIGvGTopManager>.Instance.MenuSanctuarySituationController;
        }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            return () => SingletonMonoBehaviour<UIGvGTopManager>.Instance.OnGoBackPanel(this);
        }
    }

    /// <summary>
    /// 戦況を表示するタイミングで表示する
    /// </summary>
    public override UnityEngine.Events.UnityAction BeforeFadeInAction
    {
        get
        {
            return () =>
            {
                // The sanctuary enum is sent to the API as its integer value.
                RequestApi(SingletonMonoBehaviour<UIGvGTopManager>.Instance.TopDto.GvGMasterDto.Id, (int)CurrentSanctuaryType);
            };
        }
    }

    private void Awake()
    {
        for (var i = 0; i < RankingViewCount; i++)
        {
            var target = Instantiate(GvGSecondRoundRankingPrefab);
            target.SetActive(true);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            target.transform.SetParent(Content.transform, false);
            var prefabController = target.GetComponent<GvGSecondRoundRankingPrefabController>();
            _prefabControllers.Add(prefabController);
        }

        // Cached here because OnDisable and OnSuccess both use it, so Awake must have run before
        // either is called.
        _scrollViewCanvasGroup = UIScrollViewController.GetComponent<CanvasGroup>();
    }

    private void OnDisable()
    {
        // Reset to transparent so the next OnSuccess fade starts from hidden.
        _scrollViewCanvasGroup.alpha = 0.0f;
        EmptyText.SetActive(false);
    }

    public IEnumerator SetScrollItems(SecondRoundRankingDto[] datas)
    {
        // With no entries the whole scroll view is hidden and the empty message shown; row
        // contents are left as they were.
        if (!datas.Any())
        {
            UIScrollViewController.gameObject.SetActive(false);
            EmptyText.SetActive(true);

            yield break;
        }

        UIScrollViewController.gameObject.SetActive(true);
        EmptyText.SetActive(false);

        // Fills one row per frame over all pooled rows, e.g. 3 entries set rows 0–2 and hide rows
        // 3–9, taking 10 frames.
        for (var i = 0; i < RankingViewCount; i++)
        {
            if (i < datas.Length)
            {
                _prefabControllers[i].gameObject.SetActive(true);
                _prefabControllers[i].Set(datas[i]);
            }
            else
            {
                _prefabControllers[i].gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    public void RequestApi(int gvgId, int sanctuaryType)
    {
        // The success callback starts OnSuccess as a coroutine on this component.
        SingletonMonoBehaviour<UIGvGTopManager>.Instance.ApiController.OnLoadSecondRoundRanking(gvgId, sanctuaryType, () => StartCoroutine(OnSuccess()));
    }

    public IEnumerator OnSuccess()
    {
        // Waits until every row is filled before ending loading, so the list never fades in
        // half-populated.
        yield return StartCoroutine(SetScrollItems(SingletonMonoBehaviour<UIGvGTopManager>.Instance.ApiController.SecondRoundRankingDtos));

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        yield return StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(_scrollViewCanvasGroup));
    }
}
