/*
 * Lets the player pick which deck to send into a raid, serving both the host and the join path
 * according to UIRaidModeManager.Display. Start first builds one horizontal page per deck, then
 * watches the selected page to keep GlobalObject.CurrentDeckId and the start button in step with
 * it. It also listens to the manager's quest-request flag: while a request runs, the pages are
 * cleared and back navigation is blocked, and once it ends the ticket cost label is refreshed
 * after a countdown. Finally it plays the stat count-up for the current deck.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UIRaidHostDeckController : UIAbstractRaidModeController
{
    public GameObject UserDeckViewPrefab;
    public UIScrollViewController ScrollView;
    public Button StartBtn;
    public Text TicketLabel;
    public Text PartyName;
    public UserDeckStatusPrefabController DeckStatusPrefabController;
    public Text StageTitle;
    public Text QuestTitle;

    /// <summary>
    /// Zero-based index of the selected page; deck ids are this value plus one.
    /// </summary>
    private int _currentContent = 0;
    /// <summary>
    /// Subscriptions kept from Start: the stat count-up and the quest-request listener.
    /// </summary>
    private IDisposable _incrementDisposable;
    private IDisposable _disposable;

    public override string Title
    {
        // Shows the join title unless Display is RaidHostFriend, which the helper panel's
        // CurrentDisplay sets on the host path.
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display != UIRaidModeManager.RaidDisplay.RaidHostFriend ? "レイドクエスト（乱入）" : "レイドクエスト（ホスト）"; }
    }

    public override string SubTitle
    {
        get
        { return "パーティ選択"; }
    }

    public override UIAbstractRaidModeController PreviousController
    {
        get
        { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidHostFriendPanel; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoBack(this); }
    }

    public override UIRaidModeManager.RaidDisplay CurrentDisplay
    {
        // Same test as Title: RaidHostDeck on the host path, RaidJoinDeck otherwise.
        get { return SingletonMonoBehaviour<UIRaidModeManager>.Instance.Display != UIRaidModeManager.RaidDisplay.RaidHostFriend ? UIRaidModeManager.RaidDisplay.RaidJoinDeck : UIRaidModeManager.RaidDisplay.RaidHostDeck; }
    }

    public override Voice[] CurrentVoice
    {
        get { return new[] { Voice.出撃させたいパーティをフリックで選択しスタートボタンをタップしましょう }; }
    }

    private void SetUsedTicketLabel(RaidQuestMasterDto master, UserEquipQuestTicketDto ticket)
    {
        if (master == null || ticket == null)
            return;

        var bonus = string.Empty;

        // Joining an existing battle costs half the tickets by integer division, so a master cost
        // of 5 becomes 2.
        int use = SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentRaidBattleDto != null ? (master.QuestTicketNum / 2) : (master.QuestTicketNum);

        // A bonus of this category that has not yet passed its EndDate scales the cost, truncated
        // toward zero, and adds its ratio to the label; with a rate of 0.5, a cost of 4 becomes 2
        // and the label reads 1/2.
        if (master.QuestBonusRateMaster != null && master.QuestBonusRateMaster.Category == BattleConstBase.QuestBonusRateCategory.消費証x倍 && master.QuestBonusRateMaster.EndDate > SingletonMonoBehaviour<NtpDateTime>.Instance.Now)
        {
            use = (int)(use * master.QuestBonusRateMaster.BonusRate);
            bonus = String.Format(" <color=yellow>（消費証 1/{0}）</color>", (1d / master.QuestBonusRateMaster.BonusRate));
        }
        
        var label = String.Format("{0} x{1} 消費{2}", ticket.QuestTicketMaster.Name, use, bonus);

        // The label is written only when its text differs.
        if (TicketLabel && !TicketLabel.text.Equals(label))
        {
            TicketLabel.text = label;
        }
    }

    /// <summary>
    /// ＵＩ表示初期化
    /// </summary>
    /// <returns>The start.</returns>
    IEnumerator Start()
    {
        // The pages must exist before the selection is observed.
        yield return CreateDeckPrefabs();

        // ObserveEveryValueChanged checks the value every frame, so any change of the selected
        // page runs this handler.
        this.ScrollView.CurrentContent
            .ObserveEveryValueChanged(x => x.Value)
            .Subscribe(currentContent =>
                       {
                     // The start button is disabled while the selection is applied and its click
                     // handler is registered again, then enabled.
                     StartBtn.interactable = false;

                     _currentContent = this.ScrollView.CurrentContent.Value;
                     // Deck ids are one-based, so page 0 selects deck 1.
                     SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId = _currentContent + 1;
                     this.SetUserStatusAndName();

                     StartBtn.onClick.RemoveAllListeners();
                     this.StartBtn.OnClickResistOverlapAction(
                         () =>
                         {
                             // The deck id is read from the scroll view again at click time, not
                             // taken from the value captured here.
                             SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnClickRaidStart(
                                 this.ScrollView.CurrentContent.Value + 1);
                         });

                     StartBtn.interactable = true;
                       }, ex => { });

        _disposable =
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.IsRequestQuestDataAsync.Subscribe(
                isRequested =>
                {
                    // While quest data is being requested, the deck pages are removed.
                    if (isRequested)
                    {
                        ScrollView.ClearContents();
                        return;
                    }

                    var manager = SingletonMonoBehaviour<UIRaidModeManager>.Instance;

                    // A new raid is looked up by stage and type; a joined raid uses its own master.
                    // First() throws if no master matches.
                    var master = manager.CurrentRaidBattleDto == null
                        ? manager.RaidMasterList.First(x => x.StageId == manager.StageId && x.TypeId == manager.TypeId)
                        : manager.CurrentRaidBattleDto.RaidMasterDto;

                    // Null when the player holds no ticket of the needed kind; SetUsedTicketLabel
                    // then leaves the label unchanged.
                    var ticket =
                        manager.UserTicketList.FirstOrDefault(
                            x => x.QuestTicketMaster.Id == master.QuestTicketId);

                    // The countdown length in seconds equals the ticket cost, halved for a joined
                    // battle.
                    double secondTime = manager.CurrentRaidBattleDto == null ? (master.QuestTicketNum) : (int)((master.QuestTicketNum) / 2);
                    
                    // Emits secondTime, secondTime-1 … 0 once a second and ends at the first
                    // negative value; the label is set when the sequence completes or fails. With
                    // a cost of 4 the ticks run from 0 to 5 seconds, so the label changes after
                    // about 5 seconds; TakeUntilDisable ends it early if this object is disabled.
                    var observer = Observable.Timer(TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(1d))
                         .Select(x => (int)(secondTime - x))
                         .TakeWhile(x => x >= 0)
                         .TakeUntilDisable(this.gameObject)
                         .Subscribe(_ => { }, ex => SetUsedTicketLabel(master, ticket), () => SetUsedTicketLabel(master, ticket));
                });

        SingletonMonoBehaviour<UIRaidModeManager>.Instance.IsRequestQuestDataAsync.Subscribe(
            isRequested =>
            {
                // The back button is disabled while a request runs; the back key follows the same
                // flag only while RaidState is not End.
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.BackButton.interactable = !isRequested;
                if (SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidState != AppCode.RaidTutorialState.End)
                {
                    SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = !isRequested;
                }
            });

        // 助っ人削除時に選択中のデッキ情報が消えるのでクッション
        if (SingletonMonoBehaviour<GlobalObject>.Instance.CurrentRaidQuestHelperDto != null)
        {
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentQuestHelperDto =
                SingletonMonoBehaviour<GlobalObject>.Instance.CurrentRaidQuestHelperDto;
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentRaidQuestHelperDto = null;
        }

        // First() throws unless a deck with the current id has at least one detail entry.
        var userDeck = SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.First(
                                                                                  x =>
                                                                                  x.UserDeckDetails != null &&
                                                                                  x.UserDeckDetails.Any() &&
                                                                                  x.DeckId ==
                                                                                  SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId);

        // Runs the stat count-up for that deck's members starting from 0; errors are ignored.
        _incrementDisposable =
            Observable.FromCoroutine<Unit>((observer, cancel) =>
                                           DeckStatusPrefabController.IncrementStatusAsync(observer, cancel, userDeck.UserDeckDetails, 0))
                .Subscribe(_ => { }, ex => { });
    }

    /// <summary>
    /// デッキ表示作成
    /// </summary>
    private IEnumerator CreateDeckPrefabs()
    {
        // The id is saved before the pages are rebuilt; e.g. id 3 later scrolls to page 2.
        int currentDeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;

        this.ScrollView.ClearContents();

        // Waits until the end of the frame after clearing, before the new pages are created.
        yield return new WaitForEndOfFrame();

        yield return
            StartCoroutine(this.ScrollView.CreateScrollView(
                SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.ToArray(),
                UserDeckViewPrefab,
                SetDataToScrollView,
                ScrollViewType.Horizontal));

        // Deck 1 is page 0, which needs no scroll.
        if (currentDeckId != 1)
        {
            _currentContent = currentDeckId - 1;
            this.ScrollView.Sort(_currentContent);
        }
    }

    /// <summary>
    /// リストへの値を設定
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="dto"></param>
    /// <param name="index"></param>
    private static void SetDataToScrollView(GameObject targetObj, UserDeckDto dto, int index)
    {
        QuestSelectDeckSelectPrefabController prefab = targetObj.GetComponentInChildren<QuestSelectDeckSelectPrefabController>();

        // Every deck page is given the same helper from the manager.
        var dtoHelper = SingletonMonoBehaviour<UIRaidModeManager>.Instance.HelperDto;

        prefab.CreateUserDeckCharacter(SingletonMonoBehaviour<UIRaidModeManager>.Instance, dto, dtoHelper);
    }
}
