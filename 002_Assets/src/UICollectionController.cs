/*
 * Shows a character collection for either the profile being viewed or the signed-in user, and
 * opens a detail view for a chosen character. Enabling the component fetches the collection list
 * and shows the got/total count. It then fills a scroll view 50 entries per page, using a pager
 * with wrap-around arrows when there is more than one page. Choosing a character fetches its
 * details into one reused detail object and switches the panels; its close callback switches back.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Profile;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UICollectionController : MonoBehaviour {
	public GameObject ListPanel;
	public GameObject DetailPanel;
	public UIScrollViewController UIScrollViewController;
	public Text CountText;
	public GameObject CollectIconPrefab;
	public GameObject CharacterDetailPrefab;
	private int _targetUid;
	private GameObject _detailObj;
	private int _totalCount;
	private int _getCount;
	private int _currentPage;
	private int _maxPage;
	private CollectionItemDto[] _collections;
	private IEnumerator _scrollViewCoroutine;

	/// <summary>
	/// A non-zero ProfileTargetUid wins; zero falls back to the user's own Uid, which then feeds
	/// both API calls.
	/// </summary>
	public void Set() {
		_targetUid = GlobalObject.Instance.ProfileTargetUid != 0 ?
			GlobalObject.Instance.ProfileTargetUid :
			GlobalObject.Instance.UserInfo.Uid;
		RequestApi();
	}
	/// <summary>
	/// Each time the object is enabled, the collection is fetched again.
	/// </summary>
	private void OnEnable() {
		Set();
	}

	private void RequestApi() {
		ObservableAPI.GetApiAsync<CollectionItemDto[]>(string.Format("api/ProfileApi/GetCollection?Uid={0}", _targetUid))
			.Subscribe(OnRequestSuccess, OnFail);
	}

	/// <summary>
	/// 図鑑のキャラクター詳細を開く
	/// </summary>
	public void RequestDetail(int characterId) {
		// The detail prefab is built once and reused; false keeps its local layout under
		// DetailPanel.
		if (_detailObj == null) {
			_detailObj = Instantiate(CharacterDetailPrefab);
			_detailObj.transform.SetParent(DetailPanel.transform, false);
		}
		ObservableAPI.GetApiAsync<UserCollectionDto>(string.Format("api/ProfileApi/GetCollectionDetail?Uid={0}&CharacterId={1}", _targetUid, characterId))
			.Subscribe(OnSuccessDetail, OnFailDetail);
	}

	private IEnumerator OnSuccess(CollectionItemDto[] data) {
		_collections = data;

		_totalCount = _collections.Count();
		_getCount = _collections.Count(x => x.IsGot);
		CountText.text = string.Format("{0} / {1}", _getCount, _totalCount);

		_currentPage = 1;
		// Ceiling division by 50: 120 items give 2 + 1 = 3 pages, 100 give 2, and 0 give 0, which
		// Display treats as the single-page case.
		_maxPage = _totalCount % 50 != 0 ? _totalCount / 50 + 1 : _totalCount / 50;

		_scrollViewCoroutine = Display();
		yield return StartCoroutine(_scrollViewCoroutine);
	}

	private void SetDataToScrollView(GameObject targetObj, CollectionItemDto data, int index) {
		targetObj.GetComponent<UICollectIconPrefabController>().Set(data, this);
		// The sibling index follows CharacterId, so icons are ordered by id rather than by their
		// position in the data.
		targetObj.name = data.CharacterId.ToString();
		targetObj.transform.SetSiblingIndex(data.CharacterId);
	}

	/// <summary>
	/// Passed to the detail controller as its close callback; it restores the footer and returns
	/// from the detail panel to the list.
	/// </summary>
	public void ChangeCollection() {
		GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
		StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
			new[] { DetailPanel },
			new[] { ListPanel },
			"図鑑",
			GlobalNavigatorSettings.Instance.PageSubTitle,
			GlobalSceneHistory.Back));
	}

	public void OnSuccessDetail(UserCollectionDto collection) {
		_detailObj.SetActive(true);
		GlobalNavigatorSettings.Instance.ShowGlobalHeader = true;
		GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
		StartCoroutine(
			GlobalNavigatorController.Instance.SwitchPanel(
				new[] { ListPanel },
				new[] { DetailPanel },
				"キャラクター詳細",
				string.Empty,
				onBeforeFadeIn: () => {
					var controller = _detailObj.GetComponent<CharacterDetailPrefabController>();
					controller.Set(collection.Character, ChangeCollection, false, collection.StatusTypes);
				}));
	}

	private void MoveLeft() {
		// Wraps around: with 3 pages, going left from page 1 lands on page 3.
		_currentPage = _currentPage == 1 ? _maxPage : _currentPage -= 1;
		ResetDisplay();
	}

	private void MoveRight() {
		// Going right from the last page returns to page 1.
		_currentPage = _currentPage == _maxPage ? 1 : _currentPage += 1;
		ResetDisplay();
	}

	public void ResetDisplay(bool bySorted = false) {
		UIScrollViewController.ClearContents();

		_maxPage = _collections.Count() % 50 != 0
			? _collections.Count() / 50 + 1
			: _collections.Count() / 50;

		// A single page or a re-sort restarts at page 1; otherwise the current page is kept.
		_currentPage = _maxPage == 1 || bySorted ? 1 : _currentPage;

		StartCoroutine(Display());
	}

	private IEnumerator Display() {
		// With zero or one page, a plain vertical list is used, and no arrow callbacks are passed.
		if (_maxPage <= 1) {
			yield return StartCoroutine(UIScrollViewController.CreateScrollView(
				_collections.Paginate(50, _currentPage),
				CollectIconPrefab,
				SetDataToScrollView,
				ScrollViewType.Vertical));
		}
		else {
			yield return StartCoroutine(UIScrollViewController.CreateScrollView(
				_collections.Paginate(50, _currentPage),
				CollectIconPrefab,
				SetDataToScrollView,
				ScrollViewType.VerticalPager,
				MoveLeft,
				MoveRight));
		}
	}

	private void OnRequestSuccess(CollectionItemDto[] dto) {
		StartCoroutine(OnSuccess(dto));
	}

	private void OnFail(Exception ex) {
		ApiUtil.OnFail(ex, RequestApi, false, false, null, null);
	}

	private void OnFailDetail(Exception ex) {
		ApiUtil.OnFail(ex, RequestApi, false, false, null, null);
	}
}
