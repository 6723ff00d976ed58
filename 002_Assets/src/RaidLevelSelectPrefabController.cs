/*
 * Fills one difficulty button, either for a raid quest or for a first-round GvG quest. The GvG
 * overload picks the level sprite by area id and shows the difficulty text and ticket cost. It
 * compares that cost with the current user's first ticket entry from UIGvGFirstRoundManager and
 * wires the click to store the chosen quest there before advancing. ExecuteCheckSelectLevel locks
 * or unlocks the button for raid quests from IsDisplay, the raid tutorial state and the ticket
 * count. OnEnable calls SetSelectLevelData again with the stored raid row whenever one is set.
 */
using System;
using System.Linq;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Raid;
using static Burst.Shared.Common.AppCode;
using Ionic.Zlib;
using UniRx;
using UnityEngine.UI;

public partial class RaidLevelSelectPrefabController : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject AlertPanel;
    public Button CurrentButton;
    public Image LevelImage;
    public Text LevelLabel;
    public Text TicketCount;
    public Text AlertText;
    private int _areaId;

    public UnityEngine.Sprite[] LevelSpriteList = new UnityEngine.Sprite[4];
    private IDisposable _disposable;
    private RaidQuestMasterDto _raidDto;

    private void SetUsedTicketCount(int usedTicketCount)
    {
        // Unity's null test also treats a destroyed Text as missing, so the method then does
        // nothing.
        if (!TicketCount)
            return;

        // Example: usedTicketCount 3 displays "証 x 3".
        TicketCount.text = $"証 x {usedTicketCount}";
    }

    private void OnEnable()
    {
        // Until a raid row has been stored there is nothing to redraw.
        if (_raidDto == null)
            return;

        SetSelectLevelData(_raidDto);
    }

    private void ExecuteCheckSelectLevel(RaidQuestMasterDto dto, int usedTicketCount)
    {
        //現在証所持数
        var firstTicket = Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.CurrentTicket;

        // A hidden quest is reported as "未開放" first. The ticket shortage is checked only for
        // displayable quests, and it is skipped while RaidState equals RaidTutorialState.RaidTop,
        // so in that state a displayable quest is always selectable.
        if (!dto.IsDisplay)
        {
            //レベルボタンを選択できなくする
            CurrentButton.interactable = false;

            //未開放
            AlertPanel.SetActive(true);
            AlertText.text = "未開放";
        }
        else if (
            (Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIRaidModeManager>.Instance.RaidState != RaidTutorialState.RaidTop) &&
            (usedTicketCount > firstTicket.ItemCount)
        )
        {
            //レベルボタンを選択できなくする
            CurrentButton.interactable = false;
            AlertPanel.SetActive(true);
            // Inside this branch IsDisplay is already true, so the text is always the two-line
            // shortage message.
            AlertText.text = dto.IsDisplay ? string.Join(Environment.NewLine, new[] { "勇気の証が", "足りません" }) : "未開放";
        }
        else
        {
            CurrentButton.interactable = true;
            AlertPanel.SetActive(false);
            AlertText.text = string.Empty;
        }
    }

    public void SetSelectLevelData(GvGFirstQuestMasterDto dto)
    {
        //変数に格納
        _areaId = dto.AreaId;

        // AreaId is 1-based: area 1 maps to LevelSpriteList[0], and with the default four slots an
        // id outside 1..4 throws.
        this.LevelImage.sprite = LevelSpriteList[dto.AreaId - 1];
        this.LevelImage.enabled = true;

        //難易度の表示
        this.LevelLabel.text = Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.GetDifficultText(dto.AreaId);
        this.SetUsedTicketCount(dto.QuestTicketCount);

        // First throws if no user entry matches GlobalObject's Uid or if that user has no ticket
        // entries.
        var firstTicket = Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController
            .FirstRoundDto.TeamGvGDto.UserGvGDtos
            .First(x => x.Uid == Assets.Scripts.Components.Common.SingletonMonoBehaviour<GlobalObject>.Instance.Uid)
            .QuestTicketDtos.First();

        // チケットが足りてない時
        if (dto.QuestTicketCount > firstTicket.ItemCount)
        {
            // Example: a cost of 5 against 3 held disables the button and shows the shortage
            // alert, while equal counts pass.
            this.CurrentButton.interactable = false;

            AlertPanel.SetActive(true);
            AlertText.text = string.Join(Environment.NewLine, new[] { "聖域の証が", "足りません" });
        }
        else
        {
            this.CurrentButton.interactable = true;

            AlertPanel.SetActive(false);
            AlertText.text = string.Empty;
        }

        // The lambda captures dto, so a click stores this exact row as SelectedMasterDto, clears
        // CurrentBattleDto and then advances using the manager's MainController.
        this.CurrentButton.OnClickResistOverlapAction(() =>
        {
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedMasterDto = dto;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.CurrentBattleDto = null;
            Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoNextPanel(
                Assets.Scripts.Components.Common.SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController);
        }, 2f);
    }
}
