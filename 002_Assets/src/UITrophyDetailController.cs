/*
 * Shows the trophies of the category chosen on the trophy screen. SetDetailArea finds that
 * category in the parent controller's array, writes earned/total counts overall and per grade,
 * keeps the trophy list, and builds the scroll view. The four grade buttons rebuild the same view
 * from the kept list, either unfiltered or limited to one grade. Every button is ignored until a
 * list has been kept, and each rebuild hides the rows behind a loading panel until the build
 * finishes.
 */
using Burst.Shared.Dto.Profile;
using static Burst.Shared.Common.AppCode;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using UniRx;

/// <summary>
/// トロフィー画面の詳細を管理するスクリプト.
/// </summary>
public class UITrophyDetailController : MonoBehaviour
{
	public CanvasGroup ScrollPanelCanvasGroup;

	public GameObject LoadingPanel;

	public UIScrollViewController UIScrollViewController;

	public Text CategoryNameText;

	public Button AllButton;
	public Button GoldButton;
	public Button SilverButton;
	public Button BronzeButton;

	public Text AllCountText;
	public Text GoldCountText;
	public Text SilverCountText;
	public Text BronzeCountText;

	public GameObject TrophyDetailPrefab;

	public GameObject LoadingImagePrefab;

	/// <summary>
	/// Null until SetDetailArea first runs. The button guards in Start check this, so clicks before
	/// then do nothing.
	/// </summary>
	private UserTrophyDto[] _userTrophys;

	private GameObject _loadingImageObj;

	private void Start()
	{
		// Where drops clicks for which the guard returns false, so the handlers never see a null
		// list.
		AllButton.OnClickAsObservable().Where(CanShowAll).Subscribe(OnClickAllButton);
		GoldButton.OnClickAsObservable().Where(CanShowGold).Subscribe(OnClickGoldButton);
		SilverButton.OnClickAsObservable().Where(CanShowSilver).Subscribe(OnClickSilverButton);
		BronzeButton.OnClickAsObservable().Where(CanShowBronze).Subscribe(OnClickBronzeButton);
	}

	/// <summary>
	/// 詳細画面を設定する.
	/// </summary>
	public void SetDetailArea()
	{
		var manager = GetComponentInParent<UITrophyController>();

		// First throws if no entry matches, so Category must name a category present in the latest
		// fetch.
		var data = manager.Categorys.First(x => x.TrophyCategory == manager.Category);
		CategoryNameText.text = data.TrophyCategory.ToString();

		this._userTrophys = data.UserTrophys;

		this.AllCountText.text = string.Format("{0}/{1}", this._userTrophys.Count(x => x.IsGet), this._userTrophys.Count());
		// Each grade line counts earned trophies of that grade over all trophies of that grade, so
		// 2 earned of 5 gold gives "2/5".
		this.GoldCountText.text = string.Format("{0}/{1}", this._userTrophys.Count(x => x.TrophyMaster.TrophyGrade == TrophyGrade.金 && x.IsGet), this._userTrophys.Count(x => x.TrophyMaster.TrophyGrade == TrophyGrade.金));
		this.SilverCountText.text = string.Format("{0}/{1}", this._userTrophys.Count(x => x.TrophyMaster.TrophyGrade == TrophyGrade.銀 && x.IsGet), this._userTrophys.Count(x => x.TrophyMaster.TrophyGrade == TrophyGrade.銀));
		this.BronzeCountText.text = string.Format("{0}/{1}", this._userTrophys.Count(x => x.TrophyMaster.TrophyGrade == TrophyGrade.銅 && x.IsGet), this._userTrophys.Count(x => x.TrophyMaster.TrophyGrade == TrophyGrade.銅));

		StartCoroutine(this.CreateScrollView(this._userTrophys));
	}

	private IEnumerator CreateScrollView(IEnumerable<UserTrophyDto> datas)
	{
		// Alpha 0 hides the rows while they are built, and the loading panel shows in their place.
		this.ScrollPanelCanvasGroup.alpha = 0;
		this.LoadingPanel.SetActive(true);

		this.UIScrollViewController.ClearContents();
		// Visibility is restored only after this build coroutine has finished.
		yield return StartCoroutine(this.UIScrollViewController.CreateScrollView(datas, this.TrophyDetailPrefab, SetDataToScrollView, ScrollViewType.Vertical));

		this.LoadingPanel.SetActive(false);
		this.ScrollPanelCanvasGroup.alpha = 1f;
	}

	private static void SetDataToScrollView(GameObject targetObj, UserTrophyDto data, int index)
	{
		targetObj.GetComponent<UITrophyDetailPrefabController>().Set(data);
	}

	private bool CanShowAll(Unit unit)
	{
		return this._userTrophys != null;
	}

	/// <summary>
	/// 全てのボタンが押された時の処理
	/// </summary>
	private void OnClickAllButton(Unit unit)
	{
		StartCoroutine(this.CreateScrollView(this._userTrophys));
	}

	private bool CanShowGold(Unit unit)
	{
		return this._userTrophys != null;
	}

	/// <summary>
	/// ゴールドのみボタンが押された時の処理
	/// </summary>
	private void OnClickGoldButton(Unit unit)
	{
		// The Where filter is lazy and runs over the kept array when the scroll view enumerates
		// it.
		StartCoroutine(this.CreateScrollView(this._userTrophys.Where(x => x.TrophyMaster.TrophyGrade == TrophyGrade.金)));
	}

	private bool CanShowSilver(Unit unit)
	{
		return this._userTrophys != null;
	}

	/// <summary>
	/// シルバーのみボタンが押された時の処理
	/// </summary>
	private void OnClickSilverButton(Unit unit)
	{
		StartCoroutine(this.CreateScrollView(this._userTrophys.Where(x => x.TrophyMaster.TrophyGrade == TrophyGrade.銀)));
	}

	private bool CanShowBronze(Unit unit)
	{
		return this._userTrophys != null;
	}

	/// <summary>
	/// ブロンズのみボタンが押された時の処理
	/// </summary>
	private void OnClickBronzeButton(Unit unit)
	{
		StartCoroutine(this.CreateScrollView(this._userTrophys.Where(x => x.TrophyMaster.TrophyGrade == TrophyGrade.銅)));
	}
}
