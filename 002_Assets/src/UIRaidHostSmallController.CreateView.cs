/*
 * Builds the difficulty view for the chosen raid stage and type. It places one button, mission and
 * reward count per difficulty slot, then loads the cash reward image once. The _stageId and
 * _typeId pair it has already built is cached, so a repeated call for the same pair does nothing.
 */
using System.Linq;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using UniRx;

public partial class UIRaidHostSmallController
{
    /// <summary>
    /// 選んだステージとタイプの難易度ごとのボタン、ミッション、報酬を並べる。同じステージとタイプなら作り直さない
    /// </summary>
    private void CreateView()
    {
        var manager = SingletonMonoBehaviour<UIRaidModeManager>.Instance;
        // The cache is checked against the manager's current choice.
        if (manager.StageId == _stageId && manager.TypeId == _typeId)
        {
            return;
        }
        // The ids are stored before the quests are checked. If no quests match, a later call with
        // the same ids also returns early.
        _stageId = manager.StageId;
        _typeId = manager.TypeId;

        // One quest per difficulty; each goes to the slot of its AreaId (1..4).
        var quests = manager.RaidMasterList
            .Where(x => x.StageId == _stageId && x.TypeId == _typeId)
            .OrderBy(x => x.AreaId)
            .ToArray();
        if (!quests.Any())
        {
            return;
        }

        TitleController.SetMiddleData(quests, false);
        foreach (var quest in quests)
        {
            // AreaId is 1-based. For example, AreaId 3 fills slot index 2 of each array, and an
            // AreaId outside 1..4 throws.
            var index = quest.AreaId - 1;
            RaidLevelControllers[index].SetSelectLevelData(quest);
            RaidControllers[index].SetMissionData(quest);
            LevelLabels[index].text = manager.GetDifficultText(quest.AreaId);
            // For example, a reward of 5 items shows "x5". A quest without a cash reward shows an
            // empty label.
            LevelRewards[index].text = quest.RewardCashDto == null ? string.Empty : string.Format("x{0}", quest.RewardCashDto.ItemNum);
        }

        // The first quest that has a cash reward supplies the title and image. When none has one,
        // they are left unchanged.
        var rewardCash = quests.Select(x => x.RewardCashDto).FirstOrDefault(x => x != null);
        if (rewardCash == null)
        {
            return;
        }
        CashRewardTitle.text = rewardCash.Name;
        // The loading indicator is hidden on both success and error. Each callback checks that the
        // objects still exist.
        LoadindImages.SetActive(true);
        _disposable = AssetBundlePath.GetRaidCashObservable(rewardCash.ItemId, out _assetBundleStruct)
            .Subscribe(sprite =>
            {
                if (CashImage) CashImage.sprite = sprite;
                if (LoadindImages) LoadindImages.SetActive(false);
            }, ex =>
            {
                if (LoadindImages) LoadindImages.SetActive(false);
            });
    }
}
