using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキング詳細プレハブ培養
/// </summary>
public class GvGTeamRankingPrefabController : MonoBehaviour
{
    /// <summary>
    /// ラベル色
    /// </summary>
    private const string LabelColorCode = "#969696FF";
    
    /// <summary>
    /// チーム名テキスト
    /// </summary>
    public Text TeamnameText;

    /// <summary>
    /// 順位テキスト
    /// </summary>
    public Text RankText;

    /// <summary>
    /// マスターニックネームテキスト
    /// </summary>
    public Text MasterNicknameText;

    /// <summary>
    /// 予選ポイントテキスト
    /// </summary>
    public Text FirstRoundPointText;

    /// <summary>
    /// 本戦ポイントテキスト
    /// </summary>
    public Text SecondRoundPointText;

    /// <summary>
    /// 通過ラインアイコン
    /// </summary>
    public Image PassLineIcon;

    /// <summary>
    /// 通過時色
    /// </summary>
    public Color32 PassIconColor;

    /// <summary>
    /// 非通過時色
    /// </summary>
    public Color32 NotPassIconColor;

    /// <summary>
    /// キャラクターアイコンの親玉
    /// </summary>
    public GameObject CharacterIconParent;

    /// <summary>
    /// 通常Unitプレハブ
    /// </summary>
    public GameObject CharacterIconPrefab;

    /// <summary>
    /// 通過下げスケール
    /// </summary>
    private readonly Vector3 _downImageScale = new Vector3(1, -1, 1);

    /// <summary>
    /// Setする
    /// </summary>
    /// <param name="dto">ランキングデータ</param>
    /// <param name="isEnabledPassIcon">通過アイコン有効判定</param>
    public void Set(TeamRankingDto dto, bool isEnabledPassIcon = true)
    {
        // キャラクターアイコンの生成
        var unitObject = (GameObject)Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        // The icon is parented with worldPositionStays false so that it takes the parent's layout.
        // Each Set adds another icon and never removes the earlier ones.
        unitObject.transform.SetParent(CharacterIconParent.transform, false);
        var unitPrefab = unitObject.GetComponent<CharacterIconController>();
        unitPrefab.Set(dto.MasterLeaderCharacterId);

        TeamnameText.text = dto.TeamName;
        RankText.text = $"{dto.Rank}位";
        MasterNicknameText.text = $"<color={LabelColorCode}>マスター：</color>{dto.MasterNickname}";
        FirstRoundPointText.text = $"<color={LabelColorCode}>予選聖戦pt：</color>{dto.FirstHolyPoint}";
        SecondRoundPointText.text = $"<color={LabelColorCode}>本戦聖戦pt：</color>{dto.SecondHolyPoint}";

        // 通過ライン
        if (!isEnabledPassIcon)
        {
            // When the icon is hidden, its colour and scale keep whatever values were set before.
            PassLineIcon.enabled = false;
        }
        else
        {
            PassLineIcon.enabled = true;
            SetPassLine(dto.IsPassed);
        }
    }

    /// <summary>
    /// Setp通過ラインの設定
    /// </summary>
    /// <param name="isPass">true ... 通過中 false ... 未通過</param>
    private void SetPassLine(bool isPass)
    {
        PassLineIcon.color = isPass ? PassIconColor : NotPassIconColor;
        // Not passed is shown by flipping the icon upside down with scale (1, -1, 1).
        PassLineIcon.gameObject.transform.localScale = isPass ? Vector3.one : _downImageScale;
    }
}
