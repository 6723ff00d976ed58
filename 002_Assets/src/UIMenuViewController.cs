/*
 * Fills the battle menu with stage and raid titles, a stage progress bar with a player marker, and
 * the quest mission list. Awake creates the view and retire motion helpers through the battle
 * activator and wires the retire and escape buttons to them. Each time the menu is enabled, the
 * titles are refreshed, and the progress and mission panels are refreshed only if they are active.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.UI;

public class UIMenuViewController : MonoBehaviour
{
    public GameObject StageProgress;
    public GameObject RaidTimerObj;
    public GameObject ButtonPanel;
    public GameObject MissionPanel;

    public Image StageSlider;

    public Text StageTitle;
    public Text StageSubTitle;
    public Text RaidTitle;
    public Text RaidSubTitle;
    public Text StageCount1;
    public Text StageCount2;
    public Text UITimerMinLabel;
    public Text UITimerSecLabel;

    public Button StampViewButton;
    public Button RetireButton;
    public Button RaidEscapeButton;
    public Button RaidRankingButton;
    public RectTransform PlayerIcon;

    public Text[] MissionStateTexts = new Text[3];
    public Text[] MissionTitles = new Text[3];

    private UIMenuViewMotion UIMenuViewMotion { get; set; }

    private UIMenuRetireMotion UiMenuRetireMotion { get; set; }

    const float OffSetPos = 400f;
    const float RelativePos = 800f;

    private void Awake()
    {
        // Both helpers come from the battle activator with this controller passed in, and the
        // casts require the matching types to be returned.
        UIMenuViewMotion = (UIMenuViewMotion)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIMenuViewMotion, this);
        UiMenuRetireMotion = (UIMenuRetireMotion)SingletonMonoBehaviour<BattleManager>.Instance.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIMenuRetireMotion, this);

        UIMenuViewMotion.Initialize();
        RetireButton.OnClickResistOverlapAction(UiMenuRetireMotion.OnClickRetire, 2f);
        RaidEscapeButton.OnClickResistOverlapAction(UiMenuRetireMotion.OnClickEscape, 2f);
    }

    private void OnEnable()
    {
        var qm = SingletonMonoBehaviour<BattleManager>.Instance.QuestMaster;
        // The last selected stage and area names win, while null or empty values fall back to the
        // country enum name and the quest name. Stage and raid labels get the same text.
        StageTitle.text = RaidTitle.text = !string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName) ? SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedStageName : ((CountryType)qm.CountryId).ToString();
        StageSubTitle.text = RaidSubTitle.text = !string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedAreaName) ? SingletonMonoBehaviour<GlobalObject>.Instance.LastSelectedAreaName : qm.QuestName;

        // Only panels that are already active get refreshed.
        if (StageProgress.activeSelf)
        {
            SetStageProgress();
        }
        if (MissionPanel.activeSelf)
        {
            SetUserQuestMission();
        }
    }

    private void SetUserQuestMission()
    {
        MissionPanel.SetActive(true);
        var missions = SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.QuestMissionMasterDtos;
        if (missions != null && missions.Any())
        {
            // MissionId is used as a 1-based row, so mission 1 fills MissionTitles[0], and ids
            // must lie within 1 to MissionTitles.Length.
            for (int i = 0; i < missions.Length; i++)
            {
                var index = i;
                MissionTitles[missions[index].MissionId - 1].text = missions[index].ClearConditionTitle;

                var userMission = SingletonMonoBehaviour<BattleDataHolder>.Instance.BattleApiModel.UserQuestMissionDtos.FirstOrDefault(x => x.MissionId == missions[index].MissionId);
                // Missions with no user record, or not yet cleared, keep their default state text
                // and title colour.
                if(userMission == null || userMission.IsClear == false) continue;

                MissionStateTexts[i].text = "CLEAR";
                MissionTitles[missions[index].MissionId - 1].color = Color.white;
            }
        }
        else
        {
            // With no missions, the first row shows a notice and the other rows are hidden.
            MissionTitles[0].text = "<color=yellow>       ※ミッションはありません</color>";
            Enumerable.Range(1, MissionTitles.Length - 1).ForEach(index => MissionTitles[index].gameObject.SetActive(false));
        }
    }

    private void SetStageProgress()
    {
        var qm = SingletonMonoBehaviour<BattleManager>.Instance.QuestMaster;
        // The battle count is 1-based, so the first battle gives progress 0.
        int barProgress = SingletonMonoBehaviour<BattleManager>.Instance.Battle.Count.Value - 1;
        int barMax = qm.BattleMasters.Length - 1;
        // Fill is (count - 1) / (battles - 1); e.g. the third of five battles gives 2/4 = 0.5.
        StageSlider.fillAmount = (float)(SingletonMonoBehaviour<BattleManager>.Instance.Battle.Count.Value - 1) / (qm.BattleMasters.Length - 1);

        // pos = 400 - 800 / barMax * progress, which moves the marker from right to left and
        // clamps it to ±320. With five battles, the first gives 400, clamped to 320, the third
        // gives 0, and the last gives -400, clamped to -320.
        float pos = OffSetPos - RelativePos / barMax * barProgress;
        PlayerIcon.localPosition = pos > 0
            ? new Vector2(pos > 320 ? 320 : pos, -50)
            : new Vector2(pos < -320 ? -320 : pos, -50);

        // Shown 1-based: "3" of "5" for the third of five battles.
        StageCount1.text = string.Format("{0}", (barProgress + 1));
        StageCount2.text = string.Format("{0}", (barMax + 1));
    }
}
