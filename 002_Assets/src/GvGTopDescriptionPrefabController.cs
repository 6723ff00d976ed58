using System.Linq;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GvGTopでの説明表示を制御するクラス
/// </summary>
public class GvGTopDescriptionPrefabController : MonoBehaviour
{
    /// <summary>
    /// 現在ラベル
    /// </summary>
    public Text CurrentLabel;

    /// <summary>
    /// ステータスパネル
    /// </summary>
    public GameObject StatusPanel;

    /// <summary>
    /// 状態
    /// </summary>
    public Text StatusText;

    /// <summary>
    /// GvGチームのへんｓ間コントローラー
    /// </summary>
    public GvGTeamInformationPrefabController GvGRankingDetailPrefabController;

    /// <summary>
    /// 説明を設定する
    /// </summary>
    /// <param name="text">テキスト</param>
    public void SetDescription(string text)
    {
        CurrentLabel.text = text;
    }

    /// <summary>
    /// テキストと順位
    /// </summary>
    /// <param name="text">テキスト</param>
    public void SetTextAndRanking(string text)
    {
        StatusPanel.SetActive(true);
        // Switches this view from the plain description to the status panel; SetDescription does
        // not switch it back.
        this.CurrentLabel.gameObject.SetActive(false);

        StatusText.text = text;

        // チーム情報に書き換え
        GvGRankingDetailPrefabController.Set(
            UIGvGTopManager.Instance.TopDto.TeamGvGDto,
            teamInfo: UIGvGTopManager.Instance.TopDto.GvGTeamInfoDtos.FirstOrDefault(x => x.SanctuaryType == UIGvGTopManager.Instance.TopDto.TeamGvGDto.SanctuaryType));
    }
}
