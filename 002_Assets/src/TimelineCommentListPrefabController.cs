/*
 * Shows the comments of one timeline entry as a scroll view, cached per page with 20 comments to a
 * page. Set resets the state and calls RequestApi. OnSuccess stores a fetched page in
 * _commentsDict and calls ResetDisplay, which recomputes the page count and starts the Display
 * coroutine. Display waits until the current page is cached, then builds the scroll view. The
 * arrow callbacks MoveLeft and MoveRight wrap around the pages and fetch only pages that are not
 * yet cached. DeleteComment is called from a comment row after the server delete succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Timeline;
using UniRx;                                                        
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイムラインのコメントの一覧表示を取り扱うコンポーネント
/// </summary>
public partial class TimelineCommentListPrefabController : MonoBehaviour
{
    // 戻るボタン
    public Button BackButton;

    // スクロールビューを扱うコント
    public UIScrollViewController ScrollViewController;

    // コメントのプレハブ
    public GameObject CommentPrefab;

    // 親のエントリーのコントローラー
    private TimelineEntryPrefabController _targetEntryController;
    
    // コメントのディクショナリー
    // 表示中のページのみ値を持つ
    private Dictionary<int, List<TimelineCommentDto>> _commentsDict;
    
    // 現在のページ
    private int _currentPage;
    
    // 最大ページ
    private int _maxPage;

    /// <summary>
    /// エントリーのコメント总数
    /// </summary>
    private int TotalCount
    {
        get
        {
            // The page count follows the entry's CommentCount, not the size of the cached lists.
            return _targetEntryController.Entry.CommentCount;
        }
    }

    /// <summary>
    /// スタート
    /// </summary>
    private void Start()
    {
        // Binds the back button to GlobalSceneHistory.Back, passing 2f along with it.
        BackButton.OnClickResistOverlapAction(GlobalSceneHistory.Back, 2f);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="targetEntryController">親のエントリーのコントローラー</param>
    /// <param name="backAction">戻るボタンのアクション</param>
    public void Set(TimelineEntryPrefabController targetEntryController, System.Action backAction)
    {
        GlobalSceneHistory.AddAction(backAction);
        // Each Set starts over at page 1 with an empty cache, and clears the scroll view so rows
        // from the previous entry do not remain.
        _currentPage = 1;
        _commentsDict = new Dictionary<int, List<TimelineCommentDto>>();
        _targetEntryController = targetEntryController;
        ScrollViewController.ClearContents();
        RequestApi();
    }

    /// <summary>
    /// API通信成功後
    /// </summary>
    /// <param name="data">取得データ</param>
    private void OnSuccess(CommentsDto data)
    {
        // A page that is already cached is kept as it is, so a second response for the same page
        // is dropped, but the display is still refreshed.
        if (!_commentsDict.ContainsKey(data.Page))
        {
            _commentsDict[data.Page] = data.Comments.ToList();
        }
        ResetDisplay();
    }

    /// <summary>
    /// スクロールビューに投稿を取り付ける
    /// </summary>
    /// <param name="targetObj">対象のオブジェクト</param>
    /// <param name="data">取得データ</param>
    /// <param name="index">リスト番号</param>
    private void SetDataToScrollView(GameObject targetObj, TimelineCommentDto data, int index)
    {
        var comment = targetObj.GetComponentInChildren<TimelineCommentPrefabController>();
        comment.Set(data, _targetEntryController);
    }

    /// <summary>
    /// コメント削除時のリロード
    /// </summary>
    /// <param name="id">コメントID</param>
    public void DeleteComment(long id)
    {
        // Only the cached list of the current page is updated; other cached pages keep their old
        // contents.
        if (_commentsDict.ContainsKey(_currentPage))
        {
            // 現在のページのみ反映する
            var obj = _commentsDict[_currentPage].FirstOrDefault(x => x.Id == id);
            if (obj != null)
            {
                _commentsDict[_currentPage].Remove(obj);

                if (!_commentsDict[_currentPage].Any())
                {
                    // データが無くなった場合はリフレッシュ
                    _commentsDict = new Dictionary<int, List<TimelineCommentDto>>();
                    _currentPage = 1;
                    // When the last comment of the page is removed, the whole cache is dropped and
                    // page 1 is fetched again.
                    RequestApi();
                }
            }
        }
    }

    /// <summary>
    /// 左矢印のアクション
    /// </summary>
    private void MoveLeft()
    {
        // Going left from page 1 wraps around to _maxPage, for example from 1 to 3 when there are
        // three pages.
        _currentPage = _currentPage == 1 ? _maxPage : _currentPage = _currentPage - 1;
        if (_commentsDict.ContainsKey(_currentPage))
        {
            // 既に情報があればそのまま表示
            ResetDisplay();
        }
        else
        {
            // 情報が無ければAPI向かう
            RequestApi();
        }
    }

    /// <summary>
    /// 右矢印のアクション
    /// </summary>
    private void MoveRight()
    {
        // Going right from the last page wraps around to page 1.
        _currentPage = _currentPage == _maxPage ? 1 : _currentPage = _currentPage + 1;
        if (_commentsDict.ContainsKey(_currentPage))
        {
            // 既に情報があればそのまま表示
            ResetDisplay();
        }
        else
        {
            // 情報が無ければAPI向かう
            RequestApi();
        }
    }

    /// <summary>
    /// 表示のリセット
    /// </summary>
    public void ResetDisplay()
    {
        ScrollViewController.ClearContents();
        // Ceiling of TotalCount/20; for example, 45 gives 45/20=2 plus 1, so 3 pages, while 40
        // gives exactly 2.
        _maxPage = TotalCount % 20 != 0 ? TotalCount / 20 + 1 : TotalCount / 20;
        // With a single page, the current page is forced to 1.
        _currentPage = _maxPage == 1 ? 1 : _currentPage;
        StartCoroutine(Display());
    }

    /// <summary>
    /// 画面表示
    /// </summary>
    private System.Collections.IEnumerator Display()
    {
        // Polls once per frame until the current page is in the cache, so ResetDisplay can start
        // before the data has arrived.
        while (!_commentsDict.ContainsKey(_currentPage))
        {
            yield return null;
        }
        if (_maxPage <= 1)
        {
            // 1ページの場合は縦スクロール
            yield return StartCoroutine(ScrollViewController.CreateScrollView(_commentsDict[_currentPage], 
                    CommentPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        }
        else
        {
            // 複数ページの場合は矢印付きのページ切り替え
            yield return StartCoroutine(ScrollViewController.CreateScrollView(_commentsDict[_currentPage], 
                    CommentPrefab, SetDataToScrollView, ScrollViewType.VerticalPager, MoveLeft, MoveRight));      
        }

        
        // Ends the loading indicator only after the scroll view has been built.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
    }
}
