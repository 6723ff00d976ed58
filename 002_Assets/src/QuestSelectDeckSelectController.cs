/*
 * Drives the party selection step of quest selection. Each of the user's decks is shown as a page
 * of a horizontal scroll view, and the page in view decides which deck id is passed on. On enable,
 * a coroutine builds the pages, and the buttons and their label are set for the selected quest
 * mode. Start then wires the buttons to QuestSelectManager.OnSelectDeck and watches the scroll
 * position. Whenever the page changes, GlobalObject.CurrentDeckId, the party name, the deck status
 * and the quest labels are refreshed, with the deck id always taken as the scroll index plus one.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.EnumValues;
using ExitGames.Client.Photon;
using Object = System.Object;
using UniRx;

public class QuestSelectDeckSelectController : AbstractQuestSelectController
{
    public GameObject RecruitButtonPanel;
    public GameObject UserDeckViewPrefab;
    public Button ExecuteButton;
    public Button NearSearchButton;
    public Button PassCodeSearchButton;
    public Text ExecuteButtonText;
    public UIScrollViewController ScrollView;
    public Text UsedActionPoint;
    public Text PartyName;
    public UserDeckStatusPrefabController DeckStatusPrefabController;
    public Text StageTitle;
    public Text QuestTitle;

    /// <summary>
    /// Scroll index of the deck in view, which is the deck id minus one.
    /// </summary>
    private int _currentContent;
    private IDisposable _incrementDisposable;
    private IDisposable _disposable;

    public override string Title
    {
        get
        {
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty);
        }
    }

    public override string SubTitle
    {
        get { return "パーティ選択"; }
    }

    protected override Voice? PlayVoice
    {
        get
        {
            switch (SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode)
            {
                case QuestMode.マルチ募集:
                    return Voice.出撃させたいパーティをフリックで選択し決定ボタンをタップしましょう;
                case QuestMode.マルチ参加:
                    return Voice.出撃させたいパーティをフリックで選択し参加方法をタップしましょう;
                case QuestMode.ソロ:
                default:
                    return Voice.出撃させたいパーティをフリックで選択しスタートボタンをタップしましょう;
            }
        }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get
        {
            switch (SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode)
            {
                case QuestMode.マルチ募集:
                    // Main quests return to main area selection. All other quest types return
                    // to event area selection.
                    return SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType == QuestType.メイン
                        ? SingletonMonoBehaviour<QuestSelectManager>.Instance.MainAreaSelect
                        : (AbstractQuestSelectController) SingletonMonoBehaviour<QuestSelectManager>.Instance.EventAreaSelect;
                case QuestMode.マルチ参加:
                    return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestModeSelect;
                case QuestMode.ソロ:
                default:
                    // With a helper chosen, going back returns to QuestHelperSelect; without one,
                    // it returns to the main or event area select by quest type, as in マルチ募集.
                    if(SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedHelper == null)
                        return SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType == QuestType.メイン
                            ? SingletonMonoBehaviour<QuestSelectManager>.Instance.MainAreaSelect
                            : (AbstractQuestSelectController) SingletonMonoBehaviour<QuestSelectManager>.Instance.EventAreaSelect;
                    return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestHelperSelect;
            }
        }
    }

    public override UnityAction BackButtonAction
    {
        get
        {
            return () =>
            {
                // The input popup is closed only when it is shown, and then the manager leaves
                // this screen.
                if (SingletonMonoBehaviour<QuestSelectManager>.Instance.InputPopupController.gameObject.activeSelf)
                    SingletonMonoBehaviour<QuestSelectManager>.Instance.InputPopupController.Close();
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this);
            };
        }
    }

    private void OnEnable()
    {
        // The pages are built without waiting here; they appear at least one frame later, because
        // CreateDeckPrefabs first waits for the end of the frame.
        StartCoroutine(CreateDeckPrefabs());
        CreateButton();

        // Quest modes not listed here keep whatever label text the button already had.
        switch (SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode)
        {
            case QuestMode.ソロ:
                ExecuteButtonText.text = "クエストスタート";
                break;

            case QuestMode.マルチ募集:
                ExecuteButtonText.text = "このパーティで決定";
                break;

            case QuestMode.マルチ参加:
                ExecuteButtonText.text = "このパーティで参加";
                break;
        }

        base.OnEnable();
    }

    IEnumerator Start()
    {
        ExecuteButton.OnClickAsObservable().Subscribe(_ =>
        {
            // The page in view is turned into a deck id, so with the third page showing, index 2
            // sends deck id 3.
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectDeck(ScrollView.CurrentContent.Value + 1, QuestSelectManager.MultiJoinType.なし);
        });

        NearSearchButton.OnClickAsObservable().Subscribe(_ =>
        {
            // The voice line that is playing is stopped before the near search starts; the other
            // two buttons leave it running.
            PlayingVoice.Dispose();
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectDeck(ScrollView.CurrentContent.Value + 1,QuestSelectManager.MultiJoinType.近くの募集);
        });

        PassCodeSearchButton.OnClickAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectDeck(ScrollView.CurrentContent.Value + 1, QuestSelectManager.MultiJoinType.ルーム検索);
        });


        // ObserveEveryValueChanged checks the index every frame and also emits its starting value,
        // so the labels are filled as soon as Start runs; errors from the watch are ignored.
        var contentSubject =
            ScrollView.CurrentContent.ObserveEveryValueChanged(x => x.Value)
                .Subscribe(currentContent =>
                {
                    _currentContent = ScrollView.CurrentContent.Value;
                    SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId = _currentContent + 1;
                    SetUserStatusAndName();
                }, ex => { });

        _disposable = contentSubject;

        // Waits one frame before subscribing to IsProcessing.
        yield return null;

        // リクエストモードによってはボタン操作を不可とする
        SingletonMonoBehaviour<QuestSelectManager>.Instance.IsProcessing.Subscribe(x =>
        {
            // While the manager is processing, the on-screen back button is disabled; the back key
            // is toggled as well, but only outside the tutorial.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.BackButton.interactable = !x;
            if (!SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
                SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = !x;
        });
    }

    private IEnumerator CreateDeckPrefabs()
    {
        // Read first so that the deck to return to is captured before the scroll view is rebuilt,
        // since the scroll watch writes CurrentDeckId on page changes.
        var currentDeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;

        ScrollView.ClearContents();

        // Waits for the end of the frame after clearing and before the new pages are created.
        yield return new WaitForEndOfFrame();

        yield return StartCoroutine(ScrollView.CreateScrollView(
            SingletonMonoBehaviour<QuestSelectManager>.Instance.GlobalObject.UserDecks.ToArray(), UserDeckViewPrefab,
            SetElementData, ScrollViewType.Horizontal));
        // The tutorial always opens on the first deck. Otherwise the view scrolls to the stored
        // deck, so deck id 3 gives index 2. When the stored id equals DefaultMainDeckId, no sort
        // is called and the view stays where CreateScrollView left it.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            ScrollView.Sort(0);
        }
        else if (currentDeckId != DefaultMainDeckId)
        {
            _currentContent = currentDeckId - 1;
            ScrollView.Sort(_currentContent);
        }
    }

    

    /// <summary>
    /// Joining a recruitment offers the near and pass code searches; the other modes start with
    /// the execute button.
    /// </summary>
    private void CreateButton()
    {
        var isJoin = SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestMode == QuestMode.マルチ参加;
        RecruitButtonPanel.SetActive(isJoin);
        ExecuteButton.gameObject.SetActive(!isJoin);
    }

    #region UIスクロールビューに与えるメソッド

    public void SetElementData(GameObject target, UserDeckDto userDeck, int index)
    {
        // Called by the scroll view for each deck page; the selected helper, if any, is drawn on
        // every page next to that deck's characters.
        var userDeckSelectController = target.GetComponent<QuestSelectDeckSelectPrefabController>();

        var helper = SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedHelper;
        userDeckSelectController.CreateUserDeckCharacter(SingletonMonoBehaviour<QuestSelectManager>.Instance, userDeck, helper);
    }

    #endregion

    #region リアルタイム更新処理

    private IEnumerator IncrementStatus(UserDeckDto userDeck)
    {
        // Values and errors from the status update are dropped, and the token is a new one that
        // this class never cancels.
        yield return StartCoroutine(DeckStatusPrefabController.IncrementStatusAsync(Observer.Create<Unit>(_ => { }, ex => { }), new CancellationToken(), userDeck.UserDeckDetails));
    }

    #endregion

    #region 表示情報更新

    private void SetUserStatusAndName()
    {
        // The deck is looked up by scroll index in the manager's UserDecks, the same list the
        // pages were built from.
        var userDeck = SingletonMonoBehaviour<QuestSelectManager>.Instance.GlobalObject.UserDecks.ElementAt(_currentContent);
        PartyName.text = userDeck.Name;
        // A new status update coroutine is started on every page change.
        StartCoroutine(IncrementStatus(userDeck));

        // If no quest is chosen, the labels keep their previous text.
        var questMaster = SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuest;
        if (questMaster != null)
        {
            StageTitle.text = SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName;
            QuestTitle.text = questMaster.Name;

            // Unity's bool check skips the label when it is unassigned; for example, a quest with
            // ActionPoint 10 shows "AP 10 消費".
            if (UsedActionPoint)
            {
                UsedActionPoint.text = string.Format("AP {0} 消費", questMaster.ActionPoint);
            }
        }
    }
    #endregion

}
