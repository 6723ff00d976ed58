/*
 * Drives the recruiter side of team matching. After the location check it plays a voice line,
 * shows a waiting notice, creates a Photon room from the team data, installs a disconnect handler
 * and spawns the web-socket manager prefab. The receiver methods react to room events: an
 * applicant who joins is shown as the single waiting user, cancellations and departures show a
 * notice and clear that slot, and an accepted applicant leads to the team member scene.
 * _waitingUser and _isReject are shared by SetTeamUserPrefab, Rerecruit and
 * OnReceiveLeaveSearcher.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TeamSceneName.PhotonVersion;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class UITeamRecruitManager : SingletonMonoBehaviour<UITeamRecruitManager>
{
    public PelvitroBalloonController PelvitroController;
    public TeamUserPrefabController TeamUserPrefabController;
    public GameObject ExplainText;
    public Text NoticeText;
    public Button Button;
    public LocationServiceManager LocationServiceManager;
    public GameObject TeamWebSocketManagerPrefab;

    private TeamPhotonRoom _room;
    /// <summary>
    /// The one applicant currently shown; null means the slot is empty.
    /// </summary>
    private TeamPhotonPlayerProperties _waitingUser;
    /// <summary>
    /// Set by Rerecruit so the next leave event is treated as this side's own ejection, not as the
    /// applicant's cancellation.
    /// </summary>
    private bool _isReject;
    /// <summary>
    /// While true, the disconnect handler shows no forced-disconnect notice.
    /// </summary>
    public bool IsManagedLeaveRoom { get; set; }

    private void Start()
    {
        LocationServiceManager.ValidateLocation(RequestApi, () =>
        {
            StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
        });
    }

    private IEnumerator OnSuccess(TeamDto data)
    {
        // The voice line finishes before the notice appears and the room is created.
        yield return gameObject.PlayVoiceAsync(Voice.募集を開始しました, 0.0f).ToYieldInstruction();

        // Both buttons leave the scene: OK goes home, and the second button goes to the
        // recruitment board.
        NoticeManager.Instance.CreateNoticeShort(
            "申請を待っています",
            string.Join(Environment.NewLine,
                new[]
                {
                    "募集を開始しました。",
                    "メンバーが決まるまで、",
                    "この画面を開いたままにしてください。"
                }),
            "OK",
            () =>
            {
                GlobalNavigatorController.Instance.LoadScene("HomeScene");
            },
            "応募を待たずに終わる",
            () =>
            {
                GlobalNavigatorController.Instance.LoadScene("RecruitmentBoardScene");
            });

        _room = TeamPhotonRoomManager.CreateRoom(data);

        UnityEvent callback = new UnityEvent();

        // IsManagedLeaveRoom is read when the disconnect happens, not when the handler is built,
        // so a leave that was flagged beforehand stays silent.
        callback.AddListener(() =>
        {
            if (IsManagedLeaveRoom)
            {
                return;
            }

            NoticeManager.Instance.CreateNoticeShort(
                "接続を強制的に切断されました。",
                string.Join(Environment.NewLine,
                    new[]
                    {
                        "接続を強制的に切断されました。",
                        "ネットワーク接続のよい",
                        "別の場所で試すなどしてください。"
                    }),
                "OK",
                () =>
                {
                    GlobalNavigatorController.Instance.LoadScene("HomeScene");
                });
        });

        // The handler is assigned to a static member and replaces any handler set earlier.
        TeamPhotonLobby.OnDisconnect = callback;

        Instantiate(TeamWebSocketManagerPrefab);
    }

    public void RequestCanceled(TeamPhotonPlayerProperties data)
    {
        NoticeManager.Instance.CreateNoticeShort(
            "申請キャンセル",
            string.Join(Environment.NewLine,
                new[]
                {
                    string.Format("<color=yellow>{0}</color>さんが", data.Nickname),
                    "加入申請をキャンセルしました。"
                }),
            "OK",
            () =>
            {
                // The slot is cleared only after the user presses OK.
                SetTeamUserPrefab(null);
            });
    }

    public void SetTeamUserPrefab(TeamPhotonPlayerProperties data)
    {
        _waitingUser = data;

        // A null applicant clears the slot and hides the explanation; any other applicant is shown
        // with the flag set to true, and the explanation becomes visible.
        if (_waitingUser == null)
        {
            StartCoroutine(TeamUserPrefabController.Set(null, false));
            ExplainText.SetActive(false);
        }
        else
        {
            StartCoroutine(TeamUserPrefabController.Set(_waitingUser, true));
            ExplainText.SetActive(true);
        }
    }

    public void Rerecruit()
    {
        // The flag must be set before the ejection so that the leave event it causes reaches
        // OnReceiveLeaveSearcher with the flag already on.
        _isReject = true;
        TeamPhotonEvents.EjectUser();
    }

    #region Receiver

    public void OnReceiveJoin(TeamPhotonPlayerProperties data)
    {
        // An applicant joined the room: shown as the waiting user.
        SetTeamUserPrefab(data);
    }

    public void OnReceiveLeaveSearcher()
    {
        // After an ejection the slot is cleared without a notice, and the flag is reset so that
        // only one leave event is absorbed.
        if (_isReject)
        {
            SetTeamUserPrefab(null);
            _isReject = false;

            return;
        }

        // Otherwise the applicant left on their own, and the notice uses the name stored in
        // _waitingUser.
        NoticeManager.Instance.CreateNoticeShort(
            "申請キャンセル",
            string.Join(Environment.NewLine,
                new[]
                {
                    string.Format("<color=yellow>{0}</color>さんが", _waitingUser.Nickname),
                    "加入申請をキャンセルしました。"

                }),
            "OK",
            () =>
            {
                SetTeamUserPrefab(null);
            });
    }

    public void OnReceiveCancel(TeamPhotonPlayerProperties data)
    {
        RequestCanceled(data);
    }

    public void OnEjectUserSuccess()
    {
        SetTeamUserPrefab(null);
    }

    public void OnApplySuccess(TeamPhotonPlayerProperties data)
    {
        // Subscribe starts the voice without waiting, so the notice appears at once.
        gameObject.PlayVoiceAsync(Voice.新たなメンバーがチームに参加しました, 0.0f).Subscribe();

        NoticeManager.Instance.CreateNoticeShort(
            "メンバー追加完了",
            string.Join(Environment.NewLine,
                new[]
                {
                    string.Format("<color=yellow>{0}</color>さんが", data.Nickname),
                    "チームに加入しました。"
                }),
            "OK",
            () =>
            {
                GlobalNavigatorController.Instance.LoadScene("TeamMemberScene");
            });
    }

    #endregion
}
