/*
 * Fills a team's first-round summary: sanctuary icon, name with joined and total member counts,
 * summed points, rank and a pass-line marker. It can also wire the marker button to a click
 * action. Set picks the rank source, SetPassLine recolours and flips the marker, and
 * SetButtonAction enables the button.
 */
using System;
using System.Linq;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GvGランキング詳細プレハブ培養
/// </summary>
public class GvGTeamInformationPrefabController : MonoBehaviour
{
    /// <summary>
    /// 聖域アイコン画像
    /// </summary>
    public Image SanctuaryImage;

    /// <summary>
    /// チーム名
    /// </summary>
    public Text TeamName;

    /// <summary>
    /// 聖域ポイント
    /// </summary>
    public Text GvGPoint;

    /// <summary>
    /// ランキング
    /// </summary>
    public Text Ranking;

    /// <summary>
    /// 完遂ボタン
    /// </summary>
    public Button PassLineButton;

    /// <summary>
    /// 完遂ボタンのイメージ
    /// </summary>
    private Image _passLineButtonImage;

    /// <summary>
    /// 通過下げスケール
    /// </summary>
    private readonly Vector3 _downImageScale = new Vector3(1, -1, 1);

    /// <summary>
    /// 聖域スプライト配列
    /// </summary>
    public Sprite[] SanctuarySprites = new Sprite[6];

    /// <summary>
    /// 聖域情報の設定
    /// </summary>
    /// <param name="teamGvGDto">聖域挑戦ユーザー</param>
    /// <param name="buttonAction">ボタンアクション</param>
    /// <param name="teamInfo">チーム情報</param>
    public void Set(TeamGvGDto teamGvGDto, Action buttonAction = null, GvGTeamInfoDto teamInfo = null)
    {
        // Same minus-one indexing as the sanctuary tiles: a sanctuary type with value 1 uses
        // SanctuarySprites[0].
        SanctuaryImage.sprite = this.SanctuarySprites[(int) teamGvGDto.SanctuaryType - 1];
        this.SanctuaryImage.enabled = true;

        // A team of five members with three joined in the first round shows its name followed by
        // （3/5）.
        this.TeamName.text = $"{teamGvGDto.TeamName}（{teamGvGDto.UserGvGDtos.Count(x => x.IsJoinFirstRound)}/{teamGvGDto.UserGvGDtos.Length}）";

        // Points are summed over every member's FirstHolyPoint rather than taken from the ranking
        // data.
        var totalHolyPoint = teamGvGDto.UserGvGDtos.Sum(x => x.FirstHolyPoint);

        GvGPoint.text = $"聖戦pt：<color=white>{totalHolyPoint}</color>";

        // Live ranking data takes precedence over teamInfo. With neither, the rank text and pass
        // line keep their previous state.
        if (teamGvGDto.CurrentRankingDto != null)
        {
            Ranking.text = $"現順位：<color=white>{teamGvGDto.CurrentRankingDto.CurrentRankingInFirstRound} 位</color>";

            // 通過ライン設定
            SetPassLine(teamGvGDto.CurrentRankingDto.IsCurrentPassedFirstRound);
        }
        else if (teamInfo != null)
        {
            // TeamGvGDto.CurrentRankingDto 上スタートはないのであり値で取りに行く
            Ranking.text = $"順位：<color=white>{(teamGvGDto.RankingInFirstRound == null ? "-" : teamGvGDto.RankingInFirstRound.ToString())} 位</color>";

            // 通過ライン設定
            SetPassLine(teamGvGDto.IsPassedFirstRound != null && teamGvGDto.IsPassedFirstRound.Value);
        }

        if (buttonAction != null)
        {
            SetButtonAction(buttonAction);
        }
    }

    /// <summary>
    /// 通過ラインの設定
    /// </summary>
    /// <param name="isPass">true ... 通過中 false ... 未通過</param>
    private void SetPassLine(bool isPass)
    {
        // The Image is fetched once and cached for later calls.
        if (_passLineButtonImage == null)
        {
            _passLineButtonImage = PassLineButton.gameObject.GetComponent<Image>();
        }

        _passLineButtonImage.color = isPass ? Color.yellow : Color.black;
        // A team that has not passed gets the marker mirrored vertically by the -1 Y scale.
        PassLineButton.gameObject.transform.localScale = isPass ? Vector3.one : _downImageScale;
    }

    /// <summary>
    /// ボタンイベントを設定
    /// </summary>
    private void SetButtonAction(Action buttonAction)
    {
        // The button is made interactable only when an action is supplied.
        PassLineButton.interactable = true;
        PassLineButton.OnClickResistOverlapAction(buttonAction);
    }
}
