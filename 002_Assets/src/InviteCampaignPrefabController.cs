/*
 * Renders one campaign row: numbered title, start date, invited count against the cap, and a click
 * handler that opens that campaign's invited list through UIInviteManager.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Invite;
using UnityEngine;
using UnityEngine.UI;

public class InviteCampaignPrefabController : MonoBehaviour
{

	public Text CampaignNameText;
	public Text StartDateText;
	public Text InvitedCountText;
	public Button Button;

	public void Set(InviteDto campaign)
	{
		CampaignNameText.text = string.Format("第{0}回招待キャンペーン", campaign.Id);
		StartDateText.text = campaign.StartDate.ToString("yyyy年MM月dd日～");
		// With 2 invited users and a cap of 5, this shows a yellow 2 followed by /5人.
		InvitedCountText.text = string.Format("<color={0}>{1}</color>/{2}人", "#FFDC00", campaign.InvitedUsers.Count(), campaign.MaxInviteCount);
		Button.OnClickResistOverlapAction(() =>
		{
			// 招待者一覧へ遷移
			UIInviteManager.Instance.SwitchToInvitedList(campaign.Id);
		});
	}
}
