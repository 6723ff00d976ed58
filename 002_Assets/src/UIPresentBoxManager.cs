/*
 * Runs the present box screen, which has two panels: presents not yet received, and the history of
 * received presents. Start wires the buttons and a scrollbar observer, then opens the not-yet
 * panel. SwitchPanel resets the paging state and fetches the first page. When that succeeds, the
 * navigator swaps the panels, sets the labels and rebuilds the scroll view, and
 * SetDataToScrollView records each row's index under its present Id. Scrolling past a threshold
 * fetches pages below the lowest displayed Id until a page comes back empty. Receive-all and
 * single receipts update the global user data and remove the received rows. OnDestroy unloads the
 * asset bundles that rows registered and clears the rows' shared caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.PresentBox;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using Assets.Scripts.Core;

public partial class UIPresentBoxManager : SingletonMonoBehaviour<UIPresentBoxManager>
{
    public enum PresentBoxPanel
    {
        NotYet,
        Received
    }
    
    /// <summary>
    /// The request for the next page starts when the scrollbar value falls below this threshold.
    /// </summary>
    private const float LoadingStartValue = 0.3f;
    /// <summary>
    /// Maps each present Id to the scroll-view index it was created with. Receive-all uses this map
    /// to find the rows to delete.
    /// </summary>
    private readonly Dictionary<long, int> _presentIndexes = new Dictionary<long, int>();

    #region Unity Inspector

    public GameObject ExistPanel;
    public GameObject NotExistPanel;
    public Text NotExistText;
    public Button SwitchPanelButton;
    public CanvasGroup SwitchPanelCanvasGroup;
    public Text SwitchPanelButtonText;
    public Button GetMultiButton;
    public CanvasGroup GetMultiButtonCanvasGroup;
    public Text NoticeText;

    public UIScrollViewController UIScrollViewController;
    public GameObject ContentPrefab;
    public Scrollbar Scrollbar;
    
    #endregion

    /// <summary>
    /// Stays true while a list request or page build is in progress, which blocks further
    /// scroll-triggered paging.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Becomes true when a page comes back empty. It stops paging until SwitchPanel resets it.
    /// </summary>
    private bool _isNoData;
    /// <summary>
    /// The lowest Id shown so far, used as the paging cursor. While it is null, scroll paging does
    /// not run.
    /// </summary>
    private long? _minDisplayedId;
    /// <summary>
    /// Rows add a path here only when they load an icon that was not cached. Every path is unloaded
    /// in OnDestroy.
    /// </summary>
    public List<string> AssetBundlePaths { get; set; }
    private PresentBoxPanel _currentPanel;
    private PresentDto[] _presentDto;

    void Awake()
    {
        AssetBundlePaths = new List<string>();
        
        base.Awake();
    }

    void Start()
    {
        // Toggles between the two panels, each time loading the other panel's list from the start.
        SwitchPanelButton.OnClickResistOverlapAction(() => SwitchPanel(_currentPanel == PresentBoxPanel.NotYet ? PresentBoxPanel.Received : PresentBoxPanel.NotYet));
        GetMultiButton.OnClickResistOverlapAction(RequestGetMulti);
        // Scrolling near the end of the list loads the next, older page.
        Scrollbar.onValueChanged.AsObservable()
            .Where(x => x < LoadingStartValue && !_isLoading && !_isNoData && _minDisplayedId.HasValue)
            .Subscribe(_ => RequestNextPage())
            .AddTo(gameObject);
        RequestApi();
    }

    private void RequestApi()
    {
        SwitchPanel(PresentBoxPanel.NotYet);
    }

    private void RequestWhenSwitchPanel(bool received)
    {
        // Set here so the scroll observer cannot start a page request while the first page is
        // loading.
        _isLoading = true;
        ObservableAPI.PostApiAsync<PresentListParameter, PresentDto[]>("api/PresentBoxApi/GetList", new PresentListParameter { IsReceived = received })
            .Subscribe(x =>
            {
                _isLoading = false;
                StartCoroutine(OnSuccessSwitchPanel(x));
            }, ex =>
            {
                _isLoading = false;
                // ApiUtil.OnFail receives a callback that repeats the same request with the same
                // panel flag.
                ApiUtil.OnFail(ex, () => RequestWhenSwitchPanel(received));
            });
    }

    /// <summary>
    /// Asks for the page older than the lowest Id shown; an empty page means the list is complete.
    /// </summary>
    private void RequestNextPage()
    {
        _isLoading = true;
        // IsReceived picks the current panel's list, and MinDisplayedId carries the cursor to the
        // server.
        var param = new PresentListParameter { IsReceived = _currentPanel == PresentBoxPanel.Received, MinDisplayedId = _minDisplayedId };
        ObservableAPI.PostApiAsync<PresentListParameter, PresentDto[]>("api/PresentBoxApi/GetList", param)
            .Subscribe(x => StartCoroutine(OnSuccessNextPage(x)), ex =>
            {
                _isLoading = false;
                ApiUtil.OnFail(ex, RequestNextPage);
            });
    }

    private IEnumerator OnSuccessNextPage(PresentDto[] data)
    {
        if (data.Any())
        {
            // For a page with Ids 40, 38 and 35, the cursor becomes 35 and the next request passes
            // 35.
            _minDisplayedId = data.Min(x => x.Id);
            yield return StartCoroutine(UIScrollViewController.CreateScrollView(data, ContentPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        }
        else
        {
            // After this, the scroll observer's filter blocks further page requests for this
            // panel.
            _isNoData = true;
        }
        _isLoading = false;
    }

    private void RequestGetMulti()
    {
        // Receive-all sends a GET request with no parameters and repeats itself through
        // ApiUtil.OnFail on failure.
        ObservableAPI.GetApiAsync<PresentReceiveResultDto>("api/PresentBoxApi/ReceiveAll")
            .Subscribe(OnSuccessGetMulti, ex => ApiUtil.OnFail(ex, RequestGetMulti));
    }

    /// <summary>
    /// スクロールビューにデータを設定
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, PresentDto data, int index)
    {
        var prefabController = targetObj.GetComponent<UIPresentPrefabController>();
        
        // The row keeps its index so it can later ask this manager to delete it.
        prefabController.Set(data, _currentPanel, index);

        // If an Id is seen again, its index is overwritten instead of calling Add, which would
        // throw on a duplicate key.
        if (_presentIndexes.ContainsKey(data.Id))
        {
            _presentIndexes[data.Id] = index;
        }
        else
        {
            _presentIndexes.Add(data.Id, index);
        }
    }
    
    /// <summary>
    /// 一括受け取り成功
    /// </summary>
    private void OnSuccessGetMulti(PresentReceiveResultDto data)
    {
        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = data.UserInfo;
            
        if (data.UserEquipCharacters != null)
        {
            // Appends the newly received equipment characters to the global array instead of
            // replacing it.
            var uec = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.Concat(data.UserEquipCharacters);
            SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters = uec.ToArray();
        }
        
        var message = new List<string>
        {
            data.ReceivedCount != 0 ? string.Format("プレゼントを<color=yellow>{0}件</color>受け取りました。", data.ReceivedCount) : "受け取れたプレゼントがありません。",
        };

        if (!string.IsNullOrEmpty(data.AdditionalMessage))
        {
            message.Add(data.AdditionalMessage);
        }
        
        if (data.ReceivedPresentIds != null && data.ReceivedPresentIds.Any())
        {
            // ToArray takes a snapshot first, because the loop removes entries from
            // _presentIndexes. Modifying the dictionary while enumerating it would throw. Only Ids
            // currently displayed can match.
            var received = _presentIndexes.Where(x => data.ReceivedPresentIds.Contains(x.Key)).ToArray();
            
            received.ForEach(x =>
            {
                UIScrollViewController.DeleteItem(x.Value);
                _presentIndexes.Remove(x.Key);
            });
            
            // If no rows remain, the empty panel is shown and the receive-all button is dimmed.
            SetEnabledMultiButton();
        }

        // The result lines are joined with newlines into a single notice.
        NoticeManager.Instance.CreateNoticeShort("受け取り結果", string.Join(Environment.NewLine, message.ToArray()));
    }

    /// <summary>
    /// プレゼント受け取り完了
    /// </summary>
    public void RemoveScrollViewItem(int index)
    {
        // Called by a row after its single receipt succeeds, with the index it was given in
        // SetDataToScrollView.
        UIScrollViewController.DeleteItem(index);
    }

    /// <summary>
    /// ページ遷移へのボタンアクション
    /// </summary>
    private void SwitchPanel(PresentBoxPanel nextPage)
    {
        // Stops page builds and panel switches still running for the previous panel, so their rows
        // are not added to the new one.
        StopAllCoroutines();

        _minDisplayedId = null;
        _isNoData = false;
        _currentPanel = nextPage;

        var received = _currentPanel == PresentBoxPanel.Received;
        RequestWhenSwitchPanel(received);
    }
    
    private IEnumerator OnSuccessSwitchPanel(PresentDto[] data)
    {
        _presentDto = data;

        // An empty result leaves the cursor null, which keeps scroll paging off for this panel.
        if (_presentDto.Any())
            _minDisplayedId = _presentDto.Min(x => x.Id);

        var isListPage = _currentPanel == PresentBoxPanel.NotYet;
        var buttonText = isListPage ? "受け取り履歴" : "プレゼントBOX";
        var isExistData = _presentDto.Any();
        // With data, the list panel is shown and the empty panel hidden. Without data, the reverse
        // happens and the empty text is filled in.
        var hidePanel = isExistData ? NotExistPanel : ExistPanel;
        var showPanel = isExistData ? ExistPanel : NotExistPanel;
        var notExistText = isExistData ? string.Empty :
            (isListPage ? string.Join(Environment.NewLine, new[] { "現在受け取り可能なプレゼントは", "ありません。" }) : "受け取ったプレゼントはありません。");
        var title = isListPage ? "プレゼントBOX" : "受け取り履歴";
        // The receive-all button is active only on the not-yet panel, and only when that panel has
        // presents.
        var isActiveMultiButton = isListPage ? isExistData : false;
        var noticeText = isListPage ? "※受け取り期間は３ヶ月となっております。" : "※履歴は３０日間保存されます。";
        
        // Passes the navigator the panels to hide and show, the title, a back action that loads
        // HomeScene, a callback that sets the texts, and a callback that rebuilds the list.
        yield return StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
            new[] { hidePanel },
            new[] { showPanel },
            title,
            string.Empty,
            () => GlobalNavigatorController.Instance.LoadScene("HomeScene"),
            () =>
            {
                NotExistText.text = notExistText;
                SwitchPanelButtonText.text = buttonText;
                GetMultiButton.enabled = isActiveMultiButton;
                GetMultiButtonCanvasGroup.alpha = isActiveMultiButton ? 1f : 0.5f;
                NoticeText.text = noticeText;
            }, () =>
            {
                // The index map is cleared together with the contents so it only refers to the
                // rows about to be created.
                _presentIndexes.Clear();
                UIScrollViewController.ClearContents();
                
                if (!isExistData) return;
                
                StartCoroutine(UIScrollViewController.CreateScrollView(_presentDto, ContentPrefab, SetDataToScrollView, ScrollViewType.Vertical));
            }));

        // Ends the loading display after the navigator's panel switch coroutine has finished.
        GlobalNavigatorController.Instance.EndLoading();
    }
    
    public void SetEnabledMultiButton()
    {
        var count = UIScrollViewController.ContentCount;
        
        // While any row remains, nothing changes. Only when the count reaches zero does the screen
        // switch to the empty state.
        if (0 < count) return;
        
        ExistPanel.SetActive(false);
        NotExistPanel.SetActive(true);
            
        GetMultiButton.enabled = false;
        GetMultiButtonCanvasGroup.alpha = 0.5f;
    }

    void OnDestroy()
    {
        // Records this scene in the global scene history as it is destroyed.
        GlobalSceneHistory.AddHistory("PresentBoxScene");

        AssetBundlePaths.ForEach(x => AssetBundleManager.UnloadAssetBundle(x, true, true));

        // The cached sprites and prefabs come from the bundles unloaded just above, so the caches
        // are cleared with them.
        UIPresentPrefabController.CachedGameObject.Clear();
        UIPresentPrefabController.CachedSprite.Clear();
        
        base.OnDestroy();
    }
}
