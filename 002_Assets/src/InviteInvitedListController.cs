using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Invite;
using UnityEngine;
using UnityEngine.UI;

public class InviteInvitedListController : MonoBehaviour
{
	public UIScrollViewController UIScrollViewController;
	public GameObject InvitedUserPrefab;
	public Text InvitedCountText;
	private InviteConditionDto[] _currentConditions;

	public System.Collections.IEnumerator Set(UserInviteDto[] data, InviteConditionDto[] currentConditions, int maxInviteCount)
	{
		// With no invited users, the old rows are cleared and only the count is shown as 0 out of
		// the maximum, and the conditions stay as they were.
		if (data == null || !data.Any())
		{
			if (UIScrollViewController.ContentCount > 0)
			{
				UIScrollViewController.ClearContents();
			}
			InvitedCountText.text = string.Format("招待人数：{0}/{1}", 0, maxInviteCount);
			yield break;
		}

		// キャンペーン条件をセットしておく.
		_currentConditions = currentConditions;

		// Unlike the campaign list, this view is rebuilt each time because the campaign being
		// shown can change.
		if (UIScrollViewController.ContentCount > 0)
		{
			UIScrollViewController.ClearContents();
		}

		InvitedCountText.text = string.Format("招待人数：{0}/{1}", data.Count(), maxInviteCount);
		yield return StartCoroutine(UIScrollViewController.CreateScrollView(data, InvitedUserPrefab, SetDataToScrollView, ScrollViewType.Vertical));
	}

	private void SetDataToScrollView(GameObject targetObj, UserInviteDto data, int index)
	{
		var controller = targetObj.GetComponentInChildren<InvitedUserPrefabController>();
		// The rows read _currentConditions, so it has to be set before the scroll view is created.
		StartCoroutine(controller.Set(data, _currentConditions));
	}
}
