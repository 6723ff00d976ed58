/*
 * Shows the stage list for main quests. Each time the object is enabled, it rebuilds ScrollView
 * from QuestSelectDto.StageMasterDtos, one MainQuestSelectPrefabController card per stage, and
 * Back returns to QuestTypeSelect.
 */
using Assets.Scripts.EnumValues;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MainQuestSelectController : AbstractQuestSelectController
{
    public GameObject MainQuestStagePrefab;

    public UIScrollViewController ScrollView;

    public override string Title
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(string.Empty); }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    protected override Voice? PlayVoice {
        get { return Assets.Scripts.EnumValues.Voice.攻略したいステージを選択して下さい; }
    }

    public override AbstractQuestSelectController PreviousController
    { 
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestTypeSelect; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get { return () => { SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this); }; }
    }

    void OnEnable()
    {
        StartCoroutine(CreateButton());
        base.OnEnable();
    }

    private IEnumerator CreateButton()
    {
        // Clears the list before each rebuild, since OnEnable runs this on every activation.
        ScrollView.ClearContents();
        gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();

        // Highest StageId comes first, and CountryId, also descending, only orders stages that
        // share a StageId; for example, ids 3, 1, 2 show as 3, 2, 1.
        StartCoroutine(ScrollView.CreateScrollView(SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.StageMasterDtos
               .OrderByDescending(x => x.StageId).ThenByDescending(x => x.CountryId).ToArray(), MainQuestStagePrefab, SetElementData, ScrollViewType.Vertical));
    }

    /// <summary>
    /// Per-card callback for CreateScrollView; passes the stage to the card, and the index is
    /// unused.
    /// </summary>
    private void SetElementData(GameObject target, Burst.Shared.Dto.Quest.StageMasterDto stageMaster, int index)
    {
        var mainQuestSelectPrefabController = target.GetComponent<MainQuestSelectPrefabController>();
        mainQuestSelectPrefabController.SetData(stageMaster);
    }
}
