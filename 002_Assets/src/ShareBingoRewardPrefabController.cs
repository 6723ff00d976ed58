/*
 * Shows one bingo-line reward as a line count, a reward name and a cleared mark, or blanks all
 * three texts for a null reward.
 */
using Burst.Shared.Dto.ShareBingo;
using UnityEngine;
using UnityEngine.UI;

public class ShareBingoRewardPrefabController : MonoBehaviour {
    public Text BingoLineText;
    public Text RewardText;
    public Text ProgressText;
    private ShareBingoRewardDto _shareBingoReward;

    public void Set(ShareBingoRewardDto data) {
        if (data == null) {
            _shareBingoReward = null;
            Init();
            return;
        }
        
        _shareBingoReward = data;
        // A count of 12 is shown as 全 instead of a number; any other count, such as 3, gives
        // 3ラインビンゴ.
        BingoLineText.text = string.Format("{0}ラインビンゴ", _shareBingoReward.BingoCount != 12 ? _shareBingoReward.BingoCount.ToString().ToUpper() : "全");
        RewardText.text = _shareBingoReward.Reward.Name;
        ProgressText.text = !_shareBingoReward.IsClear ? string.Empty : "達成!!";
    }

    private void Init() {
        BingoLineText.text = ProgressText.text = RewardText.text = string.Empty;
    }
}
