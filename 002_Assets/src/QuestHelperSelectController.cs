/*
 * Builds the helper selection screen of the quest flow. Start takes the helper list already loaded
 * into the QuestSelectManager's API controller and drops entries that have no leader character. It
 * then has the scroll view create one prefab per remaining helper, using SetElementData as the
 * callback for each element. Title, voice and navigation properties feed the shared quest select
 * base class.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestHelperSelectController : AbstractQuestSelectController
{
    public GameObject HelperSelectPrefab;
    public UIScrollViewController ScrollView;

    public override string Title
    {
        get { return SingletonMonoBehaviour<QuestSelectManager>.Instance.AppendQuestModeToTitle(""); }
    }

    public override string SubTitle
    {
        get { return "助っ人選択"; }
    }

    protected override Voice? PlayVoice
    {
        get { return Voice.助っ人をタップで選択してください; }
    }

    public override AbstractQuestSelectController PreviousController
    {
        get
        {
            // Main quests step back to the main area selection and every other type steps back to
            // the event area selection; swapping the branches changes where Back lands.
            if (SingletonMonoBehaviour<QuestSelectManager>.Instance.SelectedQuestType == Burst.Shared.Common.AppCode.QuestType.メイン)
                return SingletonMonoBehaviour<QuestSelectManager>.Instance.MainAreaSelect;
            else
                return SingletonMonoBehaviour<QuestSelectManager>.Instance.EventAreaSelect;
        }
    }

    public override UnityAction BackButtonAction
    {
        get { return () => SingletonMonoBehaviour<QuestSelectManager>.Instance.OnGoBack(this); }
    }

    void Start()
    {
        // Helpers with a null LeaderCharacter are filtered out because each row reads its stats
        // from that character. An empty result yields an empty list.
        var helpersQuest = SingletonMonoBehaviour<QuestSelectManager>.Instance.QuestSelectApi.QuestSelectDto.QuestHelperDtos
            .Where(x => x.LeaderCharacter != null).ToArray();
        StartCoroutine(ScrollView.CreateScrollView(helpersQuest, HelperSelectPrefab, SetElementData, ScrollViewType.Vertical));
    }

    void SetElementData(GameObject target, Burst.Shared.Dto.Quest.QuestHelperDto helper, int index)
    {
        var helperSelectPrefabController = target.GetComponent<QuestHelperSelectPrefabController>();
        // The quest variant of the prefab setup routes a tap to QuestSelectManager.OnSelectHelper.
        // A long tap opens the leader's detail against this panel.
        helperSelectPrefabController.SetDataQuest(helper, () => SingletonMonoBehaviour<QuestSelectManager>.Instance.ShowCharacterDetail(this.gameObject, helper.LeaderCharacter, QuestSelectManager.Panel.QuestHelper));
    }
}
