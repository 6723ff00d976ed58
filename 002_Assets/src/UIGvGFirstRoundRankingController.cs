/*
 * Shows the preliminary-round team ranking for one sanctuary, with three menu buttons that switch
 * between the top of the list, the area around the passing line, and the area around the player's
 * own team. A fixed set of ranking rows is created once in Awake and reused for every request.
 * Each request, from BeforeFadeInAction or a button, goes through RequestApi: the buttons are
 * locked, ApiController.OnLoadRanking is called, and its callback starts OnSuccess. OnSuccess
 * hides the list, fills the rows from ApiController.TeamRankingDtos, scrolls to the chosen entry,
 * fades the list back in and unlocks the buttons.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;

/// <summary>
/// 予選ランキング画面
/// </summary>
public class UIGvGFirstRoundRankingController : UIAbstractGvGTopController
{
    //--------------
    // Private Field
    //--------------
    private const int RankingViewCount = 10;

    //--------------------
    // Field visible in UI
    //--------------------
    public UIScrollViewController UIScrollViewController;

    /// <summary>
    /// Parent of the pooled ranking rows; its RectTransform height is also used as the full content
    /// height when the scroll position is computed.
    /// </summary>
    public GameObject ScrollViewContent;

    /// <summary>
    /// Indexed by the integer value of GvGFirstRankingType: SetMenuButton highlights the button
    /// whose index equals the requested ranking type, and index 2 is the own-team button that
    /// SetButtonInteractable treats on its own.
    /// </summary>
    public Button[] MenuButtons;

    public Sprite OffImage;

    public Sprite OnImage;

    public GameObject EmptyText;

    public GameObject GvGTeamRankingPrefab;

    public GvGSanctuaryType CurrentSanctuaryType;

    //--------------------
    // Private Field
    //--------------------
    private CanvasGroup _scrollViewCanvasGroup;

    /// <summary>
    /// Pool of exactly RankingViewCount rows, filled in Awake; SetScrollItems only toggles and
    /// refills these rows, so at most ten ranking entries are ever shown.
    /// </summary>
    private readonly System.Collections.Generic.List<GvGTeamRankingPrefabController> _prefabControllers = new System.Collections.Generic.List<GvGTeamRankingPrefabController>();

    //--------
    // Unity操作 
    //--------
    /// <summary>
    /// 表示用プレハブ生成
    /// </summary>
    private void Awake()
    {
        // Rows are created once here and never destroyed, so later requests cost no instantiation.
        for (var i = 0; i < RankingViewCount; i++)
        {
            var obj = Instantiate(GvGTeamRankingPrefab);
            obj.SetActive(true);
            obj.transform.SetParent(ScrollViewContent.transform, false);
            var controller = obj.GetComponent<GvGTeamRankingPrefabController>();
            _prefabControllers.Add(controller);
        }
            
        // Cached so OnEnable can hide the list before any data has arrived.
        this._scrollViewCanvasGroup = this.UIScrollViewController.GetComponent<CanvasGroup>();
    }

    void Start()
    {
        // Each button re-requests its ranking for the current sanctuary and game id.
        this.MenuButtons[0].OnClickResistOverlapAction(() =>
        {
            this.RequestApi(UIGvGTopManager.Instance.TopDto.GvGMasterDto.Id, (int)GvGFirstRankingType.TOP, (int)CurrentSanctuaryType);
        }, 2);
        this.MenuButtons[1].OnClickResistOverlapAction(() =>
        {
            this.RequestApi(UIGvGTopManager.Instance.TopDto.GvGMasterDto.Id, (int)GvGFirstRankingType.通過ライン付近, (int)CurrentSanctuaryType);
        }, 2);
        this.MenuButtons[2].OnClickResistOverlapAction(() =>
        {
            this.RequestApi(UIGvGTopManager.Instance.TopDto.GvGMasterDto.Id, (int)GvGFirstRankingType.自分のチーム付近, (int)CurrentSanctuaryType);
        }, 2);
    }

    private void OnEnable()
    {
        // The list stays invisible until OnSuccess fades it in after the first load, so stale rows
        // from an earlier visit are not seen.
        this._scrollViewCanvasGroup.alpha = 0f;
        this.EmptyText.SetActive(false);
        SetMenuButton(0);
    }

    //----------
    // Public 
    //----------
    /// <summary>
    /// ヘッダータイトル
    /// </summary>
    public override string Title
    {
        get
        {
            // Formatting the enum writes the sanctuary type's name into the header.
            return string.Format("{0}　予選状況", CurrentSanctuaryType);
        }
    }

    /// <summary>
    /// ヘッダータイトル
    /// </summary>
    public override string SubTitle
    {
        get
        {

            // First throws if TopDto has no team info for CurrentSanctuaryType, so that entry must
            // exist before the header is read.
            return string.Format("{0}位以上＋{1}pt以上で予選通過"
                , UIGvGTopManager.Instance.TopDto.GvGTeamInfoDtos.First(x => x.SanctuaryType == CurrentSanctuaryType).PassedTeamCountInFirstRound
                , UIGvGTopManager.Instance.TopDto.GvGMasterDto.NeedMinHolyPointToSecondRound);
        }
    }

    /// <summary>
    /// 次へ進むパネルはない
    /// </summary>
    public override UIAbstractGvGTopController NextController
    {
        get { return null; }
    }

    /// <summary>
    /// 前のパネル
    /// </summary>
    public override UIAbstractGvGTopController PreviousController
    {
        get
        {
            return UIGvGTopManager.Instance.MenuSanctuarySituationController;
        }
    }

    /// <summary>
    /// 戻るボタンアクション
    /// </summary>
    public override UnityAction BackButtonAction
    {
        get { return () => { UIGvGTopManager.Instance.OnGoBackPanel(this); }; }
    }

    /// <summary>
    /// 表示前アクション
    /// </summary>
    public override UnityAction BeforeFadeInAction
    {
        get
        {
            return () =>
            {
                // Every time the panel is about to fade in, it loads the TOP ranking, matching the
                // first button that OnEnable highlights.
                this.RequestApi(UIGvGTopManager.Instance.TopDto.GvGMasterDto.Id, (int) GvGFirstRankingType.TOP, (int)CurrentSanctuaryType);
            };
        }
    }

    /// <summary>
    /// メニューボタンの選択状態を切り替える
    /// </summary>
    private void SetMenuButton(int menuTypeInt)
    {
        for (var i = 0; i < this.MenuButtons.Length; i++)
        {
            var isSelected = i == menuTypeInt;
            // The selected button gets OnImage with black text and the others get OffImage with
            // yellow text.
            this.MenuButtons[i].GetComponent<Image>().sprite = isSelected ? this.OnImage : this.OffImage;
            this.MenuButtons[i].GetComponentInChildren<Text>().color = isSelected ? Color.black : Color.yellow;
        }
    }

    /// <summary>
    /// An empty result hides the scroll view and shows EmptyText instead. Otherwise row i shows
    /// datas[i] for i below both the data length and RankingViewCount, and extra rows are hidden.
    /// With 4 entries, rows 0–3 are filled and rows 4–9 are deactivated. The coroutine yields one
    /// frame per row.
    /// </summary>
    public IEnumerator SetScrollItems(GvGFirstRankingType rankingType, TeamRankingDto[] datas)
    {
        if (datas.Any() == false)
        {
            this.UIScrollViewController.gameObject.SetActive(false);
            this.EmptyText.SetActive(true);
            yield break;
        }

        this.UIScrollViewController.gameObject.SetActive(true);
        this.EmptyText.SetActive(false);

        for (var i = 0; i < RankingViewCount; i++)
        {
            if (i < datas.Length)
            {
                _prefabControllers[i].gameObject.SetActive(true);
                _prefabControllers[i].Set(datas[i], true);
            }
            else
            {
                _prefabControllers[i].gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    private void SetButtonInteractable(bool isEnabled)
    {
        // ForEach here is an extension over the button array.
        this.MenuButtons.ForEach(x => x.interactable = isEnabled);

        // The own-team button's state comes only from whether the player's team is in the
        // sanctuary being shown; it overrides the isEnabled value set just above and is dimmed to
        // half opacity when unavailable.
        if (UIGvGTopManager.Instance.TopDto.TeamGvGDto.SanctuaryType == CurrentSanctuaryType)
        {
            this.MenuButtons[2].interactable = true;
            this.MenuButtons[2].gameObject.GetOrAddComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            this.MenuButtons[2].interactable = false;
            this.MenuButtons[2].gameObject.GetOrAddComponent<CanvasGroup>().alpha = 0.5f;
        }
    }

    /// <summary>
    /// Buttons stay locked from here until the end of OnSuccess, so a second request cannot start
    /// while a load and fade are in progress.
    /// </summary>
    public void RequestApi(int gvgId, int rankingType, int sanctuaryType)
    {
        this.SetButtonInteractable(false);
        this.SetMenuButton(rankingType);

        UIGvGTopManager.Instance.ApiController.OnLoadRanking(gvgId, rankingType, sanctuaryType, () =>
         {
             // Runs as a coroutine because OnSuccess waits for the fade-out and for row filling,
             // which takes several frames.
             StartCoroutine(this.OnSuccess(rankingType));
         });
    }

    public IEnumerator OnSuccess(int rankingType)
    {
        yield return StartCoroutine(GlobalNavigatorController.HideCanvasCoroutine(this.UIScrollViewController.GetComponent<CanvasGroup>()));
        yield return StartCoroutine(this.SetScrollItems((GvGFirstRankingType)rankingType, UIGvGTopManager.Instance.ApiController.TeamRankingDtos));
        // Loading is ended only after the rows are filled and before the list fades back in.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
        var scrollRect = this.UIScrollViewController.GetComponent<ScrollRect>();
        // The scroll target is set while the list is hidden, so the jump is not visible.
        scrollRect.verticalNormalizedPosition = this.GetScrollPosition(rankingType);
        yield return StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(this.UIScrollViewController.GetComponent<CanvasGroup>()));
        this.SetButtonInteractable(true);
    }

    /// <summary>
    /// Returns a ScrollRect verticalNormalizedPosition, where 1 is the top. The index of the target
    /// entry is the last passed team or the player's team. When the entry is missing, IndexOf gives
    /// -1 and the view stays at the top, like TOP and index 0. Content no taller than the view also
    /// stays at the top.
    /// </summary>
    private float GetScrollPosition(int rankingType)
    {
        int i;

        switch ((GvGFirstRankingType)rankingType)
        {
            case GvGFirstRankingType.TOP:
                i = 0;
                break;
            case GvGFirstRankingType.通過ライン付近:
                i = System.Array.IndexOf(UIGvGTopManager.Instance.ApiController.TeamRankingDtos, UIGvGTopManager.Instance.ApiController.TeamRankingDtos.LastOrDefault(x => x.IsPassed));
                break;
            case GvGFirstRankingType.自分のチーム付近:
                i = System.Array.IndexOf(UIGvGTopManager.Instance.ApiController.TeamRankingDtos, UIGvGTopManager.Instance.ApiController.TeamRankingDtos.FirstOrDefault(x => x.TeamId == UIGvGTopManager.Instance.TopDto.TeamGvGDto.TeamId));
                break;
            default:
                i = 0;
                break;
        }

        if (i <= 0)
        {
            return 1f;
        }

        float viewRect = this.UIScrollViewController.GetComponent<RectTransform>().sizeDelta.y;
        float allContentRect = this.ScrollViewContent.GetComponent<RectTransform>().sizeDelta.y;
        if (allContentRect <= viewRect) { return 1f; }
        // The entry's centre is taken as a fraction of the list, shifted up by half a viewport,
        // and rescaled by the scrollable range. With i=20, 50 entries, view 400 and content 2000:
        // (20.5/50)=0.41, minus 0.1 gives 0.31, divided by 0.8 gives 0.3875, and the result is
        // 0.6125.
        var orgBaseRatio = ((float)i + 0.5f) / UIGvGTopManager.Instance.ApiController.TeamRankingDtos.Length;
        var fixedBaseRatio = orgBaseRatio - 0.5f * viewRect / allContentRect;
        var sRatio = fixedBaseRatio / (1 - viewRect / allContentRect);
        // The clamp keeps entries near either end from giving positions outside 0–1.
        var ret = Mathf.Clamp(1 - sRatio, 0f, 1f);
        return ret;
    }
}
