/*
 * Drives the applicant side of team matching. After the location check it plays a voice line,
 * shows a notice, creates a Photon lobby from the team data, lists the host of each room found,
 * installs a disconnect handler and spawns the web-socket manager prefab. The screen moves between
 * a search panel and a waiting-for-approval panel through SwitchPanel. A successful join request
 * leads to the waiting panel, while a host who stops recruiting or rejects the request brings a
 * notice and a return to search, which queries the lobby again. Search needs _lobby, which
 * OnSuccess sets.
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

public partial class UITeamSearchManager : SingletonMonoBehaviour<UITeamSearchManager>
{
    public enum TeamSearchPanel
    {
        Search,
        WaitingApply
    }

    private const int MaxShowCount = 3;

    public PelvitroBalloonController PelvitroController;
    public TeamUserPrefabController[] TeamUserPrefabControllers;
    /// <summary>
    /// One host per room returned by the last search, in the lobby's order; Search replaces the
    /// whole array.
    /// </summary>
    private TeamPhotonPlayerProperties[] _users;

    public GameObject SearchPanel;
    public GameObject WaitingApplyPanel;
    public TeamUserPrefabController WaitingUserPrefabController;
    public Button Button;
    public LocationServiceManager LocationServiceManager;
    public GameObject TeamWebSocketManagerPrefab;
    /// <summary>
    /// Null until OnSuccess runs, so Search must not be called earlier.
    /// </summary>
    private TeamPhotonLobby _lobby;

    private void Start()
    {
        LocationServiceManager.ValidateLocation(RequestApi, () =>
        {
            StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
        });
    }

    private IEnumerator OnSuccess(TeamDto data)
    {
        // The voice line finishes before the notice and the lobby setup run.
        yield return gameObject.PlayVoiceAsync(Voice.募集可能なチームに移動しました, 0.0f).ToYieldInstruction();

        NoticeManager.Instance.CreateNoticeShort(
            "メンバーを募集しています",
            string.Join(Environment.NewLine,
                new[]
                {
                    "近くでマスターを探していきましょう。"
                }),
            "OK",
            () =>
            {
                GlobalNavigatorController.Instance.LoadScene("HomeScene");
            },
            "お知らせを待たずに終わる",
            () =>
            {
                GlobalNavigatorController.Instance.LoadScene("RecruitmentBoardScene");
            });

        // ロビー作成
        _lobby = TeamPhotonLobbyManager.CreateLobby(data);
        // The first search runs as soon as the lobby exists, so the list fills without user input.
        Search();

        UnityEvent callback = new UnityEvent();

        // On disconnect the notice is shown and the scene history steps back straight away,
        // without waiting for a button press.
        callback.AddListener(() =>
        {
            NoticeManager.Instance.CreateNoticeShort("切断しました。",
                "ネットワーク接続のよい別の場所で、また試してください。\nよろしければ、お知らせ画面で「点検お知らせ」がないか見てみてください。");
            GlobalSceneHistory.Back();
        });

        // The handler is assigned to a static member and replaces any handler set earlier,
        // including the recruiter screen's.
        TeamPhotonLobby.OnDisconnect = callback;

        Instantiate(TeamWebSocketManagerPrefab);
    }

    public void Search()
    {
        TeamPhotonRoomProperties[] rooms = _lobby.SearchRooms();
        // Each room contributes its host, e.g. two rooms found give a two-element array, which is
        // then displayed through SetTeamUserPrefab.
        _users = rooms.Select(x => x.Host).ToArray();
        SetTeamUserPrefab();
    }

    public void SwitchPanel(TeamSearchPanel nextPanel, TeamPhotonPlayerProperties data = null)
    {
        switch (nextPanel)
        {
            case TeamSearchPanel.Search:
                // The panels go from waiting back to search. The first action goes home, and the
                // later one resets the balloon text and runs Search again, so the list is
                // refreshed whenever the search panel returns.
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                    new[] { WaitingApplyPanel },
                    new[] { SearchPanel },
                    GlobalNavigatorSettings.Instance.PageTitle,
                    string.Empty,
                    () => GlobalNavigatorController.Instance.LoadScene("HomeScene"),
                    null,
                    () =>
                    {
                        PelvitroController.Set(
                            string.Join(Environment.NewLine,
                                new[] { "近くでチームメンバーを募集している", "マスターを検索しているのだ。"}));

                        Search();
                    },
                    null));
                break;

            case TeamSearchPanel.WaitingApply:
                // The panels go from search to waiting. The first action here sends a cancel
                // through TeamPhotonEvents before returning to search, so leaving the wait
                // withdraws the join request.
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                    new[] { SearchPanel },
                    new[] { WaitingApplyPanel },
                    GlobalNavigatorSettings.Instance.PageTitle,
                    string.Empty,
                    () =>
                    {
                        TeamPhotonEvents.Cancel();
                        SwitchPanel(TeamSearchPanel.Search);
                    },
                    null,
                    () =>
                    {
                        PelvitroController.Set(
                            string.Join(Environment.NewLine,
                                new[] { "マスターの承認を待っているのだ。", "早くしてほしいな。" }));
                        // Shows the host being waited on, passed in from OnSuccessRequestJoinTeam,
                        // with the flag set to false, unlike the recruiter's applicant slot.
                        StartCoroutine(WaitingUserPrefabController.Set(data, false));
                    },
                    null));
                break;
        }
    }

    #region Receiver

    public void OnReceiveLeaveRecruiter()
    {
        NoticeManager.Instance.CreateNoticeShort(
            "募集をやめました",
            string.Join(Environment.NewLine,
                new[]
                {
                    "相手が募集をやめました。",
                    "他の人を探しましょう。",
                }),
            "OK",
            () =>
            {
                // The return to search, and its fresh lobby query, happens only after OK is
                // pressed.
                SwitchPanel(TeamSearchPanel.Search);
            });
    }

    private void OnSuccessRequestJoinTeam(TeamPhotonPlayerProperties data)
    {
        // A successful join request carries the host's data into the waiting panel.
        SwitchPanel(TeamSearchPanel.WaitingApply, data);
    }

    public void OnReceiveEjectUser()
    {
        NoticeManager.Instance.CreateNoticeShort(
            "申請拒否",
            string.Join(Environment.NewLine,
                new[]
                {
                    "加入申請を受け入れられませんでした。",
                    "もう一度同じ方に加入申請を送るか",
                    "別な方に加入申請を送ってください。"
                }),
            "OK",
            () =>
            {
                // After a rejection the applicant goes back to a refreshed search list and can
                // apply to the same or another host.
                SwitchPanel(TeamSearchPanel.Search);
            });
    }

    #endregion
}
