/*
 * Shows the user's decks as a horizontal pager and starts a first-round GvG battle, or the
 * second-battle entry, with the deck on screen. OnEnable fills the header texts from the manager's
 * quest and ticket data, then rebuilds the pages in a coroutine; Start follows the pager's current
 * page and wires the start button. Page indexes are 0-based while GlobalObject.CurrentDeckId and
 * the id passed to OnClickBattleStart are 1-based, so page 0 is deck 1.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 聖戦：パーティ
/// </summary>
public partial class UIGvGFirstRoundPartySelectController : UIAbstractGvGFirstRoundController
{
    public override string Title
    {
        get { return !SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry ? "聖戦 予選" : "聖戦 本戦準備"; }
    }

    public override string SubTitle
    {
        get { return "パーティ選択"; }
    }

    public override UIAbstractGvGFirstRoundController NextController
    {
        get { return null; }
    }

    public override UIAbstractGvGFirstRoundController PreviousController
    {
        get
        {
            // Helpers count as present only when HelperDtos is non-null and has at least one item;
            // the same test decides the back behaviour and the alert text.
            if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos != null &&
                SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos.Any())
            {
                return SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.TeamMemberSelectController;
            }
            else
            {
                return SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController;
            }
        }
    }

    public override UnityAction BackButtonAction
    {
        get
        {
            return (() =>
            {
                // In the second-battle entry with no helpers there is no helper panel to return
                // to, so back leaves for GvGTopScene; in every other case the manager goes back
                // from this panel.
                if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry &&
                    (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos == null ||
                     !SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos.Any()))
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                    return;
                }
                SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoBackPanel(this);
            });
        }
    }

    public GameObject UserDeckViewPrefab;
    public UIScrollViewController ScrollView;
    public Button StartButton;
    public Text StartButtonLabel;

    public Text TicketLabel;
    public Text PartyName;
    public UserDeckStatusPrefabController DeckStatusPrefabController;
    public Text StageTitle;
    public Text QuestTitle;
    public Text AlertText;

    /// <summary>
    /// 0-based index of the deck page on screen, updated by the subscription made in Start.
    /// </summary>
    private int _currentContent;
    private IDisposable _incrementDisposable;

    private void OnEnable()
    {
        base.OnEnable();
        var questMaster = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedMasterDto ?? SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentBattleDto.GvGQuestMasterDto;

        if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry)
        {
            // 本戦参加パーティ設定
            this.StageTitle.text = "エントリー";
            this.QuestTitle.text = "本戦参加パーティ設定";
            this.TicketLabel.text = string.Empty;
        }
        else
        {
            // With no master selected the shown cost is half the quest's ticket count using
            // integer division, so a count of 5 shows x2.
            var ticketCount = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedMasterDto == null
                ? questMaster.QuestTicketCount / 2
                : questMaster.QuestTicketCount;

            this.StageTitle.text = questMaster.Name;
            this.QuestTitle.text = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.GetDifficultText(questMaster.AreaId);
            this.TicketLabel.text = string.Format("{0} x{1} 消費", SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentTicketDto.QuestTicketMaster.Name, ticketCount);
        }

        if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos == null ||
            !SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos.Any())
        {
            // Set only when there are no helpers; otherwise AlertText keeps whatever it already
            // held.
            this.AlertText.text = "※チームメンバーがいないため助っ人選択ができません。";
        }

        StartCoroutine(CreateDeckPrefabs());
    }

    IEnumerator Start()
    {
        _incrementDisposable = _incrementDisposable.DisposeAndReturnNull();

        // ObserveEveryValueChanged checks the pager value each frame and fires on a change, so
        // each page turn stores the index, writes the matching 1-based deck id to GlobalObject and
        // refreshes the deck status and name.
        _incrementDisposable = ScrollView.CurrentContent.ObserveEveryValueChanged(x => x.Value).Subscribe(currentContent =>
        {
            _currentContent = ScrollView.CurrentContent.Value;
            SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId = _currentContent + 1;

            SetUserStatusAndName();
        }, e =>
        {
        });

        StartButton.onClick.AddListener(() =>
        {
            // Adds 1 to turn the page index into the deck id: the third page, index 2, starts with
            // deck 3.
            SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickBattleStart(_currentContent + 1);
        });

        yield break;
    }

    IEnumerator CreateDeckPrefabs()
    {
        // Read before the pager is rebuilt, so the deck restored afterwards is the one current
        // when the panel opened, not a value the page subscription may write during the rebuild.
        var currentDeckId = SingletonMonoBehaviour<GlobalObject>.Instance.CurrentDeckId;
        this.ScrollView.ClearContents();
        yield return new WaitForEndOfFrame();

        yield return StartCoroutine(ScrollView.CreateScrollView(SingletonMonoBehaviour<GlobalObject>.Instance.UserDecks.ToArray(), UserDeckViewPrefab, SetDataToScrollView, ScrollViewType.Horizontal));

        // Deck 1 is already the first page, so no repositioning is done; deck 4, for example, sets
        // the index to 3 and calls Sort with it.
        if (currentDeckId != 1)
        {
            this._currentContent = currentDeckId - 1;
            ScrollView.Sort(_currentContent);
        }
    }

    /// <summary>
    /// Each page gets the manager, its deck and the manager's SelectedHelperDto, so the same
    /// selected helper is shown with every deck.
    /// </summary>
    private static void SetDataToScrollView(GameObject targetObj, UserDeckDto dto, int index)
    {
        var userDeckStatusPrefabController = targetObj.GetComponentInChildren<QuestSelectDeckSelectPrefabController>();
        var helperDto = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedHelperDto;
        userDeckStatusPrefabController.CreateUserDeckCharacter(SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance, dto, helperDto);
    }
}
