/*
 * Builds the trophy screen's category list: it takes the category array held by the parent trophy
 * controller and lays out one prefab row per entry in a vertical scroll view.
 */
using Burst.Shared.Dto.Profile;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using UnityEngine;

/// <summary>
/// トロフィーのカテゴリを設定するスクリプト.
/// </summary>
public class UITrophyCategoryController : MonoBehaviour
{
	public UIScrollViewController UIScrollViewController;
	public GameObject TrophyCategoryPrefab;


	/// <summary>
	/// カテゴリーエリアを設定する.
	/// </summary>
	public void SetCategoryArea()
	{
		var trophyController = GetComponentInParent<UITrophyController>();
		var datas = trophyController.Categorys;

		this.UIScrollViewController.ClearContents();
		StartCoroutine(this.UIScrollViewController.CreateScrollView(datas, this.TrophyCategoryPrefab, SetDataToScrollView, ScrollViewType.Vertical));
	}

	private static void SetDataToScrollView(GameObject targetObj, TrophyCategoryDto data, int index)
	{
		// Each row prefab must carry a UITrophyCategoryPrefabController, which keeps the category
		// and fills the row's texts.
		targetObj.GetComponent<UITrophyCategoryPrefabController>().Set(data);
	}
}
