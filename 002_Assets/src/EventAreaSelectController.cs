/*
 * Shows the areas of one event stage as a vertical list of cards, and lets the player flip every
 * card at once between two info sides. The caller sets EventStageMaster before the object is
 * enabled. OnEnable then runs CreateButton, which clears the list, fills the header through
 * EventQuestPrefabController and builds one card per quest in AreaId order; SetElementData records
 * each card's controller. OnReverse, wired to Stars in Awake, toggles IsActivedMissionPanel and
 * runs the flip animation on every recorded card. OnDisable resets the side to クエスト情報 and clears
 * the flip subscriptions, so each enable starts from that side.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ButtonExtensions = Assets.Scripts.Extensions.ButtonExtensions;

public partial class EventAreaSelectController : AbstractQuestSelectController
{
    public GameObject AreaSelectPrefab;
    /// <summary>
    /// Hidden on enable and shown again only after the list is rebuilt, and only if the stage has a
    /// RebirthDetailDto.
    /// </summary>
    public GameObject RebirthDetailPanel;
    public Button Stars;
    public Button RebirthDetail;
    public UIScrollViewController ScrollView;
    public EventQuestSelectPrefabController EventQuestPrefabController;

    public override string Title
    {
        get
        {
            // Passing an empty string makes the title only the quest-mode text that
            // QuestSelectManager appends.
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty);
        }
    }

    public override string SubTitle
    {
        get
        {
            return "エリア選択";
        }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.EventQuestSelect; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            return () =>
            {
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this);
            };
        }
    }

    protected override Voice? PlayVoice
    {
        get { return Voice.攻略したいエリアを選択して下さい; }
    }

    /// <summary>
    /// Card controllers of the current list. SetElementData adds to it as the scroll view creates
    /// each card, and CreateButton clears it before a rebuild; OnReverse flips exactly these cards.
    /// </summary>
    private readonly List<MainAreaSelectPrefabController> _controllers = new List<MainAreaSelectPrefabController>();
    /// <summary>
    /// Holds running flip subscriptions. Clear on disable lets the object be enabled again, and
    /// Dispose on destroy ends it for good.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public EventStageMasterDto EventStageMaster { get; set; }

    /// <summary>
    /// Kept in step with IsActivedMissionPanel by OnReverse and passed to each card's flip
    /// animation.
    /// </summary>
    private QuestSelectManager.AreaSelectType _selectTypeState;
    private bool IsActivedMissionPanel { get; set; }

    #region Life Cycle

    private void Awake()
    {
        Stars.OnClickResistOverlapAction(OnReverse, 0.5f);
        // EventStageMaster is read at click time, so the details shown belong to the stage set
        // when the button is tapped.
        RebirthDetail.OnClickResistOverlapAction(() => RebirthDetailOverNoticeManager.Instance.Create(EventStageMaster.RebirthDetailDto));
    }

    private void OnEnable()
    {
        RebirthDetailPanel.SetActive(false);
        StartCoroutine(CreateButton());
        base.OnEnable();
    }

    private void OnDisable()
    {
        _selectTypeState = QuestSelectManager.AreaSelectType.クエスト情報;
        IsActivedMissionPanel = false;
        _disposable.Clear();
        base.OnDisable();
    }

    private void OnDestroy()
    {
        _disposable.Dispose();
    }

    #endregion

    private IEnumerator CreateButton()
    {
        // With no stage set, nothing is cleared or built, and the rebirth panel stays hidden.
        if (EventStageMaster == null)
        {
            yield break;
        }

        ScrollView.ClearContents();
        _controllers.Clear();
        // Waits for the end of the frame so the cleared contents are gone before new cards are
        // created.
        yield return new WaitForEndOfFrame();

        EventQuestPrefabController.SetAreaTitle(EventStageMaster);
        // Sets the on-screen order: for example, AreaIds 3, 1, 2 appear as 1, 2, 3.
        var eventmasters = EventStageMaster.EventQuestMasterDtos.OrderBy(x=>x.AreaId);
			
        // Waited on so the rebirth panel below is handled only after all cards exist.
        yield return StartCoroutine(ScrollView.CreateScrollView(eventmasters, AreaSelectPrefab, SetElementData, ScrollViewType.Vertical));
        
		// Moves the panel after the newly created cards in the hierarchy, so it ends up last in
		// the content.
		RebirthDetailPanel.transform.SetAsLastSibling();
        RebirthDetailPanel.SetActive(EventStageMaster.RebirthDetailDto != null);
    }

    /// <summary>
    /// Flips every area card between its quest and mission side.
    /// </summary>
    private void OnReverse()
    {
        // Starts false after each disable, so the first tap shows ミッション情報 and the second returns
        // to クエスト情報.
        IsActivedMissionPanel = !IsActivedMissionPanel;
        _selectTypeState = IsActivedMissionPanel ? QuestSelectManager.AreaSelectType.ミッション情報 : QuestSelectManager.AreaSelectType.クエスト情報;
        // All flips run together, and WhenAll completes when the last card finishes. The
        // subscription goes into _disposable, so disabling the object clears it.
        _controllers
            .Select(x => Observable.FromCoroutine(() => x.OnReverseAnimation(_selectTypeState)))
            .WhenAll()
            .Subscribe()
            .AddTo(_disposable);
    }

    private void SetElementData(GameObject target, QuestMasterDto questMaster, int index)
    {
        var controller = target.GetComponent<MainAreaSelectPrefabController>();
        controller.SetData(questMaster);
        _controllers.Add(controller);
    }
}
