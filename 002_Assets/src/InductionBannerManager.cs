/*
 * Builds a vertical scroll list of induction banners from an InductionBannerGetResultDto, then
 * fades the scene in. Each row is filled by passing its banner DTO to the
 * InductionBannerPrefabController in that row's children.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Home;
using UnityEngine;

public partial class InductionBannerManager : MonoBehaviour
{
	public UIScrollViewController UIScrollViewController;
	public GameObject InductionBannerPrefab;

	void Start()
	{
		RequestApi();
	}

	private IEnumerator OnSuccess(InductionBannerGetResultDto result)
	{
		//バナー一覧を作成してから画面表示
		yield return StartCoroutine(UIScrollViewController.CreateScrollView(
			result.InductionBanners,
			InductionBannerPrefab,
			SetExchangeItemDataToScrollView,
			ScrollViewType.Vertical,
			null,
			null));

		yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
	}

	private static void SetExchangeItemDataToScrollView(GameObject targetObj, InductionBannerDto data, int index)
	{
		var bannerPrefabController =
			targetObj.GetComponentInChildren<InductionBannerPrefabController>();

		bannerPrefabController.Set(data);
	}
}
