/*
 * Drives the friend search scene. On start it shows the player's own ID, fetches the friend count,
 * and then either searches the user given in a custom URL query or loads recommended users. The
 * scene is revealed only after both the count and a user list have arrived, because the count
 * coroutine waits for _friendSearchResults to be set. Typed searches go through OnClick, which
 * validates the input and uses _isSearching to allow one request at a time. Results show only the
 * first match, and MoreUserButton opens a panel listing all of them.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Friend;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンド検索シーンの管轄クラス
/// </summary>
public partial class UIFriendSearchManager : SingletonMonoBehaviour<UIFriendSearchManager>
{
    /// <summary>検索に必要な最小文字数</summary>
    private const int MinInputTextLength = 2;

    /// <summary>シーンタイトル</summary>
    private const string Title = "フレンド検索";

    /// <summary>フレンドプレファブ</summary>
    public GameObject FriendUserPrefab;

    /// <summary>ユーザーがいない場合に表示するテキスト</summary>
    public GameObject NoUserLabel; 

    /// <summary>自分のIDを表示する場所</summary>
    public Text MyIdText;

    /// <summary>入力フォーム</summary>
    public Text InputText;

    /// <summary>おすすめユーザーor検索結果</summary>
    public Text DisplayText;

    /// <summary>検索ボタン</summary>
    public Button SearchButton;

    /// <summary>フレンド検索結果を表示するスクロールビュー</summary>
    public UIScrollViewController UIScrollViewController;
    
    /// <summary>フレンドの人数</summary>
    public UIFriendCountController UIFriendCountController;

    /// <summary>検索開始パネル</summary>
    public GameObject SearchPanel;

    /// <summary>検索結果パネル</summary>
    public GameObject UserPanel;

    /// <summary>検索結果リストパネル</summary>
    public GameObject UserListPanel;

    /// <summary>スクロール表示するパネル</summary>
    public UIScrollViewController UserListScrollViewController;

    /// <summary>結果を一人しか表示しないときに押して検索結果一覧を表示するボタン</summary>
    public Button MoreUserButton;

    /// <summary>検索結果</summary>
    private FriendUserDto[] _friendSearchResults;

    /// <summary>検索ボタン暴走防止フラグ</summary>
    private bool _isSearching;

    /// <summary>
    /// シーン開始時に呼び出される
    /// ボタンの設定
    /// </summary>
    private void Start()
    {
        // The ID is wrapped in rich-text color tags so it renders yellow inside the sentence.
        MyIdText.text = $"あなたのIDは<color=yellow>{GlobalObject.Instance.UserInfo.Uid}</color>です。";
        // Clicks closer together than 2 seconds are dropped; OnClick additionally refuses to run
        // while a request is pending.
        SearchButton.OnClickResistOverlapAction(OnClick, 2f);
        MoreUserButton.OnClickResistOverlapAction(() =>
        {
            // Passes SearchPanel and UserPanel as the first set and UserListPanel as the second,
            // with the typed query as text. The nested call passes the sets the other way round
            // with the friend count text. The last callback clears UserListScrollViewController
            // and fills it with every stored search result.
            StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] {SearchPanel, UserPanel},
                new[] {UserListPanel}, Title, InputText.text,
                () => StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(new[] {UserListPanel},
                    new[] {SearchPanel, UserPanel}, Title, UIFriendCountController.Text)), null,
                () =>
                {
                    // 検索結果一覧を作成する
                    UserListScrollViewController.ClearContents();
                    StartCoroutine(UserListScrollViewController.CreateScrollView(_friendSearchResults, FriendUserPrefab,
                        SetDataToScrollView, ScrollViewType.Vertical));
                }));
        }, 1f);

        // フレンド人数
        GetFriendCount();

        // カスタムURLから開かれた場合は、指定されたユーザーを検索する
        if (GlobalObject.IsOpenedFromCustomUrl
            && GlobalObject.OpenedFromCustomUrlQuery.ContainsKey("u")
            && int.TryParse(GlobalObject.OpenedFromCustomUrlQuery["u"], out var uid))
        {
            // The query value is put into the input field, and the search skips OnClick, so the
            // length and own-ID checks do not apply. The flag is cleared so a later Start takes
            // the RequestApi path.
            InputText.GetComponentInParent<InputField>().text = uid.ToString();
            SearchUser(uid.ToString());
            GlobalObject.IsOpenedFromCustomUrl = false;
        }
        else
        {
            RequestApi();
        }
    }

    /// <summary>
    /// 辞書の内容を文字列に変換する
    /// </summary>
    /// <param name="items">変換する辞書</param>
    private static string DictToString(Dictionary<string, string> items)
    {
        // Pairs are appended as key='value' with no separator; for example, a=1 and b=2 give
        // a='1'b='2'.
        var sb = new StringBuilder();
        foreach (var pair in items)
        {
            sb.AppendFormat("{0}='{1}'", pair.Key, pair.Value);
        }

        return sb.ToString();
    }

    /// <summary>フレンド数取得成功時の処理</summary>
    public IEnumerator OnSuccess(FriendCountDto data)
    {
        GlobalNavigatorSettings.Instance.PageTitle = Title;
        UIFriendCountController.Set(data.FriendCount, data.MaxFriendCount);

        // ShowScene is not called until OnSuccess(FriendUserDto[]) or SetSearchUser has stored a
        // result array.
        yield return new WaitUntil(() => _friendSearchResults != null);

        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    /// <summary>ユーザー一覧取得成功時のコールバック</summary>
    public IEnumerator OnSuccess(FriendUserDto[] data)
    {
        // Results are stored after CreateScrollView returns, which is after its one-frame wait.
        // The inner scroll view coroutine it starts may still be running, and storing the results
        // releases the scene reveal.
        yield return StartCoroutine(CreateScrollView(data));
        _friendSearchResults = data;
        gameObject.PlayVoiceAsync(Voice.IDを入力すると特定のフレンドを検索する事ができます, 0.5f).Subscribe();
    }

    /// <summary>
    /// ランダムユーザー取得成功時のコールバック
    /// </summary>
    public void SetRecommendUser(FriendUserDto[] data)
    {
        // Recommended users replace whatever was on screen, so the button for the full search list
        // is hidden. _friendSearchResults keeps its previous value.
        MoreUserButton.gameObject.SetActive(false);
        StartCoroutine(CreateScrollView(data));
    }

    /// <summary>
    /// スクロールビューの作成処理
    /// </summary>
    /// <param name="data">フレンドユーザー情報の配列</param>
    public IEnumerator CreateScrollView(FriendUserDto[] data)
    {
        // Clears first and waits one frame before filling. An empty array shows NoUserLabel and
        // stops without building a list.
        UIScrollViewController.ClearContents();
        yield return null;
        NoUserLabel.SetActive(false);
        if (!data.Any())
        {
            NoUserLabel.SetActive(true);
            yield break;
        }

        StartCoroutine(UIScrollViewController.CreateScrollView(data, FriendUserPrefab, SetDataToScrollView, ScrollViewType.Vertical));
    }

    /// <summary>スクロールビュー時のコールバック</summary>
    /// <param name="targetObj">対象オブジェクト</param>
    /// <param name="data">フレンドのユーザー情報</param>
    private static void SetDataToScrollView(GameObject targetObj, FriendUserDto data, int index)
    {
        // Each generated item is filled through the FriendUserPrefabController found on it or its
        // children.
        var friendUserPrefab = targetObj.GetComponentInChildren<FriendUserPrefabController>();
        friendUserPrefab.Set(data);
    }

    /// <summary>
    /// 検索成功時のコールバック
    /// 検索が成功すると、「該当したプレイヤー」表示に内容が変わる。
    /// スクロールビューの生成
    /// </summary>
    /// <param name="datas"></param>
    public void SetSearchUser(FriendUserDto[] datas)
    {
        // Stores all results for the full-list panel but displays only the first. MoreUserButton
        // is turned on only when there is more than one result.
        _friendSearchResults = datas;
        NoUserLabel.SetActive(false);
        DisplayText.text = "検索結果";
        StartCoroutine(CreateScrollView(_friendSearchResults.Take(1).ToArray()));
        if (_friendSearchResults.Count() > 1) MoreUserButton.gameObject.SetActive(true);
        // Voice lines play only when the input parses as an integer, meaning an ID search;
        // nickname searches make no sound here.
        if (datas != null
            && datas.Any())
        {
            //検索結果あり

            if (int.TryParse(InputText.text, out var _))
                gameObject.PlayVoiceAsync(Voice.IDからプレイヤーの検索に成功しました, 0f).Subscribe();

        }
        else
        {
            //検索結果なし

            if (int.TryParse(InputText.text, out var _))
                gameObject.PlayVoiceAsync(
                        new[]
                        {
                            Voice.このIDのプレイヤーが見つかりませんでした,
                            Voice.正しく入力されているか確認しましょう
                        }, 0f, 0f)
                    .Subscribe();


        }
    }

    /// <summary>
    /// ユーザー検索時のコールバック
    /// </summary>
    public void OnClick()
    {
        // The guard is cleared on every early exit below and in the callbacks of GetRecommendUser
        // and SearchUser.
        if (_isSearching) return;

        _isSearching = true;
        var inputText = InputText.text;

        // からの場合は、おすすめフレンドを取得する
        if (string.IsNullOrEmpty(inputText))
        {
            // Empty input fetches recommended users instead of searching, and _isSearching stays
            // set until that request completes.
            GetRecommendUser();
            return;
        }

        // Trimming happens after the empty check, so input made only of spaces trims to length 0
        // and fails the minimum-length check.
        inputText = inputText.Trim();

        // Accepted lengths are 2 to 12 characters inclusive. For example, "ab" passes, "a" fails
        // here, and a 13-character string fails the next check.
        if (inputText.Length < MinInputTextLength)
        {
            _isSearching = false;
            OnFail($"{MinInputTextLength}文字以上入力してください。");
            return;
        }

        if (inputText.Length > 12)
        {
            _isSearching = false;
            OnFail($"{12}文字以下で入力してください。");
            return;
        }

        //自分ののIDは検索しない
        int.TryParse(inputText, out var id);
        // For nickname input TryParse leaves id at 0, which is then compared with the player's Uid
        // like any number. A numeric entry equal to the player's own Uid is rejected.
        if (id == GlobalObject.Instance.UserInfo.Uid)
        {
            _isSearching = false;
            OnFail("自分のIDです。");
            return;
        }

        SearchUser(inputText);
    }

    /// <summary>
    /// フレンド人数を取得する
    /// </summary>
    private void GetFriendCount()
    {
        // On failure, this method itself is given to ApiUtil.OnFail, as in RequestApi. The
        // click-driven requests below pass only the exception.
        ObservableAPI.GetApiAsync<FriendCountDto>("api/FriendApi/GetFriendCount")
            .Subscribe(data => StartCoroutine(OnSuccess(data)), ex => ApiUtil.OnFail(ex, GetFriendCount))
            .AddTo(this);
    }

    /// <summary>
    /// 初期表示のおすすめユーザーを取得する
    /// </summary>
    private void RequestApi()
    {
        // Fetches the initial recommended list; its success path goes through OnSuccess, which
        // also releases the scene reveal.
        ObservableAPI.GetApiAsync<FriendUserDto[]>("api/FriendApi/GetRecommendUsers")
            .Subscribe(data => StartCoroutine(OnSuccess(data)), ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// おすすめユーザーを取得し直す
    /// </summary>
    private void GetRecommendUser()
    {
        // Uses the same endpoint as RequestApi but is driven by a click. It resets _isSearching
        // and the heading and goes through SetRecommendUser, so _friendSearchResults is not
        // replaced.
        ObservableAPI.GetApiAsync<FriendUserDto[]>("api/FriendApi/GetRecommendUsers")
            .Subscribe(data =>
            {
                _isSearching = false;
                DisplayText.text = "おすすめユーザー";
                SetRecommendUser(data);
            }, ex =>
            {
                _isSearching = false;
                ApiUtil.OnFail(ex);
            })
            .AddTo(this);
    }

    /// <summary>
    /// IDかニックネームでユーザーを検索する
    /// </summary>
    private void SearchUser(string uidOrNickname)
    {
        // Sends the trimmed input as FriendUidOrNickname. Both callbacks clear _isSearching before
        // handling the result or the error.
        ObservableAPI.PostApiAsync<FriendSearchParameter, FriendUserDto[]>("api/FriendApi/SearchFriend", new FriendSearchParameter { FriendUidOrNickname = uidOrNickname })
            .Subscribe(data =>
            {
                _isSearching = false;
                SetSearchUser(data);
            }, ex =>
            {
                _isSearching = false;
                ApiUtil.OnFail(ex);
            })
            .AddTo(this);
    }

    /// <summary>
    /// エラーの時のコールバック
    /// </summary>
    /// <param name="message">エラーメッセージ</param>
    private static void OnFail(string message)
    {
        // Passes the message to NoticeManager.Error together with the 閉じる label.
        NoticeManager.Instance.Error(message, null, "閉じる");
    }
}
