/*
 * Drives the recruitment board scene, one panel at a time: the board list, a team's members, the
 * recruit input form, the candidate list, a pending join request, and a player profile. Start
 * creates a hidden profile object and then calls Get(). OnSuccess stores the fetched
 * RecruitmentBoardGetResult in _data and opens the panel that matches its RecruitmentState. The
 * OnSuccess* methods patch _data in place after later actions. The SwitchTo* methods hand
 * GlobalNavigatorController the outgoing and incoming panel objects, and each panel is filled from
 * _data just before it fades in.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Team;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using UniRx;

public partial class RecruitmentBoardManager : SingletonMonoBehaviour<RecruitmentBoardManager>
{
    #region Variables

    /// <summary>
    /// Panel controllers whose game objects are the panels that SwitchPanel and OnSuccess activate
    /// and swap between.
    /// </summary>
    public RecruitmentBoardController RecruitmentBoardController;
    public RecruitmentBoardTeamMemberController TeamMemberController;
    public RecruitmentBoardInputController InputController;
    public CandidateBoardController CandidateController;
    public RecruitmentBoardInRequestController InRequestController;
    public Transform ProfileParent;
    public GameObject ProfilePrefab;
    /// <summary>
    /// Created from ProfilePrefab in Start. It is the only panel built at runtime rather than
    /// assigned in the inspector.
    /// </summary>
    private ProfilePrefabController _profilePrefabController;
    /// <summary>
    /// The panel currently on screen; it is passed to the navigator as the panel to hide. It stays
    /// null until OnSuccess or a completed switch sets it, and while it is null the navigator
    /// receives null instead of an array.
    /// </summary>
    private GameObject _currentPanel;
    public ReactiveProperty<int> MemberCount = new ReactiveProperty<int>(0);
    public ReactiveProperty<AverageRankCondition> AverageRankCondition = new ReactiveProperty<AverageRankCondition>(Burst.Shared.Common.AppCode.AverageRankCondition.全て);


    /// <summary>
    /// The cached server result that every panel reads from. It is null until OnSuccess runs, so
    /// the properties below throw if they are read before then.
    /// </summary>
    private RecruitmentBoardGetResult _data;


    /// <summary>
    /// True when the logged-in user's Uid from GlobalObject equals the master Uid of the user's own
    /// team.
    /// </summary>
    public bool IsMaster
    {
        get
        {
            return _data.SelfTeamMasterUid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        }
    }

    /// <summary>
    /// Counts the members on the user's own recruitment board. RecruitmentBoardTeamMemberController
    /// treats any value other than 1 as already belonging to a team.
    /// </summary>
    public int SelfTeamMemberCount
    {
        get
        {
            return _data.SelfRecruitmentBoard.TeamMembers.Length;
        }
    }

    public RecruitmentBoardDto[] RecruitmentBoards
    {
        get
        {
            return _data.RecruitmentBoards;
        }
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Runs as a coroutine so it can wait for the instantiated profile's controller before loading
    /// data.
    /// </summary>
    IEnumerator Start()
    {
        GameObject profilePrefab = Instantiate(ProfilePrefab);
        profilePrefab.transform.SetParent(ProfileParent.transform, false);
        _profilePrefabController = profilePrefab.GetComponent<ProfilePrefabController>();
        // Polls once per frame until the component lookup has produced a controller.
        while (_profilePrefabController == null)
        {
            yield return null;
        }
        _profilePrefabController.gameObject.SetActive(false);
        // The data load starts only after the profile object is hidden, so the profile never shows
        // before the first panel.
        Get();
    }
    #endregion

    #region Implementation

    /// <summary>
    /// Takes the fetched result and shows exactly one panel based on RecruitmentState. For なし, the
    /// page title is left unchanged. For 申請中, the requested team's name becomes the title. A state
    /// outside these three cases activates no panel and leaves _currentPanel null.
    /// </summary>
    IEnumerator OnSuccess(RecruitmentBoardGetResult result)
    {
        _data = result;
        switch (_data.RecruitmentState)
        {
            case RecruitmentState.なし:
                RecruitmentBoardController.gameObject.SetActive(true);
                RecruitmentBoardController.Set(_data.RecruitmentBoards);
                _currentPanel = RecruitmentBoardController.gameObject;
                break;
            case RecruitmentState.募集中:
                CandidateController.gameObject.SetActive(true);
                CandidateController.Set(_data.Candidates, _data.SelfRecruitmentBoard);
                _currentPanel = CandidateController.gameObject;
                SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = "募集板（募集中）";
                break;
            case RecruitmentState.申請中:
                InRequestController.gameObject.SetActive(true);
                InRequestController.Set(_data.RequestedTeam);
                _currentPanel = InRequestController.gameObject;
                SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = _data.RequestedTeam.TeamName;
                break;
        }
        // The scene is revealed only after the chosen panel has been activated and filled.
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
    }

    public void GetRecruiter(OrderType orderType)
    {
        RecruitmentBoardController.GetRecruitmentBoard(orderType);
    }

    public void OnSuccessGetRecruitmentBoard(RecruitmentBoardDto[] recruitmentBoards)
    {
        // Replaces the cached list so that a later SwitchToRecruitmentBoard shows the newly
        // ordered boards.
        _data.RecruitmentBoards = recruitmentBoards;
    }

    public void OnSuccessRecruit(string message)
    {
        _data.SelfRecruitmentBoard.Message = message;
    }

    /// <summary>
    /// Records the join request locally and sets the state to 申請中. This gives SwitchToInRequest a
    /// non-null RequestedTeam to display.
    /// </summary>
    public void OnSuccessRequestJoin(long teamId, string teamName, TeamMemberDto[] teamMembers)
    {
        _data.RecruitmentState = RecruitmentState.申請中;
        _data.RequestedTeam = new TeamDto()
        {
            TeamId = teamId,
            TeamName = teamName,
            TeamMembers = teamMembers
        };
    }

    public void OnSuccessCancelRequestJoin()
    {
        _data.RecruitmentState = RecruitmentState.なし;
        _data.RequestedTeam = null;
    }

    /// <summary>
    /// Clears the user's own recruitment, returns to なし, and removes the board whose TeamId equals
    /// SelfTeamId. For example, boards with TeamIds 3, 7 and 9 and SelfTeamId 7 leave 3 and 9.
    /// </summary>
    public void OnSuccessCancelRecruit()
    {
        _data.Candidates = null;
        _data.RecruitmentState = RecruitmentState.なし;
        _data.RecruitmentBoards = _data.RecruitmentBoards.Where(x => x.TeamId != _data.SelfTeamId).ToArray();
    }

    /// <summary>
    /// Handles one candidate after approval or rejection. The candidate is dropped from _data by
    /// uid and from the scroll view by targetIndex, so both must refer to the same entry. A
    /// non-null member means the candidate was approved and is added to the team.
    /// </summary>
    public void OnSuccessApproveOrReject(int uid, int targetIndex, TeamMemberDto member = null)
    {
        _data.Candidates = _data.Candidates.Where(x => x.Uid != uid).ToArray();
        CandidateController.UIScrollViewController.DeleteItem(targetIndex);
        // When the last row is deleted, the candidate panel is refilled from the now-empty array.
        if (CandidateController.UIScrollViewController.ContentCount == 0)
        {
            CandidateController.Set(_data.Candidates, _data.SelfRecruitmentBoard);
        }

        if (member != null)
        {
            _data.SelfRecruitmentBoard.TeamMembers = _data.SelfRecruitmentBoard.TeamMembers.Concat(new TeamMemberDto[] { member }).ToArray();
            _data.SelfRecruitmentBoard.MemberCount = _data.SelfRecruitmentBoard.TeamMembers.Length;
            // The average is recomputed over all members and truncated by the int cast. Ranks 10,
            // 20 and 25 average 18.33, which is stored as 18.
            _data.SelfRecruitmentBoard.AverageRank = (int)_data.SelfRecruitmentBoard.TeamMembers.Average(x => x.Rank);
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// Profile has no explicit value, so the language gives it 5.
    /// </summary>
    private enum Panel
    {
        RecruitmentBoard = 0,
        TeamMember = 1,
        Input = 2,
        CandidateBoard = 3,
        InRequest = 4,
        Profile
    }


    public void SwitchToRecruitmentBoard()
    {
        SwitchPanel(Panel.RecruitmentBoard);
    }

    public void SwitchToTeamMember(RecruitmentBoardDto data)
    {
        SwitchPanel(Panel.TeamMember, recruitmentBoardData: data );
    }

    public void SwitchToInput()
    {
        SwitchPanel(Panel.Input);
    }

    public void SwitchToCandidateBoard()
    {
        SwitchPanel(Panel.CandidateBoard);
    }

    public void SwitchToInRequest()
    {
        SwitchPanel(Panel.InRequest);
    }

    public void SwitchToProfile(int uid,string nickname)
    {
        SwitchPanel(Panel.Profile, targetUid: uid, nickname: nickname );
    }
    #endregion

    #region Implementation

    /// <summary>
    /// Every case follows the same sequence. It starts the navigator's SwitchPanel coroutine with
    /// the old panel, the new panel and a title. onBeforeFadeIn fills the new panel from _data or
    /// from the arguments. onComplete then makes the new panel _currentPanel. Because _currentPanel
    /// changes only on completion, a switch requested before the previous one finishes still names
    /// the older panel as the one to hide.
    /// </summary>
    private void SwitchPanel(Panel nextPanel, RecruitmentBoardDto recruitmentBoardData = null,int targetUid = 0, string nickname = "")
    {
        switch (nextPanel)
        {
            case Panel.RecruitmentBoard:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    _currentPanel != null ? new GameObject[] { _currentPanel } : null,
                    new GameObject[] { RecruitmentBoardController.gameObject },
                    "募集板",
                    string.Empty,
                    onBeforeFadeIn: () =>
                {
                    RecruitmentBoardController.Set(_data.RecruitmentBoards);
                },
                onComplete: () =>
                {
                    _currentPanel = RecruitmentBoardController.gameObject;
                }
                ));
                break;
            case Panel.TeamMember:
                // Without board data, no switch takes place. An error notice is shown, and its
                // button loads TopScene.
                if (recruitmentBoardData == null)
                {
                    NoticeManager.Instance.Error(string.Join(Environment.NewLine, new string[] { "取得データに問題があります。", "お手数ですがTOPへ戻って、再度やり直してください。" }),
                        () =>
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene");
                        },
                        "TOPへ"
                        );
                    return;
                }
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    _currentPanel != null ? new GameObject[] { _currentPanel } : null,
                    new GameObject[] { TeamMemberController.gameObject },
                    recruitmentBoardData.Name,
                    string.Empty,
                    backButtonAction: () =>
                    {
                        SwitchPanel(Panel.RecruitmentBoard);
                    },
                    onBeforeFadeIn: () =>
                    {
                        // Members are ordered with the master first (true sorts above false in
                        // descending order), then by JoinedDate with the newest first.
                        TeamMemberController.Set(
                            recruitmentBoardData.TeamId,
                            recruitmentBoardData.Name,
                            recruitmentBoardData.TeamMembers.OrderByDescending(x => x.IsMaster).ThenByDescending(x => x.JoinedDate).ToArray());
                    },
                    onComplete: () =>
                    {
                        _currentPanel = TeamMemberController.gameObject;
                    }
                ));
                break;
            case Panel.Input:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    _currentPanel != null ? new GameObject[] { _currentPanel } : null,
                    new GameObject[] { InputController.gameObject },
                    "募集を出す",
                    string.Empty,
                    backButtonAction: () =>
                    {
                        SwitchPanel(Panel.RecruitmentBoard);
                    },
                    onBeforeFadeIn: () =>
                    {
                        
                    },
                    onComplete: () =>
                    {
                        _currentPanel = InputController.gameObject;
                    }
                ));
                break;
            case Panel.CandidateBoard:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    _currentPanel != null ? new GameObject[] { _currentPanel } : null,
                    new GameObject[] { CandidateController.gameObject },
                    "募集板（募集中）",
                    string.Empty,
                    onBeforeFadeIn: () =>
                    {
                        CandidateController.Set(_data.Candidates, _data.SelfRecruitmentBoard);
                    },
                    onComplete: () =>
                    {
                        _currentPanel = CandidateController.gameObject;
                    }
                ));
                break;
            case Panel.InRequest:
                // The same guard as the TeamMember case: if no requested team is cached, the user
                // is sent to TopScene instead of seeing an empty panel.
                if (_data.RequestedTeam == null)
                {
                    NoticeManager.Instance.Error(string.Join(Environment.NewLine, new string[] { "取得データに問題があります。", "お手数ですがTOPへ戻って、再度やり直してください。" }),
                        () =>
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("TopScene");
                        },
                        "TOPへ"
                        );
                    return;
                }
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    _currentPanel != null ? new GameObject[] { _currentPanel } : null,
                    new GameObject[] { InRequestController.gameObject },
                    _data.RequestedTeam.TeamName,
                    string.Empty,
                    onBeforeFadeIn: () =>
                    {
                        InRequestController.Set(_data.RequestedTeam);
                    },
                    onComplete: () =>
                    {
                        _currentPanel = InRequestController.gameObject;
                    }
                ));
                break;
            case Panel.Profile:
                // A single back action serves as the navigator's back button and is also passed to
                // the profile controller. Both routes hide ProfileDeckParent and return to the
                // candidate panel.
                UnityAction backAction = () =>
                {
                    _profilePrefabController.ProfileDeckParent.SetActive(false);
                    SwitchPanel(Panel.CandidateBoard);
                    
                };
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    _currentPanel != null ? new GameObject[] { _currentPanel } : null,
                    new GameObject[] { _profilePrefabController.gameObject },
                    nickname + "のプロフ",
                    string.Empty,
                    backButtonAction: backAction,
                    onBeforeFadeIn: () =>
                    {
                        //プロフィールカードをセットする処理
                        _profilePrefabController.Set(targetUid, backAction);
                    },
                    onComplete: () =>
                    {
                        _currentPanel = _profilePrefabController.gameObject;
                    }
                ));
                break;
        }
    }

    #endregion
}
