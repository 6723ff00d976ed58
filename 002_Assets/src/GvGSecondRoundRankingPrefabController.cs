/*
 * Fills one finals matchup row: the row's rank, each team's name and finals points with joined and
 * total member counts, and a slider split between the two teams.
 */
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交戦順位表示プレハブ培養
/// </summary>
public class GvGSecondRoundRankingPrefabController : MonoBehaviour
{
    /// <summary>
    /// ラベル色
    /// </summary>
    private const string LabelColorCode = "#969696FF";

    /// <summary>
    /// 順位テキスト
    /// </summary>
    public Text RankText;

    /// <summary>
    /// チーム名テキスト配列
    /// </summary>
    public Text[] TeamnameTexts;

    /// <summary>
    /// 本戦ポイントテキスト配列
    /// </summary>
    public Text[] SecondRoundPointTexts;

    /// <summary>
    /// スライダー
    /// </summary>
    public Slider Slider;

    /// <summary>
    /// Setする
    /// </summary>
    /// <param name="dto">本戦ランキングデータ</param>
    public void Set(SecondRoundRankingDto dto)
    {
        RankText.text = $"<color={LabelColorCode}>注目度：</color>{dto.Rank}位";

        TeamnameTexts[0].text = dto.Team1.TeamName;
        // Renders as, for example, "120pt(4/5)", with the brackets and "/5" in the grey label
        // colour.
        SecondRoundPointTexts[0].text = $"{dto.Team1.SecondHolyPoint}pt<color={LabelColorCode}>(</color>{dto.Team1.SecondJoinMemberCount}<color={LabelColorCode}>/{dto.Team1.TeamMemberCount})</color>";
        TeamnameTexts[1].text = dto.Team2.TeamName;
        SecondRoundPointTexts[1].text = $"{dto.Team2.SecondHolyPoint}pt<color={LabelColorCode}>(</color>{dto.Team2.SecondJoinMemberCount}<color={LabelColorCode}>/{dto.Team2.TeamMemberCount})</color>";

        // The slider shows Team1's share of the pair's total, so a total of 300 with Team1 at 120
        // fills it to 40%.
        Slider.maxValue = dto.TotalHolyPoint;
        Slider.value = dto.Team1.SecondHolyPoint;
    }
}
