/*
 * Lists every ticket stage and event stage in the quest select data as a vertical scroll of stage
 * banners, or shows NotFound when there are none. On enable, CreateButton clears the list and
 * waits one frame end. It then merges TicketStageMasterDtos and EventStageMasterDtos, ticket
 * stages first, and passes each stage to SetElementData, which hands it to that card's
 * EventQuestSelectPrefabController. Back goes through QuestSelectManager.OnGoBack to whichever
 * screen PreviousController picks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.UI;

public class EventQuestSelectController : AbstractQuestSelectController {

    public GameObject EventQuestStageSelectPrefab;
    public UIScrollViewController ScrollView;
    public GameObject NotFound;

    public override string Title{
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty); }
    }

    public override string SubTitle {
        get { return string.Empty; }
    }

    protected override Voice? PlayVoice{
        get { return Voice.攻略したいステージを選択して下さい; }
    }

    public override AbstractQuestSelectController PreviousController{
        get
        {
            // Back goes to mode select for sanctuary quests, and to quest type select for every
            // other type.
            return SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType == Burst.Shared.Common.AppCode.QuestType.聖域 ?
                (AbstractQuestSelectController)SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestModeSelect :
                SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestTypeSelect;
        }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction{
        get{
            return () => {
                SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this);
            };
        }
    }

    void OnEnable(){
        StartCoroutine(CreateButton());
        base.OnEnable();
    }

    IEnumerator CreateButton(){
        ScrollView.ClearContents();
        gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();

        var ticketDtos = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.TicketStageMasterDtos;
        // Starts empty, so a null or empty ticket list leaves nothing to merge.
        EventStageMasterDto[] eventStageMasters = new EventStageMasterDto[0];
        if (ticketDtos != null && ticketDtos.Any())
        {
            eventStageMasters = ticketDtos;
        }
        var eventDtos = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.EventStageMasterDtos;
        if (eventDtos != null && eventDtos.Any())
        {
            // Concatenates only when tickets exist. For example, 2 ticket stages and 3 event
            // stages give 5 cards with the tickets first; with no tickets the event array is used
            // as it is.
            eventStageMasters = eventStageMasters.Any() ?
                eventStageMasters.Concat(eventDtos).ToArray() : eventDtos;
        }

        // NotFound is switched to match the merged result on every enable, so it never stays
        // visible over a filled list.
        if (eventStageMasters.Any())
        {
            NotFound.SetActive(false);
            // Not waited on: CreateButton finishes while the scroll view may still be creating
            // cards.
            StartCoroutine(ScrollView.CreateScrollView(eventStageMasters, EventQuestStageSelectPrefab, SetElementData, ScrollViewType.Vertical));
        }
        else
        {
            NotFound.SetActive(true);
        }
    }

    /// <summary>
    /// Static because it uses only the card passed in and no state of this controller.
    /// </summary>
    private static void SetElementData(GameObject target, EventStageMasterDto eventStageMaster, int index)
    {
        var controller = target.GetComponent<EventQuestSelectPrefabController>();
        controller.SetData(eventStageMaster);
    }
}
