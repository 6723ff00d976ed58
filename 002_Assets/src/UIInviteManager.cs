/*
 * Singleton that switches the invite scene between the top, campaign list, invited list, code
 * entry and profile panels. It holds the state the panels share: the InviteGetResult and
 * CurrentCampaign set by InviteTopController, the campaign Id being viewed, and the single profile
 * panel created in Start. Each switch passes GlobalNavigatorController.SwitchPanel the current and
 * next panel, a title, a back action and callbacks that fill the next panel and record it as
 * _currentPanel.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Invite;
using Burst.Shared.Dto.User;
using UnityEngine;

public class UIInviteManager : SingletonMonoBehaviour<UIInviteManager>
{
	public InviteGetResult InviteGetResult { get; set; }

	public InviteTopController TopController;
	public InviteCampaignListController CampaignListController;
	public InviteInvitedListController InvitedListController;
	public InviteInputCodeController InputCodeController;

	private enum Panel
	{
		Top,
		CampaignList,
		InvitedList,
		InputCode,
		Profile,
	}

	private GameObject _currentPanel;
	public Transform ProfileParent;
	public GameObject ProfilePrefab;

	// そのパネルで見ている情報.
	private ProfilePrefabController _profilePrefabController;
	/// <summary>
	/// Campaign Id picked in the campaign list; kept so the invited list can be rebuilt when coming
	/// back from a profile.
	/// </summary>
	private int _seeingInviteId;
	// 現在実施中のキャンペーン.
	public InviteDto CurrentCampaign { get; set; }

	private void Start()
	{
		// The profile panel is created once, hidden, and reused for every profile shown.
		var obj = Instantiate(ProfilePrefab);
		obj.transform.SetParent(ProfileParent.transform, false);
		_profilePrefabController = obj.GetComponent<ProfilePrefabController>();
		_profilePrefabController.gameObject.SetActive(false);

		// Top starts as the current panel, so the first switch hides it.
		TopController.Set();
		_currentPanel = TopController.gameObject;
	}

	public void SwitchToTop()
	{
		SwitchPanel(Panel.Top, GlobalNavigatorSettings.Instance.PageTitle);
	}

	public void SwitchToCampaignList()
	{
		SwitchPanel(Panel.CampaignList, "招待キャンペーン一覧");
	}

	public void SwitchToInvitedList(int inviteId)
	{
		_seeingInviteId = inviteId;
		SwitchPanel(Panel.InvitedList, "招待リスト");
	}

	public void SwitchToInputCode()
	{
		SwitchPanel(Panel.InputCode, "招待コード入力");
	}

	public void SwitchToProfile(int targetUid, string nickname)
	{
		SwitchPanel(Panel.Profile, nickname + "のプロフ", targetUid);
	}

	/// <summary>
	/// targetUid is used only by Panel.Profile; other panels ignore it.
	/// </summary>
	private void SwitchPanel(Panel nextPanel, string title, int targetUid = 0)
	{
		switch (nextPanel)
		{
			case Panel.Top:
				StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { _currentPanel },
					new[] { TopController.gameObject },
					title, string.Empty, null, null, null,
					() =>
					{
						_currentPanel = TopController.gameObject;
					}));
				break;
			case Panel.CampaignList:
				StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { _currentPanel },
					new[] { CampaignListController.gameObject },
					title, string.Empty,
					SwitchToTop, null,
					() =>
					{
						// Reads InviteGetResult, so this panel can only be filled after the top
						// panel has stored the result; the list builds once, since its Set skips a
						// view that is already filled.
						StartCoroutine(CampaignListController.Set(InviteGetResult.Campaigns));
					},
					() =>
					{
						_currentPanel = CampaignListController.gameObject;
					}));
				break;
			case Panel.InvitedList:
				StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { _currentPanel },
					new[] { InvitedListController.gameObject },
					title, string.Empty,
					SwitchToCampaignList, null,
					() =>
					{
						// If no campaign matches the Id, nulls and a cap of 0 are passed, which
						// clears the list and shows the count as 0/0.
						var campaign = InviteGetResult.Campaigns.FirstOrDefault(x => x.Id == _seeingInviteId);
						StartCoroutine(InvitedListController.Set(campaign != null ? campaign.InvitedUsers : null,
							campaign != null ? campaign.Conditions : null,
							campaign != null ? campaign.MaxInviteCount : 0));
					},
					() =>
					{
						_currentPanel = InvitedListController.gameObject;
					}));
				break;
			case Panel.InputCode:
				StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { _currentPanel },
						new[] { InputCodeController.gameObject },
						title, string.Empty,
						SwitchToTop, null,
						() =>
						{
							// Returning here only skips filling the reward text.
							if (CurrentCampaign == null)
							{
								// キャンペーン期間外ならパネル遷移できない.
								return;
							}
							InputCodeController.Set(CurrentCampaign.Conditions);
						},
						() =>
						{
							_currentPanel = InputCodeController.gameObject;
						}));
				break;
			case Panel.Profile:
				// Going back from a profile hides its deck area and returns to the invited list of
				// the same campaign; the same action is also handed to the profile panel itself.
				UnityEngine.Events.UnityAction backAction = () =>
				{
					_profilePrefabController.ProfileDeckParent.SetActive(false);
					SwitchToInvitedList(_seeingInviteId);
				};
				StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] { _currentPanel },
						new[] { _profilePrefabController.gameObject },
					title, string.Empty,
					backAction, null,
						() =>
						{
							_profilePrefabController.Set(targetUid, backAction, false);
						},
						() =>
						{
							_currentPanel = _profilePrefabController.gameObject;
						}));
				break;
		}
	}

	private void OnDestroy()
	{
		// Records InviteScene in the scene history when this manager is destroyed, before the base
		// singleton cleanup.
		GlobalSceneHistory.AddHistory("InviteScene", null);
		base.OnDestroy();
	}
}
