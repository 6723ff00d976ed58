/*
 * Shows the recruitment boards as a paged scroll view. Set or OnSuccess hands the board data to
 * RecruitmentBoardManager, then calls ResetDisplay. ResetDisplay works out the page count from the
 * manager's RecruitmentBoards, clamps the current page and starts Display. Display builds one page
 * of rows and fills each through SetDataToScrollView. MoveLeft and MoveRight step through the
 * pages with wrap-around and redraw. Start wires the search-condition button and a recruit button
 * that only opens the input screen for the master of a team that is not full.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Team;

using UnityEngine;
using UnityEngine.UI;

public partial class RecruitmentBoardController : MonoBehaviour
{
  public UIScrollViewController UIScrollViewController;
  public GameObject             RecruiterPrefab;
  public Button                 SearchConditionButton;
  public Button                 RecruitButton;

  /// <summary>
  /// Ceiling division of the board count by the page size. With a page size of 10, 23 boards give
  /// 23 / 10 + 1 = 3 pages, 20 give 2, and 0 give 0.
  /// </summary>
  private static int MaxPage =>
    RecruitmentBoardManager.Instance.RecruitmentBoards.Length is var res && res % ClientConst.ScrollViewPageSize != 0
      ? res / ClientConst.ScrollViewPageSize + 1
      : res / ClientConst.ScrollViewPageSize;

  private void Start()
  {
    SearchConditionButton.OnClickResistOverlapAction(() => RecruiterSearchConditionManager.Instance.Create());
    RecruitButton.OnClickResistOverlapAction(() => {
      // The master check runs before the team-size check, so a non-master always sees the
      // master-only message.
      if (!RecruitmentBoardManager.Instance.IsMaster) {
        NoticeManager.Instance.CreateNoticeShort(titleText: "募集不可",
                                                 detailText: string.Join(Environment.NewLine, "募集板での募集は", "チームのマスターのみが可能です。"),
                                                 okButtonText: "OK");
        return;
      }
      // Five or more members counts as full, and the input screen is not opened.
      if (5 <= RecruitmentBoardManager.Instance.SelfTeamMemberCount) {
        NoticeManager.Instance.CreateNoticeShort(titleText: "募集不可",
                                                 detailText: string.Join(Environment.NewLine, "現在チームメンバーがいっぱいのため、", "募集板を利用することができません。"),
                                                 okButtonText: "OK");
        return;
      }
      RecruitmentBoardManager.Instance.SwitchToInput();
    });
  }

  public void Set(RecruitmentBoardDto[] data) {
    if (0 < UIScrollViewController.ContentCount) {
      UIScrollViewController.ClearContents();
    }
    // The manager must store the boards before ResetDisplay runs, because MaxPage and Display both
    // read RecruitmentBoards from the manager rather than from data.
    RecruitmentBoardManager.Instance.OnSuccessGetRecruitmentBoard(data);
    ResetDisplay();
  }

  private void OnSuccess(RecruitmentBoardGetRecruitmentBoardResult data) {
    RecruitmentBoardManager.Instance.OnSuccessGetRecruitmentBoard(data.RecruitmentBoards);
    UIScrollViewController.ClearContents();
    ResetDisplay();
  }

  private void SetDataToScrollView(GameObject targetObj, RecruitmentBoardDto data, int index) {
    var controller = targetObj.GetComponentInChildren<RecruiterPrefabController>();
    // The coroutine runs on this board's component, so the row's Set can wait across frames for
    // its icon. Rows shown here always get an enabled button.
    StartCoroutine(controller.Set(data, isEnabledButton: true));
  }

  private void MoveLeft() {
    // Going left from page 1 wraps to the last page; otherwise the page goes back by one. The
    // inner assignment writes the same value the outer one does.
    UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == 1
                                           ? UIScrollViewController.MaxPage
                                           : UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage - 1;
    ResetDisplay();
  }

  private void MoveRight() {
    // Going right from the last page wraps to page 1; otherwise the page moves forward by one.
    UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage
                                           ? 1
                                           : UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage + 1;
    ResetDisplay();
  }

  /// <summary>
  /// Rebuilds the current page; keeps the current page unless there is exactly one page, which
  /// forces page 1, or it lies past the last page, which moves it to the last page.
  /// </summary>
  public void ResetDisplay() {
    if (0 < UIScrollViewController.ContentCount) {
      UIScrollViewController.ClearContents();
    }
    UIScrollViewController.MaxPage      = MaxPage;
    // With no boards, MaxPage is 0, the clamp test fails and CurrentPage keeps its old value. For
    // example, MaxPage 3 with CurrentPage 5 gives 3, and MaxPage 3 with CurrentPage 2 stays 2.
    UIScrollViewController.CurrentPage  = UIScrollViewController.MaxPage != 1
                                            ? (0 < UIScrollViewController.MaxPage && UIScrollViewController.MaxPage < UIScrollViewController.CurrentPage
                                                 ? UIScrollViewController.MaxPage
                                                 : UIScrollViewController.CurrentPage)
                                            : 1;
    StartCoroutine(Display());
  }

  private System.Collections.IEnumerator Display() {
    // One page or none is built as a plain vertical list without pager buttons. More pages use
    // VerticalPager with MoveLeft and MoveRight. Both calls pass Paginate the current page,
    // counting from 1.
    if (UIScrollViewController.MaxPage <= 1) {
      yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                                                                          source: RecruitmentBoardManager.Instance.RecruitmentBoards.Paginate(ClientConst.ScrollViewPageSize, UIScrollViewController.CurrentPage).ToArray(),
                                                                          prefab: RecruiterPrefab,
                                                                          action: SetDataToScrollView,
                                                                          typeScrollView: ScrollViewType.Vertical));
      yield break;
    }
    yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                                                                        source: RecruitmentBoardManager.Instance.RecruitmentBoards.Paginate(ClientConst.ScrollViewPageSize, UIScrollViewController.CurrentPage).ToArray(),
                                                                        prefab: RecruiterPrefab,
                                                                        action: SetDataToScrollView,
                                                                        typeScrollView: ScrollViewType.VerticalPager,
                                                                        leftButtonAction: MoveLeft,
                                                                        rightButtonAction: MoveRight));
  }
}
