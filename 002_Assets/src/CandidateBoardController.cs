/*
 * Shows the team-recruitment screen's list of candidates who have applied, split into pages. Set
 * stores the candidate array and shows one of two panels: the paged candidate list, or the
 * player's own recruitment board when there are no candidates. ResetDisplay then recomputes the
 * page count and starts Display, which builds the rows for the current page through
 * UIScrollViewController and hands each row to SetDataToScrollView. MoveLeft and MoveRight are
 * passed in as pager callbacks and wrap around at either end. Start wires the cancel-recruitment
 * button only for the team master, behind a confirmation notice.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;
using Anchor = UnityEngine.TextAnchor;
using UnityEngine;
using UnityEngine.UI;

public partial class CandidateBoardController : MonoBehaviour
{
    public GameObject ExistsCandidatePanel;
    public GameObject NotExistsCandidatePanel;
    public UIScrollViewController UIScrollViewController;
    public GameObject CandidatePrefab;
    public GridLayoutGroup ScrollViewContentGridLayoutGroup;
    public RecruiterPrefabController SelfRecruiterPrefabController;
    public Text DescriptionText;
    public Button CancelRecruitmentButton;

    /// <summary>
    /// Kept between calls so MaxPage and Display can page through it; Set replaces it on every
    /// call, and it may be null.
    /// </summary>
    private CandidateDto[] _candidates;

    private int MaxPage
    {
        get
        {
            // Ceiling division: with a page size of 10, 25 candidates give 2 full pages plus a
            // remainder, so 3; exactly 20 give 2, and an empty array gives 0. It reads
            // _candidates.Length, so it relies on _candidates being non-null whenever ResetDisplay
            // runs.
            var maxCount = _candidates.Length;
            return maxCount % ClientConst.ScrollViewPageSize != 0 ? (maxCount / ClientConst.ScrollViewPageSize) + 1 : maxCount / ClientConst.ScrollViewPageSize;
        }
    }

    void Start()
    {
        DescriptionText.text = "申請日より7日経過で自動的に取り下げになります。";

        var canvasGroup = CancelRecruitmentButton.GetComponent<CanvasGroup>();
        var isMaster = SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.IsMaster;
        // Non-masters get a dimmed, disabled button, and the method returns before the click
        // handler is attached, so only the master can open the cancel dialog.
        if (!isMaster)
        {
            canvasGroup.alpha = ClientConst.DisabledAlpha;
            CancelRecruitmentButton.enabled = false;
            return;
        }
        canvasGroup.alpha = ClientConst.EnabledAlpha;
        CancelRecruitmentButton.enabled = true;

        CancelRecruitmentButton.OnClickResistOverlapAction(() =>
        {
            var mainMessages = new[]
            {
                "募集を取り下げます。",
                string.Empty,
                "よろしいですか？"
            };
            // The confirm choice runs ExecuteCancelRecruit; the cancel choice is given no action
            // and only closes the notice.
            NoticeManager.Instance.CreateNoticeShort("募集取り下げ",
                string.Join(Environment.NewLine, mainMessages),
                "取り下げる", ExecuteCancelRecruit,
                "キャンセル");
        });
    }

    /// <summary>
    /// Tells the board manager the recruitment was withdrawn first, then shows a completion notice
    /// whose OK switches back to the recruitment board.
    /// </summary>
    private static void OnSuccess()
    {
        SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.OnSuccessCancelRecruit();
        NoticeManager.Instance.CreateNoticeShort(
            "募集の取り下げ",
            "募集を取り下げました。",
            "OK",
            () => SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.SwitchToRecruitmentBoard());
    }

    public void Set(CandidateDto[] data, RecruitmentBoardDto selfRecruitmentBoard)
    {
        _candidates = data;

        // Old rows are removed before either panel is shown, so rows built by an earlier Set do
        // not linger.
        if (0 < UIScrollViewController.ContentCount)
            UIScrollViewController.ClearContents();

        if (_candidates != null && _candidates.Any())
        {
            ExistsCandidatePanel.SetActive(true);
            NotExistsCandidatePanel.SetActive(false);

            ScrollViewContentGridLayoutGroup.cellSize = new Vector2(960, 200);
            ResetDisplay();
        }
        else
        {
            ExistsCandidatePanel.SetActive(false);
            NotExistsCandidatePanel.SetActive(true);

            // With no candidates, the player's own recruitment board is shown instead through its
            // controller's coroutine.
            StartCoroutine(SelfRecruiterPrefabController.Set(selfRecruitmentBoard));
        }
    }

    /// <summary>
    /// Row callback for CreateScrollView; index is the position the scroll view passes in, and the
    /// row's Set coroutine waits for its icon before filling in data.
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, CandidateDto data, int index)
    {
        var controller = targetObj.GetComponentInChildren<CandidatePrefabController>();
        StartCoroutine(controller.Set(data, index));
    }

    /// <summary>
    /// With 3 pages, page 2 goes to 1 and page 1 wraps to 3; the rows are then rebuilt for the new
    /// page.
    /// </summary>
    private void MoveLeft()
    {
        // 1ページ目だったら末尾のページに移動する
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == 1 ? UIScrollViewController.MaxPage : --UIScrollViewController.CurrentPage;
        ResetDisplay();
    }

    /// <summary>
    /// With 3 pages, page 2 goes to 3 and page 3 wraps to 1, after which the rows are rebuilt.
    /// </summary>
    private void MoveRight()
    {
        // 末尾のページだったら1ページ目に移動する
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage ? 1 : ++UIScrollViewController.CurrentPage;
        ResetDisplay();
    }

    public void ResetDisplay()
    {
        if (UIScrollViewController.ContentCount != 0)
            UIScrollViewController.ClearContents();

        UIScrollViewController.MaxPage = MaxPage;
        // When everything fits on one page, the current page is forced to 1, so a page number left
        // over from a longer list cannot point past the only page.
        UIScrollViewController.CurrentPage = UIScrollViewController.MaxPage == 1 ? 1 : UIScrollViewController.CurrentPage;

        StartCoroutine(Display());
    }

    /// <summary>
    /// One page or fewer uses a plain vertical list; more pages use the pager type, with MoveLeft
    /// and MoveRight as its left and right actions. Either way, the coroutine waits until the
    /// scroll view has finished building.
    /// </summary>
    private IEnumerator Display()
    {
        if (UIScrollViewController.MaxPage <= 1)
            yield return StartCoroutine(UIScrollViewController.CreateScrollView(_candidates.Paginate(ClientConst.ScrollViewPageSize, UIScrollViewController.CurrentPage), CandidatePrefab, SetDataToScrollView, ScrollViewType.Vertical));
        else
            yield return StartCoroutine(UIScrollViewController.CreateScrollView(_candidates.Paginate(ClientConst.ScrollViewPageSize, UIScrollViewController.CurrentPage), CandidatePrefab, SetDataToScrollView, ScrollViewType.VerticalPager, MoveLeft, MoveRight));
    }

}
