/*
 * Drives one candidate row in the recruitment list. Start creates the character icon and wires the
 * row button to open the applicant's profile. For the team master, it also wires a judge button
 * that offers approve, hold or reject. Set is a coroutine that waits until Start has created the
 * icon controller, then stores the candidate and row index and fills in the texts. The success
 * handlers report the candidate's uid and row index back to the board manager and show a result
 * notice.
 */
using System;
using System.Collections;
using System.Linq;
using Anchor = UnityEngine.TextAnchor;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Burst.Shared.Common;

public partial class CandidatePrefabController : MonoBehaviour
{
    public Transform CharacterIconParent;
    public GameObject CharacterIconPrefab;
    /// <summary>
    /// Stays null until Start runs; Set polls it to know the icon exists.
    /// </summary>
    private CharacterIconController _characterIconController;
    public Text UpperText;
    public Text MiddleText;
    public Text BottomText;
    public Button Button;
    public Button JudgeButton;

    /// <summary>
    /// Null until Set runs, so the profile button ignores clicks made before data arrives.
    /// </summary>
    private CandidateDto _data = null;
    /// <summary>
    /// Row position handed back to the board manager on approve or reject.
    /// </summary>
    private int _scrollViewIndex = 0;

    public void Start()
    {
        var result = UnityEngine.Object.Instantiate(CharacterIconPrefab);
        result.transform.SetParent(CharacterIconParent, false);
        _characterIconController = result.GetComponent<CharacterIconController>();

        Button.OnClickResistOverlapAction(() =>
        {
            if (_data == null)
                return;
            SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.SwitchToProfile(_data.Uid, _data.Nickname);
        });

        var isMaster = SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.IsMaster;
        // Non-masters return here without a judge handler, and Set also hides the judge button for
        // them.
        if (!isMaster) return;

        JudgeButton.OnClickResistOverlapAction(() =>
        {
            var mainMessages = new[]
            {
                $"{_data.Nickname}さんから",
                "チームに加入申請が来ています。",
                string.Empty,
                "承認しますか？"
            };
            // Approve runs ExecuteApprove, hold only closes the notice, and reject runs
            // ExecuteReject.
            NoticeManager.Instance.CreateNoticeShort("承認確認",
                string.Join(Environment.NewLine, mainMessages),
                "承認", ExecuteApprove,
                "保留", NoticeManager.Instance.OnClickCancel,
                "拒否", ExecuteReject);
        });
    }

    private void OnSuccessApprove(RecruitmentBoardApproveResult result)
    {
        // The manager is told before the notice appears, and receives the new team member from the
        // result.
        SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.OnSuccessApproveOrReject(_data.Uid, _scrollViewIndex, result.TeamMember);

        var messageLines = new[]
        {
            $"{_data.Nickname}さんからの",
            $"加入申請を<color=yellow>承認</color>しました。"
        }.ToList();

        UnityAction onClickAction = null;
        // Once the team count reaches the maximum, OK leads to the member list scene and the
        // message says so. Otherwise onClickAction stays null and OK only closes the notice.
        if (SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.SelfTeamMemberCount >= AppCode.MaxTeamMember)
        {
            onClickAction = () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TeamMemberScene");

            messageLines.AddRange(new[]
            {
                string.Empty,
                    "メンバーが最大となったため、",
                    "メンバー一覧へ遷移します。"
            });
        }

        NoticeManager.Instance.CreateNoticeShort("承認完了",
            string.Join(Environment.NewLine, messageLines.ToArray()),
            "OK", onClickAction);
    }

    private void OnSuccessReject()
    {
        // Rejection passes null where approval passes the new team member.
        SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.OnSuccessApproveOrReject(_data.Uid, _scrollViewIndex, null);

        var mainMessages = new[]
        {
            $"{_data.Nickname}さんからの",
            $"加入申請を<color=yellow>拒否</color>しました。",
        };
        NoticeManager.Instance.CreateNoticeShort("拒否完了",
            string.Join(Environment.NewLine, mainMessages),
            "OK");
    }

    public IEnumerator Set(CandidateDto data, int index)
    {
        // Set can be started in the same frame the row is created, before Start has made the icon,
        // so it waits one frame at a time until the controller exists.
        while (_characterIconController == null)
        {
            yield return null;
        }

        _data = data;
        _scrollViewIndex = index;

        _characterIconController.Set(_data.LeaderCharacterId);

        UpperText.text = _data.Nickname;
        MiddleText.text = $"Rank：<color=white>{_data.Rank}</color>　Arena：<color=white>{_data.ArenaRankName}</color>";
        BottomText.text = $"申請日：<color=yellow>{_data.RequestDate:yyyy/MM/dd HH:mm}</color>";

        JudgeButton.gameObject.SetActive(SingletonMonoBehaviour<RecruitmentBoardManager>.Instance.IsMaster);
    }
}
