using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.TalkList;
using UnityEngine;

public class TalkPrefabController : MonoBehaviour
{
    public GameObject ListPanel;
    public GameObject HistoryPanel;

    public UnityEngine.UI.Image IconImage;
    public UnityEngine.UI.Button Button;
    public GameObject CharacterIconParent;
    public GameObject CharacterIconPrefab;

    private TalkDto _talk;

    private CharacterIconController _characterIconController;

    private void Start()
    {
        // The 2 passed with the click handler is shared with the tab buttons; the tab is saved in
        // TempTalkType so the list scene reopens on the same tab.
        this.Button.OnClickResistOverlapAction(() =>
        {
            UITalkManager.TargetTalk = this._talk;
            UITalkListManager.TempTalkType = UITalkListManager.Instance.CurrentType;
            GlobalNavigatorController.Instance.LoadScene("TalkScene", 0, () =>
            {
                GlobalNavigatorController.Instance.LoadScene("TalkListScene", 0, null);
            });
        }, 2);
    }

    public void Set(TalkDto data)
    {
        this._talk = data;
        HistoryPanel.SetActive(false);
        ListPanel.SetActive(false);

        // The history tab uses HistoryPanel; every other tab uses ListPanel.
        var currentPanel = (UITalkListManager.Instance.CurrentType != UITalkListManager.TalkType.履歴はありません ? ListPanel : HistoryPanel);
        currentPanel.SetActive(true);

        // The icon is made only once per row, so a recycled row keeps the character from its first
        // Set even after it is rebound to another talk.
        if (_characterIconController == null)
        {
            var characterIconObject = Instantiate(this.CharacterIconPrefab, Vector3.zero, Quaternion.identity);
            characterIconObject.transform.SetParent(this.CharacterIconParent.transform, false);
            _characterIconController = characterIconObject.GetComponent<CharacterIconController>();
            _characterIconController.Set(data.LeaderCharacterId);
        }

        var textList = currentPanel.GetComponentsInChildren<UnityEngine.UI.Text>();

        // 未読がある場合はトークアイコンの背景を黄色に変更
        if (data.UnreadCount > 0)
        {
            // Only ever set to yellow here; a recycled row keeps that colour when rebound to a
            // talk with no unread lines.
            IconImage.color = Color.yellow;
        }

        // Text
        foreach (var currentText in textList)
        {
            switch (currentText.name)
            {
                case "UnReadCount":
                    // 未読がある場合は、テキスト情報表示
                    if (data.UnreadCount > 0)
                    {
                        currentText.enabled = true;
                        // Rich-text tags colour only the count.
                        currentText.text = $"未読<color=yellow>{data.UnreadCount}</color>件";
                    }
                    else
                    {
                        currentText.enabled = false;
                    }
                    break;
                case "SpeechTime":
                    currentText.text = data.LatestSpeechTime.ToString("yyyy/MM/dd HH:mm");
                    break;
                case "PlayerName":
                    currentText.text = data.Nickname;
                    break;
                case "LastLogin":
                    currentText.text = data.LastLogin.ToLastLoginTimeString();
                    break;
                case "Rank":
                    currentText.text = data.Rank.ToString();
                    break;
                case "Message":
                    currentText.text = data.LatestSpeechText;
                    break;
                case "Status":
                    currentText.text = data.IsTeamMember ? "チーム" : "フレンド";
                    break;
            }
        }
    }
}
