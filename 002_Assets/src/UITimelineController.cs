/*
 * Shows a paged timeline of entries for a user or a team and keeps each loaded page in a
 * dictionary keyed by page number. Set clears the view and requests page 1. The success handlers
 * store that page, record the total count and call ResetDisplay. ResetDisplay works out the page
 * count and starts Display, which waits until the current page is cached and then builds the
 * scroll view, adding pager arrows when there is more than one page. The arrow callbacks wrap
 * around between pages and request any page not yet cached. A new post is put at the front of page
 * 1, and a page emptied by deletes makes the cache drop and reload.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using Burst.Shared.Dto;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Timeline;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;

public partial class UITimelineController : MonoBehaviour
{

    /// <summary>
    /// Read from the global scene params on every access, so it follows whatever params are
    /// current.
    /// </summary>
    public bool IsTeam { get { return GlobalObject.Instance.TimelineSceneParams.IsTeam; } }
    /// <summary>
    /// Set by InitEntryList or InitTeamEntryList, and in both cases it ends with an open page=
    /// parameter.
    /// </summary>
    private string _apiUrl;

    /// <summary>
    /// A page number is a key here only once that page's entries are loaded, and Display waits on
    /// that key.
    /// </summary>
    private Dictionary<int, List<TimelineEntryDto>> _entrysDict = new Dictionary<int, List<TimelineEntryDto>>();

    public GameObject ScrollView;
    public GameObject ScrollViewContent;
    public UIScrollViewController UIScrollViewController;
    public Button Button;
    public Button BackButton;
    public Text HeaderText;
    public Scrollbar Scrollbar;

    private int _totalCount;
    private int _currentPage;
    private int _maxPage;

    public GameObject UserNoEntryPanel;
    public GameObject TeamNoEntryPanel;
    public GameObject TeamTextPanel;

    public RectTransform EntryListPanelTransform;
    public GameObject EntryPrefab;

    public void Set()
    {
        UIScrollViewController.ClearContents();

        _currentPage = 1;
        _entrysDict = new Dictionary<int, List<TimelineEntryDto>>();
        ApiRequest();
    }


    IEnumerator OnSuccess(UserTimelineDto data)
    {
        // 現在のタイムラインを最後に見ていたタイムラインとして記録する
        GlobalObject.Instance.TimelineSceneParams.TargetUid = data.Uid;

        HeaderText.text = string.Format("{0}のタイムライン", data.Nickname);
        _totalCount = data.TotalCount;

        // A page that is already cached keeps its list, so entries inserted locally are not
        // overwritten by a late response.
        if (!_entrysDict.ContainsKey(_currentPage))
        {
            _entrysDict[_currentPage] = data.EntryList.ToList();
        }

        // データがなかったら「なにもないよ」って表示するパネルだす
        if (!data.EntryList.Any())
        {
            // The empty panel stays up until AddTimelineEntry hides it again.
            UserNoEntryPanel.SetActive(true);
            Scrollbar.gameObject.SetActive(false);
        }

        ResetDisplay();

        GlobalNavigatorController.Instance.EndLoading();
        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());

        // 自分のタイムラインならボイスを再生する
        if (GlobalObject.Instance.TimelineSceneParams.TargetUid == GlobalObject.Instance.UserInfo.Uid)
        {
            // The voice line plays only when the target uid is the current user's own uid.
            gameObject.PlayVoiceAsync(Voice.あなたのタイムラインです).Subscribe();
        }
    }

    IEnumerator OnSuccessTeam(TeamTimelineDto data)
    {
        HeaderText.text = string.Format("{0}のタイムライン", data.Teamname);
        _totalCount = data.TotalCount;

        if (!_entrysDict.ContainsKey(_currentPage))
        {
            _entrysDict[_currentPage] = data.EntryList.ToList();
        }

        // データがなかったら「なにもないよ」って表示するパネルだす
        if (!data.EntryList.Any())
        {
            TeamNoEntryPanel.SetActive(true);
            Scrollbar.gameObject.SetActive(false);
        }

        ResetDisplay();

        GlobalNavigatorController.Instance.EndLoading();
        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    public void InstantiateEntry(TimelineEntryDto data, out GameObject prefab, GameObject parentObj)
    {
        prefab = Instantiate(EntryPrefab);
        // Passing false keeps the prefab's local layout under the new parent, not its world
        // position.
        prefab.transform.SetParent(parentObj.transform, false);

        var entryController = prefab.GetComponent<TimelineEntryPrefabController>();
        StartCoroutine(entryController.Set(data, IsTeam, false, this));
    }

    /// <summary>
    /// Row callback for CreateScrollView: it forces local z to 0 and then fills the row's entry
    /// controller.
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, TimelineEntryDto data, int index)
    {
        var entryController = targetObj.GetComponentInChildren<TimelineEntryPrefabController>();

        targetObj.transform.localPosition = new Vector3(
            targetObj.transform.localPosition.x,
            targetObj.transform.localPosition.y,
            0
        );

        StartCoroutine(entryController.Set(data, IsTeam, false, this));
    }

    public void InitEntryList()
    {
        // With no scene params yet, the view defaults to the current user's own personal timeline.
        if (GlobalObject.Instance.TimelineSceneParams == null)
        {
            GlobalObject.Instance.TimelineSceneParams = new TimelineSceneParams
            {
                TargetUid = GlobalObject.Instance.UserInfo.Uid,
                IsTeam = false
            };
        }

        this._apiUrl = string.Format("api/TimelineApi/GetUserEntryList/?Uid={0}&page=", GlobalObject.Instance.TimelineSceneParams.TargetUid);
    }

    public void InitTeamEntryList()
    {
        this._apiUrl = "api/TimelineApi/GetTeamEntryList/?page=";
    }

    /// <summary>
    /// Success callback for the post panel. Any payload that is not a TimelineEntryDto is ignored,
    /// and the author fields are filled from the current user before the entry is shown.
    /// </summary>
    void AddTimelineEntry(object data)
    {
        var entry = data as TimelineEntryDto;
        if (entry == null)
            return;

        // ニックネーム情報を付与
        entry.Nickname = GlobalObject.Instance.UserInfo.Nickname;

        // 自動付与機能にランク情報を追加
        entry.Rank = GlobalObject.Instance.UserInfo.Rank;
        // The leader character and element are set only when the leader equip id matches an
        // equipped character.
        var leaderEquipChara = GlobalObject.Instance.UserEquipCharacters.FirstOrDefault(x => x.Id == GlobalObject.Instance.UserInfo.LeaderEquipId);

        // 自動付与機能にリーダーキャラクター情報を追加
        if (leaderEquipChara != null)
        {
            entry.LeaderCharacterId = leaderEquipChara.CharacterMasterDto.Id;

            // 自動付与機能に属性情報を追加
            entry.Element = leaderEquipChara.CharacterMasterDto.Element;
        }

        Scrollbar.gameObject.SetActive(true);
        TeamNoEntryPanel.SetActive(false);
        UserNoEntryPanel.SetActive(false);

        // A new post belongs on page 1, so the view jumps there. Page 1 is fetched if it is not
        // cached, and otherwise the post is put at the front of the cached page.
        _currentPage = 1;
        if (!_entrysDict.ContainsKey(_currentPage))
        {
            ApiRequest();
        }
        else
        {
            _entrysDict[_currentPage].Insert(0, entry);
            ResetDisplay();
        }
    }

    public void DeleteEntry(long id)
    {
        // Only the page on screen is searched, so an id on another cached page is left as it is.
        if (_entrysDict.ContainsKey(_currentPage))
        {
            var target = _entrysDict[_currentPage].FirstOrDefault(x => x.Id == id);
            if (target != null)
            {
                _entrysDict[_currentPage].Remove(target);

                // Once the page is empty, the whole cache is dropped and page 1 is requested
                // again, so the remaining pages are fetched afresh.
                if (!_entrysDict[_currentPage].Any())
                {
                    _entrysDict = new Dictionary<int, List<TimelineEntryDto>>();
                    _currentPage = 1;
                    ApiRequest();
                }
            }
        }
    }

    public void ResetData()
    {
        _entrysDict = new Dictionary<int, List<TimelineEntryDto>>();
    }

    void MoveLeft()
    {
        // The pages wrap around. For example, with _maxPage 3, moving left from page 1 goes to
        // page 3.
        this._currentPage = this._currentPage == 1 ? this._maxPage : this._currentPage = this._currentPage - 1;

        if (_entrysDict.ContainsKey(_currentPage))
        {
            ResetDisplay();
        }
        else
        {
            this.PagingRequestApi();
        }
    }

    void MoveRight()
    {
        // Moving right from the last page returns to page 1. For example, with _maxPage 3, page 3
        // goes to page 1.
        this._currentPage = this._currentPage == this._maxPage ? 1 : this._currentPage = this._currentPage + 1;
        if (_entrysDict.ContainsKey(_currentPage))
        {
            ResetDisplay();
        }
        else
        {
            this.PagingRequestApi();
        }
    }


    public void ResetDisplay()
    {
        this.UIScrollViewController.ClearContents();
        // This is ceiling division by 10 per page. For example, 25 entries give 25/10+1 = 3 pages,
        // 20 entries give 2, and 0 entries give 0.
        this._maxPage = this._totalCount % 10 != 0 ? (this._totalCount / 10) + 1 : this._totalCount / 10;

        // The page is forced to 1 only when there is exactly one page. Otherwise the current page
        // is kept.
        this._currentPage = 1 == this._maxPage ? 1 : this._currentPage;
        StartCoroutine(Display());
    }

    IEnumerator Display()
    {
        // This polls once a frame until a request has stored the current page.
        while (!_entrysDict.ContainsKey(_currentPage))
            yield return null;

        // A single page, or none, gets a plain vertical list. More pages get a pager whose arrows
        // call MoveLeft and MoveRight.
        if (this._maxPage <= 1)
        {
            yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<TimelineEntryDto>(
                this._entrysDict[this._currentPage],
                EntryPrefab,
                SetDataToScrollView,
                ScrollViewType.Vertical
            ));
        }
        else
        {
            yield return StartCoroutine(this.UIScrollViewController.CreateScrollView<TimelineEntryDto>(
                this._entrysDict[this._currentPage],
                EntryPrefab,
                SetDataToScrollView,
                ScrollViewType.VerticalPager,
                this.MoveLeft,
                this.MoveRight
            ));
            // GameObject.Find returns null when no active object has this name, so the arrows must
            // exist once the pager is built.
            GameObject.Find("LeftArrow").GetComponent<Image>().color = new Color32(255, 100, 0, 255);
            GameObject.Find("RightArrow").GetComponent<Image>().color = new Color32(255, 100, 0, 255);
        }
        // Loading ends only after the scroll view has been built.
        GlobalNavigatorController.Instance.EndLoading();
    }

    /// <summary>
    /// 投稿ボタンを押したときの挙動
    /// </summary>
    private void OnClickPost(Unit _)
    {
        // The post targets the timeline being viewed and has no attachment.
        var param = new TimelinePostParams()
        {
            TargetUid = GlobalObject.Instance.TimelineSceneParams.TargetUid,
            IsTeam = GlobalObject.Instance.TimelineSceneParams.IsTeam,
            AttachmentCategory = TimelineAttachmentCategory.なし,
            PostType = TimelinePostPanelController.PostType.投稿する,

        };
        System.Action<object> onSuccess = (data) => AddTimelineEntry(data);
        var controller = FindObjectOfType<UITimelineSwitchPanelController>();
        // If no switch panel is in the scene, the click does nothing.
        if (controller != null)
        {
            controller.SetTimelinePostPanel(true, param, onSuccess);
        }

    }

    private static void OnErrorPost(Exception ex)
    {

    }


    /// <summary>
    /// 戻るボタンを押したときの挙動
    /// </summary>
    private static void OnClickBack(Unit _)
    {
        var sceneParams = GlobalObject.Instance.TimelineSceneParams;
        // BackAction must be set on the scene params, because it is invoked without a null check.
        sceneParams.BackAction.Invoke();
    }

    private static void OnErrorBack(Exception ex)
    {

    }

    void OnApiSuccessTeam(TeamTimelineDto x)
    {
        StartCoroutine(this.OnSuccessTeam(x));
    }

    void OnFailTeam(System.Exception ex)
    {
        // The full-load failure path for team requests also hands over ApiRequest.
        ApiUtil.OnFail(ex, ApiRequest);
    }

    void OnApiSuccess(UserTimelineDto x)
    {
        StartCoroutine(this.OnSuccess(x));
    }

    void OnFail(System.Exception ex)
    {
        // The full-load failure path for user requests also hands over ApiRequest.
        ApiUtil.OnFail(ex, ApiRequest);
    }

    void OnPagingSuccessTeam(TeamTimelineDto dto)
    {
        // The response is stored under _currentPage as it is when the response arrives, so the
        // page must not change while the request is pending.
        if (!this._entrysDict.ContainsKey(_currentPage))
        {
            this._entrysDict[_currentPage] = dto.EntryList.ToList();
        }
        this.ResetDisplay();
    }

    void OnPagingSuccess(UserTimelineDto dto)
    {
        if (!this._entrysDict.ContainsKey(_currentPage))
        {
            this._entrysDict[_currentPage] = dto.EntryList.ToList();
        }
        this.ResetDisplay();
    }

    private void OnPagingFailTeam(Exception ex)
    {
        // The paging failure path hands over PagingRequestApi, not ApiRequest.
        ApiUtil.OnFail(ex, PagingRequestApi);
    }

    private void OnPagingFail(Exception ex)
    {
        ApiUtil.OnFail(ex, PagingRequestApi);
    }

}
