/*
 * Shows the event schedule as a list with two tabs: upcoming events and events already started. On
 * enable it loads the saved reminder entries from PlayerPrefs into
 * QuestSelectManager.EventPushData, which the list cards read and change, then opens the upcoming
 * tab. Each tab handler returns early if its tab is already current. Otherwise it swaps highlight
 * and text colours, filters the schedule by start time against the NTP clock and rebuilds the list
 * through CreateButton.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Components.QuestScene.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.UI;

public class EventScheduleController : AbstractQuestSelectController
{
    public GameObject EventSchedulePrefab;
    public UIScrollViewController ScrollView;
    public Button InPlanButton;
    public Image PlanBlinkImage;
    public Text PlanText;
    public Button InSessionButton;
    public Image SessionBlinkImage;
    public Text SessionText;

    public override string Title
    {
        get { return "イベントスケジュール"; }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    protected override Voice? PlayVoice
    {
        get { return null; }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestTypeSelect; }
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

    private void Awake()
    {
        InPlanButton.OnClickResistOverlapAction(OnClickInPlan, 1f);
        InSessionButton.OnClickResistOverlapAction(OnClickInSession, 1f);
    }

    private void OnEnable()
    {
        // Reads the dictionary under the same key EventSchedulePrefabController writes to. A null
        // result is replaced with an empty dictionary, so cards can always look up keys.
        var pushData = PlayerPrefsExtensions.GetClass<System.Collections.Generic.Dictionary<int, EventQuestData>>("115w+yJwgCz!?");
        SingletonMonoBehaviour<QuestSelectManager>.Instance.EventPushData = pushData ?? new System.Collections.Generic.Dictionary<int, EventQuestData>();
        // On a later enable while the upcoming tab is still current, this returns at once and the
        // earlier list stays as it is.
        OnClickInPlan();

        base.OnEnable();
    }

    IEnumerator CreateButton(EventQuestScheduleDetailDto[] dtos)
    {
        ScrollView.ClearContents();
        gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();

        // Not waited on; cards may still be appearing after CreateButton ends.
        StartCoroutine(ScrollView.CreateScrollView(dtos, EventSchedulePrefab, SetElementData, ScrollViewType.Vertical));
    }

    void SetElementData(GameObject target, EventQuestScheduleDetailDto dto, int index)
    {
        var controller = target.GetComponent<EventSchedulePrefabController>();
        controller.SetData(dto);
    }

    /// <summary>
    /// True while the upcoming tab is current. It starts false, so the first OnClickInPlan always
    /// builds the list.
    /// </summary>
    bool _isPlanAnime { get; set; }

    void OnClickInPlan()
    {
        if (_isPlanAnime)
        {
            return;
        }

        PlanBlinkImage.enabled = true;
        PlanText.color = Color.black;
        SessionBlinkImage.enabled = false;
        SessionText.color = Color.yellow;
        _isPlanAnime = true;

        var nowDate = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        // Upcoming means StartDate strictly after now, sorted by start time, with ties by StageId
        // descending. For example, two events at the same start with stages 2 and 5 list stage 5
        // first.
        var schedules = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.EventScheduleDto.EventScheduleDtos.Where(x => x.StartDate > nowDate).OrderBy(x => x.StartDate).ThenByDescending(x=>x.StageId).ToArray();
        StartCoroutine(CreateButton(schedules));
    }

    void OnClickInSession()
    {
        if (!_isPlanAnime)
        {
            return;
        }

        PlanBlinkImage.enabled = false;
        PlanText.color = Color.yellow;
        SessionBlinkImage.enabled = true;
        SessionText.color = Color.black;
        _isPlanAnime = false;

        var nowDate = SingletonMonoBehaviour<NtpDateTime>.Instance.Now;
        // StartDate at or before now, so each schedule falls into exactly one of the two tabs.
        // EndDate plays no part in either filter.
        var schedules = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.EventScheduleDto.EventScheduleDtos.Where(x => x.StartDate <= nowDate).OrderBy(x => x.StartDate).ThenByDescending(x => x.StageId).ToArray();
        StartCoroutine(CreateButton(schedules));
    }
}
