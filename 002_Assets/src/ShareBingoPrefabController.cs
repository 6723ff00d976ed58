/*
 * Writes one bingo panel's description, summed team progress, reward name, and opening date and
 * nickname into its texts. The complete mark is touched only when showComplete is true, so by
 * default it keeps whatever state it had.
 */
using System.Linq;
using Burst.Shared.Dto.ShareBingo;
using UnityEngine;
using UnityEngine.UI;

public class ShareBingoPrefabController : MonoBehaviour {
    public Text DescriptionText;
    public Text StatusText;
    public Text RewardText;
    public Text OpenDateText;
    public Image CompleteImage;
    private ShareBingoQuestDetailDto _shareBingoQuestDetail;

    public void Set(ShareBingoQuestDetailDto data, bool showComplete = false) {
        _shareBingoQuestDetail = data;
        DescriptionText.text = _shareBingoQuestDetail.Description;
        // Progress is summed over all members' entries; for example, 2 and 3 against a target of
        // 10 show 5/10.
        StatusText.text = string.Format("現状：<color=white>{0}</color>/{1}{2}", _shareBingoQuestDetail.Progresses.Sum(x => x.Progress), _shareBingoQuestDetail.TargetCount, _shareBingoQuestDetail.Unit);
        RewardText.text = string.Format("報酬内容：<color=white>{0}</color>", _shareBingoQuestDetail.Reward.Name);
        OpenDateText.text = string.Format("{0:yyyy/MM/dd}　{1}が開封", _shareBingoQuestDetail.OpenedDate, _shareBingoQuestDetail.OpenedNickname);
        if (showComplete) {
            CompleteImage.gameObject.SetActive(_shareBingoQuestDetail.IsClear);
        }
    }
}
