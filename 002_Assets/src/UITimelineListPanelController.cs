/*
 * Shows one paged timeline list in a scroll view, with the endpoint chosen in Awake from Type.
 * SetView clears the list, resets paging and, one frame later, calls RequestApi. RequestApi
 * fetches the first batch and hands it to OnSuccess, which shows either the empty message or the
 * entries. Later batches come from the parameterless AddPage, which passes each result to the
 * coroutine AddPage, where an empty batch marks loading complete. _isLoading blocks overlapping
 * requests, _completeLoading stops further paging, and _page rises by one each time a batch is
 * built into the scroll view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Timeline;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイムラインリストパネル管理クラス
/// </summary>
public class UITimelineListPanelController : MonoBehaviour
{
    /// <summary>
    /// 読み込み開始位置
    /// </summary>
    private const float LoadingStartValue = 0.3f;

    /// <summary>
    /// スクロールビュー親
    /// </summary>
    public GameObject ScrollView;
    
    /// <summary>
    /// UIスクロールビュー親
    /// </summary>
    public UIScrollViewController UIScrollViewController;

    /// <summary>
    /// スクロールバー
    /// </summary>
    public Scrollbar Scrollbar;
    
    /// <summary>
    /// 取得できるデータないときにでる文字
    /// </summary>
    public Text Empty;

    /// <summary>
    /// タイムラインエントリプレハブ
    /// </summary>
    public GameObject TimelineEntryPrefab;
    
    /// <summary>
    /// リストのタイプ
    /// </summary>
    public TimelineListType Type;
    
    /// <summary>
    /// 取得できるデータないときにでる文字(フレンド)
    /// </summary>
    public string EmptyText; 
    
    /// <summary>
    /// apiのURL
    /// </summary>
    public string ApiUrl; 

    /// <summary>
    /// ローディングページ
    /// </summary>
    private int _page = 1;
    
    /// <summary>
    /// 読み込み完了かどうか
    /// </summary>
    private bool _completeLoading;

    /// <summary>
    /// 読み込み中かどうか
    /// </summary>
    private bool _isLoading;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Any other Type leaves ApiUrl at its inspector value.
        switch (Type)
        {
            case TimelineListType.人気:
                ApiUrl = "api/TimelineApi/GetRankingList/";
                break;
            case TimelineListType.フレンドとチーム:
                ApiUrl = "api/TimelineApi/GetFriendAndTeamList/";
                break;
            case TimelineListType.新着:
                ApiUrl = "api/TimelineApi/GetNewArrivalList/";
                break;
        }
    }

    /// <summary>
    /// 表示内容を差し替える
    /// </summary>
    public IEnumerator SetView()
    {
        UIScrollViewController.ClearContents();
        // Setting _page back to 1 marks that no batch is built yet, which also keeps AddPage from
        // fetching until the first batch lands.
        _page = 1;
        _completeLoading = false;

        // 1フレーム待つ
        yield return null;

        RequestApi();
    }

    /// <summary>
    /// 成功時処理
    /// </summary>
    /// <param name="datas">データ</param>
    public IEnumerator OnSuccess(TimelineEntryDto[] datas)
    {
        // An empty first batch shows EmptyText and hides the scrollbar. CreateScrollView is not
        // run, so _page stays at 1 and no further pages are fetched.
        if (!datas.Any())
        {
            Empty.gameObject.SetActive(true);
            Scrollbar.gameObject.SetActive(false);
            Empty.text = EmptyText;
        }
        else
        {
            Empty.gameObject.SetActive(false);
            Scrollbar.gameObject.SetActive(true);
            yield return StartCoroutine(CreateScrollView(datas));
        }
        
        // This is cleared here as well because the empty branch never reaches CreateScrollView.
        _isLoading = false;

        // Ends the loading display started in RequestApi; AddPage starts none, so only the first
        // batch calls this.
        GlobalNavigatorController.Instance.EndLoading();
    }

    /// <summary>
    /// ページ追加
    /// </summary>
    /// <param name="data">データ</param>
    public IEnumerator AddPage(TimelineEntryDto[] data)
    {
        // An empty later batch means no more pages. _completeLoading then blocks AddPage and
        // OnScrollPosition until SetView resets it.
        if (!data.Any())
        {
            _completeLoading = true;
            _isLoading = false;
            yield break;
        }

        yield return StartCoroutine(CreateScrollView(data));
        _isLoading = false;
    }

    /// <summary>
    /// スクロールビュー作成
    /// </summary>
    /// <param name="datas">データ</param>
    public IEnumerator CreateScrollView(TimelineEntryDto[] datas)
    {
        // If the panel object is inactive, nothing is built and _page does not advance.
        if (!gameObject.activeSelf) yield break;
        
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                datas,
                TimelineEntryPrefab,
                (go, data, _)
                    => SetDataToScrollView(go, data, _),
                Assets.Scripts.Core.ScrollViewType.Vertical));
        // Example: the first batch moves _page to 2, so the next AddPage requests ApiUrl followed
        // by 2, then 3, and so on.
        _page++;
        _isLoading = false;
    }

    /// <summary>
    /// スクロールビューへの設定
    /// </summary>
    /// <param name="targetObj">対象のオブジェクト</param>
    /// <param name="data">データ</param>
    /// <param name="index">位置</param>
    private void SetDataToScrollView(GameObject targetObj, TimelineEntryDto data, int index)
    {
        // Each entry prefab needs a TimelineEntryPrefabController on itself or a child. Its Set
        // runs as a coroutine on this panel.
        var tec = targetObj.GetComponentInChildren<TimelineEntryPrefabController>();
        StartCoroutine(tec.Set(data));
    }

    /// <summary>
    /// スクロール初期位置の値(1が一番上)
    /// </summary>
    /// <param name="value">現在のスクロールビューの位置</param>
    private void OnScrollPosition(float value)
    {
        // 読み込み中、読み込み完了、初回未読み込みならスルー
        if (_isLoading || _completeLoading || _page == 1) return;

        // 読み込み開始位置より下にスクロールしたら次ページ読み込み
        if (value > new[] { Scrollbar.size, LoadingStartValue }.Min()) return;

        // 次ページの読み込み
        AddPage();
    }

    #region api送信

    /// <summary>
    /// タイムラインリスト取得API
    /// </summary>
    private void RequestApi()
    {
        // A negative Gold value returns before any loading state or display is set.
        if (GlobalObject.Instance.UserInfo.Gold < 0)
        {
            return;   
        }
        
        // Keeps a second first-batch request from starting while one is in flight.
        if (_isLoading) return;

        _isLoading = true;

        GlobalNavigatorController.Instance.StartLoading();

        // The first request always appends 0 to ApiUrl, while AddPage appends _page. On error,
        // _isLoading is cleared first, then the exception and this method go to ApiUtil.OnFail.
        ObservableAPI.GetApiAsync<TimelineEntryDto[]>(ApiUrl + 0).Subscribe(
            x => { StartCoroutine(OnSuccess(x)); }, ex =>
            {
                _isLoading = false;
                ApiUtil.OnFail(ex, RequestApi);
            });
    }

    /// <summary>
    /// 追加ページ読み込むAPI
    /// </summary>
    private void AddPage()
    {
        // Nothing is fetched until the first batch has been built and _page has moved past 1.
        if (_page == 1) return;

        if (GlobalObject.Instance.UserInfo.Gold < 0)
        {
            return;   
        }

        if (_isLoading || _completeLoading) return;
        
        _isLoading = true;

        // No loading display is started for later pages. On error, _isLoading is cleared and this
        // method is passed to ApiUtil.OnFail.
        ObservableAPI.GetApiAsync<TimelineEntryDto[]>(ApiUrl + _page).Subscribe(x =>
        {
            StartCoroutine(AddPage(x));
        }, ex =>
        {
            _isLoading = false;
            ApiUtil.OnFail(ex, AddPage);
        });
    }

    #endregion
}
