/*
 * Lets a player withdraw a pending join request. The cancel button opens a confirmation notice
 * whose OK button runs ExecuteCancelJoinRequest. OnSuccess tells RecruitmentBoardManager the
 * request is gone and shows a completion notice. Dismissing that notice switches back to the
 * recruitment board.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Team;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

public partial class RecruitmentBoardInRequestController : MonoBehaviour
{
  public RecruitmentBoardTeamMemberPrefabController[] TeamMemberPrefabControllers;
  public Button CancelJoinRequestButton;

  private long _teamId;

  private void Start()
  {
    CancelJoinRequestButton.OnClickResistOverlapAction(() => {
      // Nothing is sent until the player confirms; the cancel button only closes the notice.
      NoticeManager.Instance.CreateNoticeShort(titleText: "加入申請取り下げ",
                                               detailText: "加入申請を取り下げますか？",
                                               okButtonText: "取り下げる",
                                               okButtonAction: ExecuteCancelJoinRequest,
                                               cancelButtonText: "キャンセル");
    });
  }

  /// <summary>
  /// The manager's state is updated first. The screen switch waits until the player presses OK on
  /// the completion notice.
  /// </summary>
  private static void OnSuccess() {
    RecruitmentBoardManager.Instance.OnSuccessCancelRequestJoin();
    NoticeManager.Instance.CreateNoticeShort(titleText: "申請取り下げ完了",
                                             detailText: "加入申請を取り下げました。",
                                             okButtonText: "OK",
                                             okButtonAction:
                                             () => RecruitmentBoardManager.Instance.SwitchToRecruitmentBoard());
  }
}
