/*
 * Fills one sanctuary tile on the GvG top screen from a GvGTopDto. Set picks the icon and chooses
 * which of two text panels to show, based on the event status and on whether the sanctuary has a
 * first-stage entry and team info. It also stores the click handler that opens the matching
 * ranking controller on UIGvGTopManager. Start then registers that stored handler on the button,
 * so Set has to run before Start for the click to reach it. TextPanels[0] is filled through
 * SanctuaryText and TeamCountText, while TextPanels[1] is filled through the Texts array.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 各聖域の予選・本戦進出状況を制御するクラス
/// </summary>
public class GvGSanctuarySituationPrefabController : MonoBehaviour
{
    /// <summary>
    /// ボタンオブジェクト
    /// </summary>
    public Button Button;

    /// <summary>
    /// 詳細アイコン
    /// </summary>
    public Image DetailIcon;

    /// <summary>
    /// 聖域アイコン
    /// </summary>
    public Image SanctuaryIcon;

    /// <summary>
    /// 表示するテキストパネル
    /// </summary>
    public GameObject[] TextPanels;

    /// <summary>
    /// 聖域名
    /// </summary>
    public Text SanctuaryText;

    /// <summary>
    /// チーム数のテキスト
    /// </summary>
    public Text TeamCountText;

    /// <summary>
    /// テキスト配列
    /// </summary>
    public Text[] Texts;

    /// <summary>
    /// 聖域のアイコン配列
    /// </summary>
    public Sprite[] SanctuaryIcons;

    /// <summary>
    /// GvGの状態
    /// </summary>
    private GvGStatus _status;

    /// <summary>
    /// 聖域種別
    /// </summary>
    private GvGSanctuaryType _type;

    /// <summary>
    /// ボタンアクション
    /// </summary>
    private Action _buttonAction;

    void Start()
    {
        // The delegate value held at this moment is what gets passed, so assigning _buttonAction
        // later in Set does not change what was handed over here.
        this.Button.OnClickResistOverlapAction(this._buttonAction);
    }

    /// <summary>
    /// Set
    /// </summary>
    /// <param name="sanctuaryType">聖域種別</param>
    /// <param name="dto">GvGTopDto</param>
    public void Set(GvGSanctuaryType sanctuaryType, GvGTopDto dto)
    {
        this._type = sanctuaryType;
        this._status = dto.GvGStatus;
        // Sprites are indexed by the enum value minus one, so a sanctuary type with value 1 takes
        // SanctuaryIcons[0], and the array needs an entry for the highest value used.
        this.SanctuaryIcon.sprite = this.SanctuaryIcons[(int) this._type - 1];
        this.SanctuaryIcon.enabled = true;

        // Outside the finals-complete state, a sanctuary with no first-stage master entry is
        // greyed out and shows only its enum name. It returns before any click handler is
        // assigned.
        if (
            this._status != GvGStatus.本戦集計完了
            && dto.GvGFirstStageMasterDtos.All(x => x.SanctuaryType != sanctuaryType)
        )
        {
            // ボタンを押せない状態に
            Button.interactable = false;
            gameObject.GetOrAddComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;

            TextPanels[0].SetActive(false);
            TextPanels[1].SetActive(true);
            Texts[0].text = $"{sanctuaryType}";
            Texts[1].gameObject.SetActive(false);
            Texts[2].gameObject.SetActive(false);

            return;
        }

        // 聖域のチーム存在チェック
        var info = dto.GvGTeamInfoDtos.FirstOrDefault(x => x.SanctuaryType == sanctuaryType);
        // With no team info for this sanctuary the tile shows a zero team count. The button stays
        // interactable, but no handler is assigned on this path.
        if (info == null)
        {
            TextPanels[0].SetActive(true);
            TextPanels[1].SetActive(false);
            DetailIcon.enabled = false;
            SanctuaryText.text = sanctuaryType.ToString();
            TeamCountText.text = "0 チーム";
            return;
        }

        int teamCountInSecondRound;

        // Each case chooses which ranking controller the click opens. A status with no case here
        // leaves the panels and handler as they are after the icon update.
        switch (this._status)
        {
            case GvGStatus.本戦集計完了:
            case GvGStatus.なし:
                TextPanels[0].SetActive(true);
                TextPanels[1].SetActive(false);
                DetailIcon.enabled = false;
                SanctuaryText.text = sanctuaryType.ToString();
                // A null winner count is shown as 0, so null gives "0 チーム".
                teamCountInSecondRound = info.WonTeamCountInSecondRound ?? 0;
                TeamCountText.text = $"{teamCountInSecondRound} チーム";

                _buttonAction = () =>
                                {
                                    // The lambda captures info, so at click time it re-checks the
                                    // same count and does nothing when it is null or 0.
                                    if (info.WonTeamCountInSecondRound == null || info.WonTeamCountInSecondRound == 0)
                                    {
                                        return;
                                    }

                                    UIGvGTopManager.Instance.FinalRankingController.CurrentSanctuaryType = this._type;

                                    UIGvGTopManager.Instance.OnGoRanking(UIGvGTopManager.Instance.FinalRankingController);
                                };

                // Zero finals winners also greys the tile and blocks clicks, matching the lambda's
                // own guard.
                if (teamCountInSecondRound == 0)
                {
                    // ボタンを押せない状態に
                    Button.interactable = false;
                    gameObject.GetOrAddComponent<CanvasGroup>().alpha = ClientConst.DisabledAlpha;
                }

                break;

            // Before and during qualifying, the tile lists the rank cutoff and the point threshold
            // for passing qualifying.
            case GvGStatus.予選開催前:
            case GvGStatus.予選開催中:
                // 予選通過か
                TextPanels[0].SetActive(false);
                TextPanels[1].SetActive(true);

                // The point threshold on the next lines is read from
                // UIGvGTopManager.Instance.TopDto, not from the dto passed to Set.
                Texts[0].text = $"{info.SanctuaryName}";
                // 順位条件
                Texts[1].text = $"<color=yellow>{info.PassedTeamCountInFirstRound}位以上</color>";
                // P条件
                Texts[2].text = $"<color=yellow>＋{UIGvGTopManager.Instance.TopDto.GvGMasterDto.NeedMinHolyPointToSecondRound}pt以上で予選通過</color>";

                // 詳細は聖域がチームと合致しているなら
                if (dto.TeamGvGDto != null && dto.TeamGvGDto.SanctuaryType == this._type)
                {
                    // Yellow marks the sanctuary that dto.TeamGvGDto belongs to.
                    DetailIcon.color = Color.yellow;
                }

                this._buttonAction = () =>
                                     {
                                         UIGvGTopManager.Instance.FirstRoundRankingController.CurrentSanctuaryType = this._type;

                                         UIGvGTopManager.Instance.OnGoRanking(UIGvGTopManager.Instance.FirstRoundRankingController);
                                     };

                break;

            // Before the finals open, clicks still go to the first-round ranking, while both
            // condition lines are hidden.
            case GvGStatus.本戦開催前:
                // 本戦出場チーム
                TextPanels[0].SetActive(false);
                TextPanels[1].SetActive(true);

                Texts[0].text = info.SanctuaryName;

                // 順位条件
                Texts[1].gameObject.SetActive(false);
                // P条件
                Texts[2].gameObject.SetActive(false);

                // 詳細は聖域がチームと合致しているなら
                if (dto.TeamGvGDto != null && dto.TeamGvGDto.SanctuaryType == this._type)
                {
                    DetailIcon.color = Color.yellow;
                }

                this._buttonAction = () =>
                                     {
                                         UIGvGTopManager.Instance.FirstRoundRankingController.CurrentSanctuaryType = this._type;

                                         UIGvGTopManager.Instance.OnGoRanking(UIGvGTopManager.Instance.FirstRoundRankingController);
                                     };

                break;
            // Once the finals are running or being tallied, clicks go to the second-round ranking
            // controller instead.
            case GvGStatus.本戦開催中:
            case GvGStatus.本戦集計中:
                // 本戦出場チーム
                TextPanels[0].SetActive(false);
                TextPanels[1].SetActive(true);

                Texts[0].text = info.SanctuaryName;

                // 順位条件
                Texts[1].gameObject.SetActive(false);
                // P条件
                Texts[2].gameObject.SetActive(false);

                // 詳細は聖域がチームと合致しているなら
                if (dto.TeamGvGDto != null && dto.TeamGvGDto.SanctuaryType == this._type)
                {
                    DetailIcon.color = Color.yellow;
                }

                this._buttonAction = () =>
                                     {
                                         UIGvGTopManager.Instance.SecondRoundRankingController.CurrentSanctuaryType = this._type;

                                         UIGvGTopManager.Instance.OnGoRanking(UIGvGTopManager.Instance.SecondRoundRankingController);
                                     };
                break;
        }
    }
}
