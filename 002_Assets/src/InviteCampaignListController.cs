/*
 * Fills a vertical scroll view with one campaign row per InviteDto, handing each row's
 * InviteCampaignPrefabController its DTO through SetDataToScrollView; empty input or an already
 * filled view ends the coroutine without building anything.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Invite;
using UnityEngine;

public class InviteCampaignListController : MonoBehaviour
{
	public UIScrollViewController UIScrollViewController;
	public GameObject InviteCampaignPrefab;

	public IEnumerator Set(InviteDto[] data)
	{
		if (data == null || !data.Any())
		{
			// データ無し時は何もしない
			yield break;
		}

		// Rows are never cleared here, so a later call keeps the first list even if data differs.
		if (UIScrollViewController.ContentCount > 0)
		{
			// キャッシュが残っていたら生成しない
			yield break;
		}

		yield return StartCoroutine(UIScrollViewController.CreateScrollView(data, InviteCampaignPrefab, SetDataToScrollView, ScrollViewType.Vertical));
	}

	private static void SetDataToScrollView(GameObject targetObj, InviteDto data, int index)
	{
		var controller = targetObj.GetComponentInChildren<InviteCampaignPrefabController>();
		controller.Set(data);
	}
}
