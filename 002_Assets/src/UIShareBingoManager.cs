/*
 * Drives the shared-bingo screen, which moves between a progress list, a bingo card and a mission
 * detail panel through GlobalNavigatorController. Start calls RequestApi. OnSuccess keeps the
 * ShareBingoDto and the current user's team-member entry, both read by later panel switches, then
 * sets up the card button and fills the list of opened panels, the reward slots and the icon grid.
 * SwitchPanel refills the rewards and icons each time the card is shown, and passes mission data
 * to ShowMissionDetailBeforeFadeIn, which fills the member rows. Slots are reset with null before
 * they are filled, so unused ones stay blank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.ShareBingo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIShareBingoManager : SingletonMonoBehaviour<UIShareBingoManager> {
    /// <summary>
    /// The fill loops test MaxBingoRewardCount &lt; count, so they stop only once count has passed
    /// this value.
    /// </summary>
    private const int MaxBingoRewardCount = 4;
    private const int MaxBingoIconCount = 25;
    
    /// <summary>
    /// Chooses what SwitchPanel shows; each case hides the other two panels.
    /// </summary>
    public enum Panel {
        Progress,
        BingoCard,
        MissionDetail,
    }
    
    public GameObject ProgressPanel;
    public GameObject BingoCardPanel;
    public GameObject MissionDetailPanel;
    public UIShareBingoMemberController[] UIShareBingoMemberControllers;

    public Text Description;
    public UIScrollViewController UIScrollViewController;
    public GameObject ShareBingoPrefab;
    public Button GoToBingoCardButton;
    public Text NoticeText;

    public ShareBingoRewardPrefabController[] ShareBingoRewardPrefabControllers;
    public ShareBingoIconPrefabController[] ShareBingoIconPrefabControllers;
    public ShareBingoMemberPrefabController[] ShareBingoMemberPrefabControllers;
    public ShareBingoPrefabController ShareBingoPrefabController;
    
    private ShareBingoDto _shareBingo;
    /// <summary>
    /// Null when the user's Uid is not among TeamMembers.
    /// </summary>
    private ShareBingoQuestMemberDto _ownShareBingoQuestMember;

	private void Start () {
        RequestApi();
	}
    
    private IEnumerator OnSuccess(ShareBingoDto data) {
        _shareBingo = data;
        var shareBingoQuestDetail = _shareBingo.ShareBingoQuest.ShareBingoQuestDetails;
        _ownShareBingoQuestMember =
            _shareBingo.TeamMembers.FirstOrDefault(x => x.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid);
        // With no details or no own entry, the card button is disabled and the notice hidden;
        // otherwise a member who has already opened a panel cannot go to the card and sees the
        // notice instead.
        if (_shareBingo.ShareBingoQuest.ShareBingoQuestDetails == null || !_shareBingo.ShareBingoQuest.ShareBingoQuestDetails.Any() || _ownShareBingoQuestMember == null) {
            GoToBingoCardButton.interactable = false;
            NoticeText.gameObject.SetActive(false);
        } else {
            GoToBingoCardButton.interactable = !_ownShareBingoQuestMember.IsOpened;
            NoticeText.gameObject.SetActive(_ownShareBingoQuestMember.IsOpened);
        }

        // Clicks are ignored while the scroll view is still moving.
        GoToBingoCardButton.OnClickAsObservable().Subscribe(_ => {
            if (UIScrollViewController.IsMoving.Value) {
                return;
            }

            SwitchPanel(Panel.BingoCard);
        }).AddTo(this);

        // The progress list holds only the opened details; a panel opened later is added to it
        // by AddShareBingoPrefab.
        var shareBingoQuestDetails = shareBingoQuestDetail.Where(x => 
                x.ShareBingoQuestStatus == ShareBingoQuestStatus.開封済み).ToArray();
        // Ending here also skips filling the rewards and the icon grid below.
        if (shareBingoQuestDetail == null || !shareBingoQuestDetails.Any()) {
            yield break;
        }
        
        foreach (var shareBingoRewardPrefabController in ShareBingoRewardPrefabControllers) {
            shareBingoRewardPrefabController.Set(null);
        }
        
        var count = 0;
        // The reward slots are filled only after the scroll-view coroutine has finished.
        yield return UIScrollViewController.CreateScrollView(shareBingoQuestDetails, ShareBingoPrefab, SetDataToScrollView, Assets.Scripts.Core.ScrollViewType.Horizontal);
        foreach (var shareBingoReward in _shareBingo.ShareBingoQuest.ShareBingoRewards) {
            // yield break ends the whole coroutine, so the icon grid below is not filled either.
            if (MaxBingoRewardCount < count) {
                yield break;
            }
            ShareBingoRewardPrefabControllers[count].Set(shareBingoReward);
            count++;
        }
        
        // Each icon is reset with no detail, id 0 and false, so slots beyond the number of details
        // stay empty.
        foreach (var shareBingoIconPrefabController in ShareBingoIconPrefabControllers) {
            shareBingoIconPrefabController.Set(null, 0, false);
        }
        
        count = 0;
        foreach (var d in _shareBingo.ShareBingoQuest.ShareBingoQuestDetails) {
            if (MaxBingoIconCount < count) {
                yield break;
            }
            // A user not on the team has no member entry and can open no panel.
            ShareBingoIconPrefabControllers[count].Set(d, _shareBingo.ShareBingoQuest.ShareBingoId, _ownShareBingoQuestMember == null || _ownShareBingoQuestMember.IsOpened);
            count++;
        }
    }
    
    /// <summary>
    /// Callback for CreateScrollView; the detail is shown without its complete mark, because
    /// showComplete defaults to false.
    /// </summary>
    private static void SetDataToScrollView(GameObject targetObj, ShareBingoQuestDetailDto data, int index) {
        var shareBingoPrefabController = targetObj.GetComponent<ShareBingoPrefabController>();
        shareBingoPrefabController.Set(data);
    }

    /// <summary>
    /// Members go to controllers in order; Skip, Take and FirstOrDefault give null past the end, so
    /// 3 members for 4 controllers leave the fourth on its empty state.
    /// </summary>
    private void SetMember(ShareBingoQuestMemberDto[] members) {
        var count = 0;
        foreach (var shareBingoMemberController in UIShareBingoMemberControllers) {
            var member = members.Skip(count++).Take(1).FirstOrDefault();
            shareBingoMemberController.Set(member);    
        }
    }

    /// <summary>
    /// data is read only by the MissionDetail case.
    /// </summary>
    public void SwitchPanel(Panel nextPanel, ShareBingoQuestDetailDto data = null) {
        switch (nextPanel) {
            case Panel.Progress:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new []{ BingoCardPanel, MissionDetailPanel },
                    new []{ ProgressPanel },
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle));
                break;
            
            case Panel.BingoCard:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new []{ ProgressPanel, MissionDetailPanel },
                    new []{ BingoCardPanel },
                    "シェアビンゴシート",
                    backButtonAction: () => {
                        SwitchPanel(Panel.Progress);
                    },
                    onBeforeFadeIn: () => {
                        // Repeats the reward and icon fill from OnSuccess just before the card
                        // fades in, so the card shows the current _shareBingo and member state.
                        foreach (var shareBingoRewardPrefabController in ShareBingoRewardPrefabControllers) {
                            shareBingoRewardPrefabController.Set(null);
                        }

                        var count = 0;
                        foreach (var shareBingoReward in _shareBingo.ShareBingoQuest.ShareBingoRewards) {
                            // return leaves the whole callback, so the icon grid is not refilled
                            // in that case.
                            if (MaxBingoRewardCount < count) {
                                return;
                            }
                            ShareBingoRewardPrefabControllers[count].Set(shareBingoReward);
                            count++;
                        }

                        foreach (var shareBingoIconPrefabController in ShareBingoIconPrefabControllers) {
                            shareBingoIconPrefabController.Set(null, 0, false);
                        }
                        
                        count = 0;
                        foreach (var d in _shareBingo.ShareBingoQuest.ShareBingoQuestDetails) {
                            if (MaxBingoIconCount < count) {
                                return;
                            }
                            ShareBingoIconPrefabControllers[count].Set(d, _shareBingo.ShareBingoQuest.ShareBingoId, _ownShareBingoQuestMember.IsOpened);
                            count++;
                        }
                    }));
                break;
            
            case Panel.MissionDetail:
                StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
                    new []{ ProgressPanel, BingoCardPanel },
                    new []{ MissionDetailPanel },
                    "ミッション詳細",
                    backButtonAction: () => {
                        // Back from mission detail goes to the card, and back from the card goes
                        // to the progress list.
                        SwitchPanel(Panel.BingoCard);
                    },
                    onBeforeFadeIn: () => {
                        StartCoroutine(ShowMissionDetailBeforeFadeIn(data));
                    }));
                break;
        }
    }

    /// <summary>
    /// Appends one panel to the progress list after creation.
    /// </summary>
    public void AddShareBingoPrefab(ShareBingoQuestDetailDto data) {
        GameObject go =  (GameObject)Instantiate(ShareBingoPrefab, Vector3.zero, Quaternion.identity);
        // The name is the count before the item is added; with three items already present, the
        // new one is named 3.
        go.name = UIScrollViewController.ContentCount.ToString();
        var informationPrefabController = go.GetComponent<ShareBingoPrefabController>();
        informationPrefabController.Set(data);
        UIScrollViewController.AddItem(go);
        
        // If the list was hidden, it is now shown in place of Description.
        if (UIScrollViewController.gameObject.activeSelf) {
            return;
        }
        
        UIScrollViewController.gameObject.SetActive(true);
        Description.gameObject.SetActive(false);
    }

    private IEnumerator ShowMissionDetailBeforeFadeIn(ShareBingoQuestDetailDto data) {
        // Without data, the detail panel and rows keep what they showed before.
        if (data == null) {
            yield break;
        }

        ShareBingoPrefabController.Set(data, true);
        
        var index = 0;
        // Rows are matched to TeamMembers by position. A row past the last member is cleared
        // through Set with a null member, while a member with no progress entry for this panel
        // leaves its row unchanged.
        foreach (var controller in ShareBingoMemberPrefabControllers) {
            var member =
                _shareBingo.TeamMembers.Skip(index++).Take(1).FirstOrDefault();
            if (member == null) {
                yield return StartCoroutine(controller.Set(null, data, null));
                continue;
            }

            var progress =
                data.Progresses.FirstOrDefault(x => x.Uid == member.Uid);
            if (progress == null) {
                continue;
            }
            
            yield return StartCoroutine(controller.Set(member, data, progress));
        }
    }
}
