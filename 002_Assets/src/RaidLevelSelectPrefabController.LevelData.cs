using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Raid;

public partial class RaidLevelSelectPrefabController
{
    /// <summary>
    /// レイドの難易度ボタン。証が足りない・未開放なら押せず、押すとその難易度で次のパネルへ進む
    /// </summary>
    public void SetSelectLevelData(RaidQuestMasterDto dto)
    {
        // The button is wired on the first call only; OnEnable sets the same dto again.
        var isFirst = _raidDto == null;
        _raidDto = dto;
        _areaId = dto.AreaId;

        // AreaId is 1-based, so area 1 maps to sprite index 0.
        LevelImage.sprite = LevelSpriteList[dto.AreaId - 1];
        LevelImage.enabled = true;
        LevelLabel.text = SingletonMonoBehaviour<UIRaidModeManager>.Instance.GetDifficultText(dto.AreaId);
        SetUsedTicketCount(dto.QuestTicketNum);
        ExecuteCheckSelectLevel(dto, dto.QuestTicketNum);

        if (!isFirst) return;
        CurrentButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.AreaId = _areaId;
            SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoNextPanel();
        }, 2f);
    }
}
