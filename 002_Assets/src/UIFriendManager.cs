/*
 * Loads the player's friend data once and shows it as three tabbed lists, フレンド, 申請中 and 承認待ち. The
 * enum order must match the Buttons and ListPanels arrays, FriendScrollViewControllers and the
 * _lists built in OnSuccess. After the request succeeds, OnSuccess waits for MainPanel, stores the
 * lists and wires each tab button to CurrentType. Every change of CurrentType runs SwitchPanel,
 * which shows the chosen list or the empty panel and relabels the buttons. RefreshViewData is
 * called from outside after a friend action to drop a user from the current tab and, on approval,
 * add them to the friend list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Assets.Scripts.UI;
using Burst.Shared.Common;
using Burst.Shared.Dto.Friend;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンド管轄クラス
/// </summary>
public class UIFriendManager : SingletonMonoBehaviour<UIFriendManager>
{
    /// <summary>フレンド一覧表示ボタン</summary>
    public enum FriendListType
    {
        /// <summary>フレンド</summary>
        フレンド,

        /// <summary>申請中</summary>
        申請中,

        /// <summary>承認待ち</summary>
        承認待ち,
    }

    /// <summary>表示タイプごとの定数</summary>
    internal class FriendTabConsts
    {
        /// <summary>
        /// Fills the per-tab texts. Only フレンド and 申請中 enable the search button on their empty
        /// panel. The 承認待ち message is a single line because string.Join gets only one part.
        /// </summary>
        internal FriendTabConsts(FriendListType elementIndex)
        {
            ElementIndex = elementIndex;

            switch (elementIndex)
            {
                case FriendListType.フレンド:
                    ButtonText = "フレンド";
                    EmptyMessage = string.Join(
                        System.Environment.NewLine
                        , "フレンドが1人もいないよ！"
                        , "探しに行こう！"
                    );
                    IsEnableSearchButton = true;
                    break;
                case FriendListType.申請中:
                    ButtonText = "申請中";
                    EmptyMessage = string.Join(
                        System.Environment.NewLine
                        , "フレンドを申請している相手がいないよ！"
                        , "探しに行こう！"
                    );
                    IsEnableSearchButton = true;
                    break;
                case FriendListType.承認待ち:
                    ButtonText = "承認待ち";
                    EmptyMessage = string.Join(
                        System.Environment.NewLine
                        ,"フレンドを申請されている相手がいないよ！"
                    );
                    IsEnableSearchButton = false;
                    break;
            }
        }

        public FriendListType ElementIndex { get; private set; }

        public string ButtonText { get; private set; }

        public string EmptyMessage { get; set; }
    
        public bool IsEnableSearchButton { get; private set; }
    }
    
    /// <summary>フレンドユーザーのプレファブ</summary>
    public GameObject FriendUserPrefab;
    
    /// <summary>リストを表示するパネル</summary>
    public GameObject MainPanel;
    
    /// <summary>フレンドがいないときに表示するパネル</summary>
    public GameObject EmptyPanel;
    
    /// <summary>フレンドがいないときに表示する文字列テキスト</summary>
    public Text EmptyText;

    /// <summary>フレンドいないパネル内のボタン</summary>
    public Button FriendSearchButton;

    /// <summary>各リストを表示するパネル</summary>
    public GameObject[] ListPanels;

    /// <summary>リストボタン</summary>
    public Button[] Buttons;

    /// <summary>ボタン　非選択時</summary>
    public Sprite OffImage;

    /// <summary>　ボタン　選択時</summary>
    public Sprite OnImage;

    /// <summary>フレンドの人数</summary>
    public UIFriendCountController UIFriendCountController;

    /// <summary>
    /// Scroll controllers indexed by (int)FriendListType: element 0 belongs to フレンド, 1 to 申請中 and 2
    /// to 承認待ち.
    /// </summary>
    public FriendScrollViewController[] FriendScrollViewControllers;

    /// <summary>Constsを切り替える</summary>
    public ReactiveProperty<FriendListType> CurrentType;

    /// <summary>ボタンのリスト</summary>
    private Dictionary<FriendListType, Button> _menuButtonDict;

    /// <summary>各パネルのリスト</summary>
    private Dictionary<FriendListType, GameObject> _listPanelDict;

    /// <summary>リストのリスト</summary>
    private List<List<FriendUserDto>> _lists;

    /// <summary> 定数を表すリスト </summary>
    private static readonly Dictionary<FriendListType, FriendTabConsts> Constses =
        new Dictionary<FriendListType, FriendTabConsts>
        {
            { FriendListType.フレンド, new FriendTabConsts(FriendListType.フレンド) },
            { FriendListType.申請中, new FriendTabConsts(FriendListType.申請中) },
            { FriendListType.承認待ち, new FriendTabConsts(FriendListType.承認待ち) },
        };

    /// <summary>
    /// Item-creation coroutines keyed by (int)FriendListType. An entry means that tab's items have
    /// already been started. Removing an entry makes the next SetPanelView for that tab call
    /// CreateItem again.
    /// </summary>
    private readonly Dictionary<int, IEnumerator> _coroutineDict = new Dictionary<int, IEnumerator>();

    /// <summary>
    /// CurrentTypeをInt型として返す
    /// </summary>
    /// <value>現在のフレンドリストの状態</value>
    private int CurrentTypeInt
    {
        // Used as the index into _lists and FriendScrollViewControllers, so the enum values must
        // line up with those arrays.
        get { return (int)CurrentType.Value; }
    }

    private void Awake()
    {
        // Created in Awake so it exists before OnSuccess subscribes to it; the scene starts on the
        // フレンド tab.
        CurrentType = new ReactiveProperty<FriendListType> { Value = FriendListType.フレンド };

        // Buttons and ListPanels need at least three elements in enum order, or these lookups
        // throw at startup.
        _menuButtonDict = new Dictionary<FriendListType, Button> {
            { FriendListType.フレンド, Buttons[0] },
            { FriendListType.申請中, Buttons[1] },
            { FriendListType.承認待ち, Buttons[2] }
        };

        _listPanelDict = new Dictionary<FriendListType, GameObject> {
            { FriendListType.フレンド, ListPanels[0] },
            { FriendListType.申請中, ListPanels[1] },
            { FriendListType.承認待ち, ListPanels[2] }
        };
        base.Awake();
    }

    private void Start()
    {
        RequestApi();
    }

    /// <summary>
    /// フレンド情報を取得する
    /// </summary>
    private void RequestApi()
    {
        // On success the friend count is shown, list setup begins in the OnSuccess coroutine and
        // the scene is revealed in parallel. On failure, this method itself is given to
        // ApiUtil.OnFail.
        ObservableAPI.GetApiAsync<FriendInfoDto>("api/FriendApi/GetFriendInfo")
            .Subscribe(data =>
            {
                UIFriendCountController.Set(data.FriendCount, data.MaxFriendNum);
                StartCoroutine(OnSuccess(data));
                StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
            }, ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// フレンド情報取得成功時の処理
    /// リストを保持し、ボタンとパネルのイベントを登録する
    /// </summary>
    private IEnumerator OnSuccess(FriendInfoDto data)
    {
        // Waits until MainPanel is active, since the panels and scroll views set up below are used
        // only after that.
        yield return new WaitUntil(() => MainPanel.activeSelf);

        // Order is fixed: index 0 is FriendList, 1 is AppliedList (申請中) and 2 is RequestList
        // (承認待ち), matching FriendListType.
        _lists = new List<List<FriendUserDto>>{
            data.FriendList.ToList(),
            data.AppliedList.ToList(),
            data.RequestList.ToList()
        };

        // Each tab button sets CurrentType to its own key, ignoring repeat clicks within 0.5
        // seconds.
        _menuButtonDict.ForEach(x => x.Value.OnClickResistOverlapAction(() => CurrentType.Value = x.Key, 0.5f));

        // CurrentTypeの監視を開始
        CurrentType
            .Where(x => _lists != null)
            .DistinctUntilChanged()
            .Subscribe(a => SwitchPanel(), exception => { })
            .AddTo(this);

        // フレンド検索シーンへ移動する
        FriendSearchButton.OnClickAsObservable()
            .Subscribe(_ => GlobalNavigatorController.Instance.LoadScene("FriendSearchScene"), exception => { })
            .AddTo(this);

        // When a list panel is disabled, its stored coroutine is stopped. When the panel is
        // enabled again, the same enumerator object is handed back to StartCoroutine, so no new
        // CreateItem call is made. Tabs that were never shown have no entry and are skipped.
        _listPanelDict.ForEach(x =>
                x.Value.OnDisableAsObservable()
                    .Subscribe(_ =>
                    {
                        if (!_coroutineDict.ContainsKey((int)x.Key)) return;
                        StopCoroutine(_coroutineDict[(int)x.Key]);
                    })
                    .AddTo(this)
        );

        _listPanelDict.ForEach(x =>
                x.Value.transform.OnEnableAsObservable()
                    .Subscribe(_ =>
                    {
                        if (!_coroutineDict.ContainsKey((int)x.Key)) return;
                        StartCoroutine(_coroutineDict[(int)x.Key]);
                    })
                    .AddTo(this)
        );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "FunctionComplexityOverflow")]
    public IEnumerator RefreshViewData(int uid, GameObject obj, FriendButtonController.FriendActionType actionType)
    {
        // Polls once per frame until MainPanel is active before touching the lists or scroll
        // views.
        while(!MainPanel.activeSelf)
        {
            yield return null;
        }

        // 対象のユーザーボタンを取得する
        var target = FriendScrollViewControllers[CurrentTypeInt]
            .GetComponentsInChildren<FriendButtonController>(true)
            .FirstOrDefault(x => x.Uid == uid);

        // Both lookups use the currently selected tab, so the action is expected to come from that
        // tab. If no button with this uid exists, only the list data is changed.
        var userFriendDto = _lists[CurrentTypeInt].FirstOrDefault(x => x.Uid == uid);


        // フレンド承認時には、フレンドリストにもユーザーを追加する
        // 追加は、スクロールのコールバックで行われるので、リストに直接Addする
        if (actionType == FriendButtonController.FriendActionType.フレンド承認)
        {
            // The user is appended to the friend list, and the cached フレンド coroutine is dropped.
            // The friend tab then rebuilds its items from the updated list the next time
            // SetPanelView shows it.
            if (userFriendDto != null) userFriendDto.FriendStatus = AppCode.FriendStatus.フレンド;
            _lists[(int)FriendListType.フレンド].Add(userFriendDto);
            _coroutineDict.Remove((int)FriendListType.フレンド);
        }


        // 各パネルからユーザボタンを削除する
        if (target != null)
        {
            // Deletion runs as a separate coroutine and is not awaited, so the list removal and
            // relabel below happen immediately.
            StartCoroutine(FriendScrollViewControllers[CurrentTypeInt].DeleteItem(obj, uid));
        }

        // 各パネルのListから削除する
        _lists[CurrentTypeInt].Remove(userFriendDto);
        // Updates the count on the tab labels. For example, 承認待ち going from 2 entries to 1 shows
        // (1件), and going from 1 to 0 drops the count line.
        SetButtonView();
    }


        /// <summary>
        /// ボタンを切替
        /// フレンド以外のボタンの文字列に人数表示
        /// </summary>
    private void SetButtonView()
    {
        // The selected tab gets OnImage with black text; every other tab gets OffImage with yellow
        // text.
        _menuButtonDict.ForEach(x =>
        {
            if (CurrentType.Value == x.Key)
            {
                // 背景を明るくして選択時の状態にする
                x.Value.GetComponent<Image>().sprite = OnImage;
                // 文字を黒くする
                x.Value.GetComponentInChildren<Text>().color = Color.black;
            }
            else
            {
                // 背景を暗くして未選択時の状態にする
                x.Value.GetComponent<Image>().sprite = OffImage;
                // 文字を黄色にする
                x.Value.GetComponentInChildren<Text>().color = Color.yellow;
            }

            var t = x.Value.GetComponentInChildren<Text>();
            // The label is reset to the bare tab name each time, so counts never pile up across
            // calls.
            t.text = Constses[x.Key].ButtonText;

            // フレンド以外のボタンの文字の下に件数を表示する
            if (x.Key == FriendListType.フレンド || !_lists[(int)x.Key].Any()) return;

            var cnt = _lists[(int)x.Key].Count();

            // Example: 申請中 with 3 entries reads 申請中 on one line and (3件) on the next. フレンド never
            // shows a count, and a tab with an empty list shows only its name.
            t.text = string.Join(
                System.Environment.NewLine
                , t.text
                , $"({cnt}件)"
            );
        });
    }

    /// <summary>
    ///パネルとボタンの切替
    /// </summary>
    public void SwitchPanel()
    {
        // Panel visibility is decided first, then the labels; both read CurrentType and _lists.
        SetPanelView();
        SetButtonView();
    }

    /// <summary>
    /// フレンドがいないときのパネルを表示する
    /// </summary>
    public void ShowEmptyPanel(string text = null, bool isEnableSearchButton = false)
    {
        // Does nothing when EmptyText is missing or destroyed. A null text keeps the message
        // already shown.
        if (!EmptyText) return;
        if (text != null) EmptyText.GetComponent<Text>().text = text;
        EmptyPanel.SetActive(true);
        FriendSearchButton.gameObject.SetActive(isEnableSearchButton);
    }
    
    /// <summary>
    /// フレンドリストのUIを決める
    /// </summary>
    private void SetPanelView()
    {
        try
        {
            // Only the panel for CurrentType can be activated, and all others are deactivated.
            // Deactivation fires their OnDisable subscriptions, which pauses their coroutines.
            _listPanelDict.ForEach(x =>
            {
                if (CurrentType.Value == x.Key)
                {
                    // A non-empty list hides the empty panel, shows the list panel and starts
                    // CreateItem only if this tab has no cached coroutine. An empty list leaves
                    // the tab's panel as it is and shows the tab's empty message and search-button
                    // setting instead.
                    if (_lists[CurrentTypeInt].Any())
                    {
                        EmptyPanel.SetActive(false);
                        x.Value.SetActive(true);
                        if (!_coroutineDict.ContainsKey(CurrentTypeInt))
                        {
                            _coroutineDict.Add(
                                CurrentTypeInt,
                                FriendScrollViewControllers[CurrentTypeInt]
                                    .CreateItem(_lists[CurrentTypeInt]));
                            StartCoroutine(_coroutineDict[CurrentTypeInt]);
                        }
                    }
                    else ShowEmptyPanel(Constses[CurrentType.Value].EmptyMessage, Constses[CurrentType.Value].IsEnableSearchButton);
                    
                }
                else
                {
                    x.Value.SetActive(false);
                }
            });

        }
        catch (System.Exception)
        {
            // 例外は無視する
        }
    }
}
