/*
 * Runs the news screen. On start it fetches the item list from the server, retrying through
 * ApiUtil.OnFail on error. On success it wires the read-all and Twitter buttons, records unread
 * ids and builds the scrolling list of rows. Rows call ShowDetail, which swaps in the detail panel
 * through the global navigator; that panel's back action returns to the list, and the list's own
 * back action loads the home scene. UnreadNewsIds is public so rows can remove ids as they are
 * read, and its count drives the read-all button's state.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using Burst.Shared.Dto.News;
using UnityEngine.SceneManagement;

public partial class UINewsManager : SingletonMonoBehaviour<UINewsManager>
{
    public GameObject ListPanel;
    public GameObject DetailPanel;
    public UIScrollViewController UIScrollViewController;
    public GameObject NewsPrefab;
    public NewsDetailPrefabController NewsDetailPrefabController;
    public Button TwitterButton;
    public Button ReadAllButton;
    /// <summary>
    /// Ids of items not yet read. Rows remove ids one by one and a successful read-all clears the
    /// collection; every count change updates the read-all button.
    /// </summary>
    public ReactiveCollection<int> UnreadNewsIds = new ReactiveCollection<int>();

    private CanvasGroup _readAllButtonCanvasGroup;

    /// <summary>
    /// Holds each row filled by SetDataToScrollView, so a successful read-all can mark all of them
    /// read without fetching again.
    /// </summary>
    private readonly List<UINewsPrefabController> _uiNewsPrefabControllers = new List<UINewsPrefabController>();

    public enum Panel
    {
        List,
        Detail,
    }

    private void Start()
    {
        _readAllButtonCanvasGroup = ReadAllButton.GetComponent<CanvasGroup>();
        RequestApi();
    }

    private void OnSuccess(NewsDto[] data)
    {
        // Both handlers are attached only after the list has loaded, so neither button acts before
        // data arrives.
        ReadAllButton.OnClickResistOverlapAction(ReadAll, 2f);
        TwitterButton.OnClickResistOverlapAction(() =>
        {
            Application.OpenURL(SingletonMonoBehaviour<GlobalObject>.Instance.SettingsItem.TwitterUrl);
        }, 2f);
        StartCoroutine(OnSuccessCoroutine(data));
    }

    private void RequestApi()
    {
        // On failure, RequestApi itself is handed over as the retry action.
        ObservableAPI.GetApiAsync<NewsDto[]>("api/NewsApi/Get")
            .Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, RequestApi));
    }

    /// <summary>
    /// The read-all button is dimmed while nothing is unread, then the list is built.
    /// </summary>
    private IEnumerator OnSuccessCoroutine(NewsDto[] data)
    {
        // Clearing first stops ids from an earlier fetch from lingering; only items whose IsRead
        // is false are then added.
        UnreadNewsIds.Clear();
        data.Where(x => !x.IsRead).ForEach(x => UnreadNewsIds.Add(x.Id));
        // Passing true makes the current count emit at once, so the button state is right before
        // any change. With 0 unread the button is disabled at alpha 0.5; with 3 it is enabled at
        // alpha 1. AddTo ties the subscription's lifetime to this object.
        UnreadNewsIds.ObserveCountChanged(true).Subscribe(count =>
        {
            ReadAllButton.interactable = 0 < count;
            _readAllButtonCanvasGroup.alpha = 0 < count ? 1f : 0.5f;
        }).AddTo(gameObject);

        // SetDataToScrollView runs once per item while the scroll view is built.
        yield return StartCoroutine(UIScrollViewController.CreateScrollView(data, NewsPrefab, SetDataToScrollView, ScrollViewType.Vertical));
    }

    private void ReadAll()
    {
        // A failed request is retried by running ReadAll again.
        ObservableAPI.GetApiAsync("api/NewsApi/ReadAll")
            .Subscribe(_ => OnSuccessReadAll(), ex => ApiUtil.OnFail(ex, ReadAll));
    }

    private void SetDataToScrollView(GameObject targetObj, NewsDto data, int index)
    {
        var controller = targetObj.GetComponent<UINewsPrefabController>();
        controller.Set(data);
        _uiNewsPrefabControllers.Add(controller);
    }

    private void OnSuccessReadAll()
    {
        _uiNewsPrefabControllers.ForEach(x => x.SetIsRead(true));
        // Clearing the ids drops the count to 0, which disables and dims the read-all button
        // through the subscription in OnSuccessCoroutine.
        UnreadNewsIds.Clear();
        NoticeManager.Instance.CreateNoticeShort("一括開封完了", "一括開封を行いました。", "OK", null, string.Empty, null, null, null);
    }

    /// <summary>
    /// Called by a row when it is tapped; the item's title becomes the navigator title.
    /// </summary>
    public void ShowDetail(NewsDto data)
    {
        SwitchPanel(Panel.Detail, data.Title);
        NewsDetailPrefabController.Set(data);
    }

    private void SwitchPanel(Panel nextPanel, string titleText)
    {
        switch (nextPanel)
        {
            case Panel.List:
                var listNavigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
                // Hides the detail panel, shows the list panel under a fixed title, and sets the
                // back action to load HomeScene.
                StartCoroutine(listNavigator.SwitchPanel(
                    new[] { DetailPanel },
                    new[] { ListPanel },
                    "ニュースメール",
                    string.Empty,
                    () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene", 0f, null),
                    null, null, null));
                break;
            case Panel.Detail:
                var detailNavigator = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
                // Hides the list panel, shows the detail panel, and sets the back action to Back,
                // which returns to the list.
                StartCoroutine(detailNavigator.SwitchPanel(
                    new[] { ListPanel },
                    new[] { DetailPanel },
                    titleText,
                    string.Empty,
                    Back,
                    null, null, null));
                break;
        }
    }

    private void Back()
    {
        SwitchPanel(Panel.List, SingletonMonoBehaviour<GlobalNavigatorController>.Instance.PreviousTitle);
    }

    private new void OnDestroy()
    {
        // Records this scene in the global history before the base class cleanup runs.
        GlobalSceneHistory.AddHistory("NewsScene", null);
        base.OnDestroy();
    }
}
