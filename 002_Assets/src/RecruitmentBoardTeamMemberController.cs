/*
 * Handles the join-request button on a team's member panel. A click first checks the user's own
 * team size through RecruitmentBoardManager, then asks for confirmation and calls
 * ExecuteRequestJoin. OnSuccess reports the result and then hands the team's id, name and members
 * to the manager, which records the request and switches to the in-request panel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Burst.Shared.Dto.Team;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;

public partial class RecruitmentBoardTeamMemberController : MonoBehaviour
{
    public RecruitmentBoardTeamMemberPrefabController[] TeamMemberPrefabControllers;
    public Button JoinRequestButton;
    /// <summary>
    /// The id, name and members of the team being viewed. They are used in the dialog texts and
    /// passed to the manager after a successful request.
    /// </summary>
    private long _teamId;
    private string _teamName;
    private TeamMemberDto[] _teamMembers;
    #region MonoBehaviour

    void Start()
    {
        JoinRequestButton.OnClickResistOverlapAction(() =>
        {
            // A count other than 1 means the user's own board has more members than just the user,
            // so the request is refused with a notice.
            if (SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.SelfTeamMemberCount != 1)
            {
                NoticeManager.Instance.CreateNoticeShort("加入申請不可",
                    string.Join(Environment.NewLine, new string[] { "現在チームに所属しているため、", "加入申請できません。" }),
                    "OK");
                return;
            }
            NoticeManager.Instance.CreateNoticeShort("チーム加入申請",
                string.Join(Environment.NewLine, new string[] { string.Format("<color=yellow>{0}</color>に", _teamName), "加入申請を送りますか？" }),
                "申請する",
                okButtonAction: () =>
                {
                    ExecuteRequestJoin();
                },
                cancelButtonText: "キャンセル"
                );

        });
    }

    #endregion

    #region Implementation

    private void OnSuccess()
    {
        NoticeManager.Instance.CreateNoticeShort(
            "申請完了",
            string.Join(Environment.NewLine, new string[] { string.Format("<color=yellow>{0}</color>に", _teamName), "加入申請を送りました。", string.Empty, string.Format("{0}日以内に返事がない場合は、", Burst.Shared.Common.AppCode.RecruitAndRequestRetentionPeriod), "自動的に取り下げます。" }),
            "OK",
            okButtonAction: () =>
            {
                // The manager's data is updated before SwitchToInRequest because that switch shows
                // an error and goes to TopScene when RequestedTeam is null.
                GlobalSceneHistory.Reset();
                SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.OnSuccessRequestJoin(_teamId, _teamName, _teamMembers);
                SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.SwitchToInRequest();
            });
    }
    #endregion
}
