/*
 * Fills one raid difficulty card with a level sprite chosen by area id, mission stars and titles,
 * a clear marker and a lock panel. The button is locked when the quest is not displayable, in
 * which case the unlock requirement is shown. It is also locked outside the RaidTop tutorial state
 * when the ticket cost exceeds the current ticket count from UIRaidModeManager. A click writes the
 * stored area id into that manager and advances.
 */
using System;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Raid;
using static Burst.Shared.Common.AppCode;
using UnityEngine.UI;

public class RaidMissionPrefabController : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject ClearLabel;
    public Button CurrentButton;
    public Image LevelImage;
    public UnityEngine.GameObject AlertPanel;
    public Text AlertText;
    private int _areaId;
    public Image[] MissionStartList = new Image[3];
    public Text[] MissionTextList = new Text[3];

    public UnityEngine.Sprite[] LevelSpriteList = new UnityEngine.Sprite[4];

    // Use this for initialization
    private void Awake()
    {
        // The handler is registered once and reads _areaId at click time, so SetMissionData must
        // run before the button is used.
        this.CurrentButton.OnClickResistOverlapAction(() =>
        {
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.AreaId = _areaId;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoNextPanel();
        }, 2f);
    }

    public void SetMissionData(RaidQuestMasterDto dto)
    {
        //変数に格納
        this._areaId = dto.AreaId;

        //レベルの表示
        this.LevelImage.sprite = this.LevelSpriteList[dto.AreaId - 1];

        //現在証所持数
        var firstTicket = Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentTicket;
        var index = 0;

        // index walks the mission slots: more than three missions overrun the default three-slot
        // arrays, and fewer missions leave the later slots unchanged.
        foreach (var mission in dto.MissionMasterDto.RaidQuestMissionDtos)
        {
            // Cleared missions show a white star and uncleared ones a black star.
            this.MissionStartList[index].color = mission.IsClear ? UnityEngine.Color.white : UnityEngine.Color.black;
            this.MissionTextList[index].text = mission.ClearConditionTitle;

            index++;
        }

        ClearLabel.SetActive(dto.IsClear);

        if (!dto.IsDisplay)
        {
            //レベルボタンを選択できなくする
            CurrentButton.interactable = false;

            //未開放
            AlertPanel.SetActive(true);
            // The text shows three lines: the required stage, the required area in brackets, and
            // "クリアで開放".
            AlertText.text =
                $"{dto.NeedStageName}{Environment.NewLine}「{dto.NeedAreaName}」{Environment.NewLine}クリアで開放";
        }
        else if (
            (Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidState != RaidTutorialState.RaidTop) &&
            (dto.QuestTicketNum > firstTicket.ItemCount)
        )
        {
            //レベルボタンを選択できなくする
            CurrentButton.interactable = false;

            // Only a cost strictly above the held count locks the button; for example a cost of 2
            // with 1 held.
            AlertPanel.SetActive(true);
            AlertText.text = $"勇気の証が足りません";
        }
        else
        {
            CurrentButton.interactable = true;

            AlertPanel.SetActive(false);
            AlertText.text = string.Empty;
        }
    }
}
