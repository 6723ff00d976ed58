/*
 * Fills one team row of the GvG battlefield status scroll list from a TeamGvGDto, in either a
 * first-round or a second-round form. Both methods set the ribbon label, the team total, a rank or
 * result line, and each member's nickname and points, dimming members who did not take part in
 * that round.
 */
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GvGの戦場状況画面スクロール内オブジェクトの制御を行う
/// </summary>
public class GvGWarSituationPrefabController : MonoBehaviour
{
    public Text RibbonText;
    public Text TotalPointText;
    public Text RankText;
    public Text[] NicknameTexts;
    public Text[] PointTexts;

    private readonly Color32 _joinColor = new Color32(255,255,255,255);
    private readonly Color32 _nonjoinColor = new Color32(150,150,150,255);

    /// <summary>
    /// 予選のランキング情報をセットする
    /// 並び順については通信時に取得した値を使用
    /// </summary>
    public void SetFirstRound(TeamGvGDto dto, int entryTeamCountInFirstRound)
    {
        RibbonText.text = "予選の聖戦pt";
        // The total sums FirstHolyPoint over all members, including those shown as not
        // participating.
        TotalPointText.text = string.Format("{0}pt", dto.UserGvGDtos.Sum(x => x.FirstHolyPoint));

        // Shows the tallying label only when there is neither a live ranking nor a stored
        // first-round ranking.
        if (dto.CurrentRankingDto == null && !dto.RankingInFirstRound.HasValue)
        {
            RankText.text = "集計中";
        }
        else
        {
            // A live ranking takes precedence over the stored one; if the chosen value is null the
            // rank shows as a dash, e.g. when a live ranking object has no first-round rank.
            var rank = dto.CurrentRankingDto != null ? dto.CurrentRankingDto.CurrentRankingInFirstRound : dto.RankingInFirstRound;
            RankText.text = string.Format("{0} 位", rank.HasValue ? rank.Value.ToString() : "-");
        }
        
        // Expects NicknameTexts and PointTexts to have at least as many entries as there are
        // members; slots past the member count are not touched and keep their previous text and
        // color.
        for (var i = 0; i < dto.UserGvGDtos.Length; i++)
        {
            NicknameTexts[i].text = dto.UserGvGDtos[i].NickName;

            if (dto.UserGvGDtos[i].IsJoinFirstRound)
            {
                PointTexts[i].text = string.Format("{0}pt", dto.UserGvGDtos[i].FirstHolyPoint);
                PointTexts[i].color = _joinColor;
                NicknameTexts[i].color = _joinColor;
            }
            else
            {
                PointTexts[i].text = "未参戦";
                PointTexts[i].color = _nonjoinColor;
                NicknameTexts[i].color = _nonjoinColor;
            }
        }
    }

    /// <summary>
    /// 本戦のランキング情報をセットする
    /// 並び順については通信時に取得した値を使用
    /// </summary>
    public void SetSecondRound(TeamGvGDto dto, GvGStatus status)
    {
        // 本戦は順位を決める方式ではないので、順位はなし。勝敗を表示
        RibbonText.text = "本戦の聖戦pt";
        TotalPointText.text = string.Format("{0}pt", dto.UserGvGDtos.Sum(x => x.SecondHolyPoint));

        // IsWonInSecondRound is compared with true and false explicitly because null means no
        // result yet, which falls through to the first-round pass check and then to an empty
        // label.
        if (dto.IsWonInSecondRound == true)
        {
            RankText.text = "勝利";
        }
        else if (dto.IsWonInSecondRound == false)
        {
            RankText.text = "敗北";
        }
        else if (dto.IsPassedFirstRound == false)
        {
            RankText.text = "予選不通過";
        }
        else
        {
            RankText.text = string.Empty;
        }

        // Fills each row the same way as the first round, but uses second-round participation and
        // points.
        for (var i = 0; i < dto.UserGvGDtos.Length; i++)
        {
            NicknameTexts[i].text = dto.UserGvGDtos[i].NickName;
            if (dto.UserGvGDtos[i].IsJoinSecondRound)
            {
                PointTexts[i].text = string.Format("{0}pt", dto.UserGvGDtos[i].SecondHolyPoint);
                PointTexts[i].color = _joinColor;
                NicknameTexts[i].color = _joinColor;
            }
            else
            {
                PointTexts[i].text = "未参戦";
                PointTexts[i].color = _nonjoinColor;
                NicknameTexts[i].color = _nonjoinColor;
            }
        }
    }
}
