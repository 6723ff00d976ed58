/*
 * Runs the help screen as three pages: Category, SubCategory and Detail. RequestApi fetches the
 * HelpDto list and fills the category list. When the scene was reached from Contact through FAQ,
 * it opens category 1's sub-list at once. Choosing a sub-category row calls SwitchHelpDetail,
 * which switches panels and then loads a prefab from an asset bundle under Parent. _currentPage is
 * the shared state. SwitchPanel sets it, Back maps it to the page before, and the load callback
 * checks it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Help;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public partial class UIHelpManager : SingletonMonoBehaviour<UIHelpManager>
{
	public Transform Parent;
	
	public GameObject CategoryPanel;
	public GameObject SubCategoryPanel;
	
	public UIScrollViewController CategoryUIScrollViewController;
	public GameObject CategoryPrefab;

	public UIScrollViewController SubCategoryUIScrollViewController;
	public GameObject SubCategoryPrefab;

	public Font Font;

	/// <summary>
	/// This is the detail instance now shown. Back destroys it when it leaves the Detail page.
	/// </summary>
	private GameObject _helpDetail;
	private string _targetDetailName;

	private UnityAction _fromContactBackAction;
	private TransitionFromContact _transitionFromContact;

	private HelpPage _currentPage = HelpPage.Category;


	// Use this for initialization
	void Start()
	{
		RequestApi();
	}

	/// <summary>
	/// Arriving from Contact, the back buttons lead back there through the action the scene was
	/// loaded with; by FAQ, the FAQ category (1) opens at once.
	/// </summary>
	private void RequestApi()
	{
		// The flag is copied and then reset to None, so the global value is used once. The copy in
		// the field steers the back buttons for the rest of this scene.
		_transitionFromContact = GlobalObject.Instance.TransitionFromContact;
		_fromContactBackAction = SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SubscribedBackButtonAction;
		GlobalObject.Instance.TransitionFromContact = TransitionFromContact.None;
		// If the request fails, ApiUtil.OnFail receives RequestApi as the action to run again.
		ObservableAPI.GetApiAsync<HelpDto[]>("api/HelpApi/Get")
			.Subscribe(x => StartCoroutine(OnSuccessShow(x)), ex => ApiUtil.OnFail(ex, RequestApi));
	}

	private IEnumerator OnSuccessShow(HelpDto[] data)
	{
		yield return StartCoroutine(OnSuccess(data));
		// The FAQ category is the first entry whose Category is 1. If there is none, the category
		// list stays in view.
		var faq = data.FirstOrDefault(x => x.Category == 1);
		if (_transitionFromContact == TransitionFromContact.Faq && faq != null)
		{
			ShowSubCategory(faq.Name, faq.HelpDetails);
		}
	}

	private IEnumerator OnSuccess(HelpDto[] data)
	{
		//次ページ表示用データの用意
		//終了後、サブカテゴリシーンへ行き先情報をパス

		yield return StartCoroutine(CategoryUIScrollViewController.CreateScrollView(
			data,
			CategoryPrefab,
			SetDataToCategoryScrollView,
			ScrollViewType.Vertical,
			null,
			null));
	}

	private static void SetDataToCategoryScrollView(GameObject targetObj, HelpDto data, int index)
	{
		//データはカテゴリ（カテゴリ名＋アコーディオンリスト）
		var categoryPrefabController =
			targetObj.GetComponent<UIHelpCategoryPrefabController>();

		categoryPrefabController.Set(data);
	}

	public void ShowSubCategory(string categoryName, HelpDetailDto[] data)
	{
		SwitchPanel(HelpPage.SubCategory, categoryName, beforeFadeIn: () =>
		{

			//サブカテゴリ（問題の一覧）を表示
			SubCategoryUIScrollViewController.ClearContents();

			// The list is cleared first, so an empty array leaves an empty panel rather than the
			// previous category's rows.
			if (data.Any())
			{
				StartCoroutine(SubCategoryUIScrollViewController.CreateScrollView(data,
					SubCategoryPrefab,
					SetDataToSubCategoryScrollView,
					ScrollViewType.Vertical,
					null,
					null));
			}
		});

	}

	private static void SetDataToSubCategoryScrollView(GameObject targetObj, HelpDetailDto data, int index)
	{
		var categoryPrefabController =
			targetObj.GetComponent<UIHelpSubCategoryPrefabController>();

		categoryPrefabController.Set(data);
	}


	public void SwitchHelpDetail(HelpDetailDto data)
	{
		SwitchPanel(HelpPage.Detail, data.Name, beforeFadeIn:() =>
		{
			//カテゴリ＋カテゴリ内の問題番号からバンドル読み込み
			StartCoroutine(LoadHelpDetail(data));
		});
	}

	private IEnumerator LoadHelpDetail(HelpDetailDto data)
	{
		var assetBundleStruct = AssetBundlePath.HelpScene(data.Category, data.SubCategory);

		// The expected prefab name is built from both numbers: Category 2 and SubCategory 5 give
		// "2_5".
		_targetDetailName = string.Concat(data.Category, "_", data.SubCategory);

		yield return ObservableAssetBundle.LoadAssetBundleAsync<GameObject>(assetBundleStruct)
			//retry係
			.OnErrorRetry((Exception ex) =>
			{
			},
				3,
				TimeSpan.FromSeconds(2)
			)
			.Where(prefab => prefab && Parent)
			.StartAsCoroutine(prefab =>
			{
				// A late result is discarded when another detail has been requested since (name
				// mismatch) or the user has already left the Detail page.
				if (!prefab || (prefab.name != _targetDetailName) || (_currentPage != HelpPage.Detail))
				{
					return;
				}

				//インスタンス作成＋親子付け
				_helpDetail = Object.Instantiate(prefab);
				_helpDetail.transform.SetParent(Parent, false);

				//フォント指定
				_helpDetail.GetComponentsInChildren<Text>().ForEach(x => { x.font = Font; });

				var canvasGroup = _helpDetail.GetOrAddComponent<CanvasGroup>();
				
				// The canvas starts hidden so that ShowCanvasCoroutine can fade it in.
				canvasGroup.Hide(); 

				StartCoroutine(GlobalNavigatorController.ShowCanvasCoroutine(canvasGroup));

				// This ends the loading overlay that the sub-category row started before it called
				// SwitchHelpDetail.
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
			}, ex =>
			{
				SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

				//エラーモーダル（再挑戦or戻る）
				NoticeManager.Instance.Error(
					string.Join(Environment.NewLine,
						"ヘルプのダウンロードに失敗しました。", "通信環境の良いところで再度お試しください。"),
					Back
					, "戻る");
			});

		//アセットバンドルを消す
		AssetBundleManager.UnloadAssetBundle(assetBundleStruct.AssetBundlePath, false);
	}

	/// <summary>
	/// ヘルプ用パネル切り替え
	/// </summary>
	/// <param name="nextPage"></param>
	/// <param name="titleText"></param>
	/// <param name="beforeFadeIn"></param>
	public void SwitchPanel(HelpPage nextPage, string titleText, UnityAction beforeFadeIn = null)
	{
		// The page is set before the panel switch, so Back and the load callback see the new page
		// at once.
		_currentPage = nextPage;

		switch (_currentPage)
		{
			case HelpPage.Category:
				// Back from the category list goes to HomeScene, unless the scene came from
				// Contact through Help. In that case it uses the stored back action.
				var categoryUnityAction = (_transitionFromContact != TransitionFromContact.Help)
					? new UnityAction(() =>
						 {
							 SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
						 }
					)
					: _fromContactBackAction;

				StartCoroutine(
					SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
						new[] { SubCategoryPanel },
						new[] { CategoryPanel },
						"ヘルプ",
						string.Empty,
						categoryUnityAction));
				break;
			case HelpPage.SubCategory:
				// Back from a sub-category goes to the category list, unless the scene came from
				// Contact through FAQ.
				var subCategoryUnityAction = (_transitionFromContact != TransitionFromContact.Faq)
					? new UnityAction(Back)
					: _fromContactBackAction;
				//サブカテゴリからの戻る
				StartCoroutine(
					   SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
						   new[] { CategoryPanel },
						   new[] { SubCategoryPanel },
						   titleText,
						   string.Empty,
						   subCategoryUnityAction,
						   onBeforeFadeIn: beforeFadeIn));
				break;
			// No panel is shown here because the detail instance is added under Parent. The
			// SubCategory panel is hidden.
			case HelpPage.Detail:
				//ヘルプ詳細ウィンドウを開く前後に一時的に行動不能になる
				//サブカテゴリの行き先はサブカテゴリのまま
				StartCoroutine(
					SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
						new[] { SubCategoryPanel },
						null,
						titleText,
						string.Empty,
						Back,
						onBeforeFadeIn: beforeFadeIn));
				break;
		}
	}

	/// <summary>
	/// Maps the current page to the page before it. Detail returns to SubCategory and destroys the
	/// shown instance. Every other page returns to Category. The title is taken from the
	/// navigator's PreviousTitle.
	/// </summary>
	private void Back()
	{
		//共通の出口点なのでステートでどうにかする
		var next = HelpPage.Category;
		switch (_currentPage)
		{
			case HelpPage.Category:
			case HelpPage.SubCategory:
				next = HelpPage.Category;
				break;
			case HelpPage.Detail:
				if (_helpDetail)
				{
					Destroy(_helpDetail);
				}
				next = HelpPage.SubCategory;
				break;
		}
		//タイトル部分をとりあえず上の行からぶっこぬいておく
		SwitchPanel(next, SingletonMonoBehaviour<GlobalNavigatorController>.Instance.PreviousTitle);
	}

	public enum HelpPage
	{
		Category,
		SubCategory,
		Detail
	}

	protected override void OnDestroy()
	{
		// HelpScene is recorded in the scene history before the base cleanup runs.
		GlobalSceneHistory.AddHistory("HelpScene", null);

		base.OnDestroy();
	}
}
