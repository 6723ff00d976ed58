/*
 * Fills one member row of the status list: a character icon, name, holy points, wipe count, attack
 * and defense totals, a hit-point bar and a wiped-out overlay. The two-argument SetData shows the
 * user as suspended, with the leader from the user DTO, a wipe count of 0, a full bar and no
 * recovery. The three-argument SetData uses the member DTO. When another player's party is wiped
 * out, it enables a button that opens a diamond-cost recovery confirmation and forwards acceptance
 * to UIGvGFirstRoundManager.OnClickAcceptRecovery. Both go through SetCommonDisplay, which also
 * stores NickName for the confirmation messages.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using UnityEngine.UI;

public class GvGMemberStatusPrefabController : MonoBehaviour {

    /// <summary>
    /// キャラアイコン
    /// </summary>
    public GameObject CharacterIconPrefab;

    /// <summary>
    /// 全滅時に表示するオーバーレイ画像
    /// </summary>
    public GameObject DeadImage;

    /// <summary>
    /// キャラアイコンの親オブジェクト
    /// </summary>
    public Transform ParenCharacterIcon;

    /// <summary>
    /// 現在表示アイコン
    /// </summary>
    public Button CurrentButton;

    /// <summary>
    /// 回復アイコン
    /// </summary>
    public Image RecoveryImage;

    /// <summary>
    /// ユーザーネーム
    /// </summary>
    public Text NameLabel;

    /// <summary>
    /// 攻撃力
    /// </summary>
    public Text StatusLabel;

    /// <summary>
    /// 聖獣戦pt・被害数
    /// </summary>
    public Text SituationLabel;

    /// <summary>
    /// 体力バー
    /// </summary>
    public Slider HitPointSlider;

    /// <summary>
    /// ニックネーム
    /// </summary>
    private string NickName { get; set; }

    /// <summary>
    /// ダイヤ消費あり（回復対象が自分）のときの確認メッセージ。
    /// </summary>
    private string ConfirmMessSelfRepair {
        get {
            // Built anew on each read from the NickName stored by SetCommonDisplay and the user's
            // current Diamond count. The five parts, including an empty spacer line, are joined
            // with the platform newline; the cost shown here is 3.
            string[] str = new string[]{
                string.Format("<color=yellow>{0}</color>は全滅中です。", NickName),
                string.Format("ダイヤを<color=yellow> {0} 個</color>消費して", 3),
                "全回復しますか？",
                string.Empty,
                string.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond)
            };
            return string.Join(System.Environment.NewLine, str);
        }
    }

    /// <summary>
    /// ダイヤ消費あり（回復対象が他人）のときの確認メッセージ。
    /// </summary>
    private string ConfirmMessOthersRepair {
        get {
            // Same layout as the self message, but with a cost of 1 and wording for restoring
            // another player's party.
            string[] str = new string[]{
                string.Format("<color=yellow>{0}</color>は全滅中です。", NickName),
                string.Format("ダイヤを<color=yellow> {0} 個</color>消費して", 1),
                "全回復してあげますか？",
                string.Empty,
                string.Format("（ダイヤ所持数：{0} 個）", SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond)
            };
            return string.Join(System.Environment.NewLine, str);
        }
    }

    /// <summary>
    /// データをセットする
    /// </summary>
    /// <param name="dto">ユーザーDTO</param>
    /// <param name="longTapAction">コンテキストメニュー用のアクション</param>
    public void SetData(UserGvGDto dto, UnityEngine.Events.UnityAction longTapAction) {

        // The suspended row never offers recovery, so the button is always disabled here.
        CurrentButton.interactable = false;

        //共通表示
        SetCommonDisplay(dto, dto.LeaderCharacterDto, 0, longTapAction);

        //ステータス表示
        StatusLabel.text = "状態：<color=#FFDC00FF>中断中</color>";
        // Setting both the maximum and the value to 1 draws the bar completely full.
        HitPointSlider.maxValue = 1f;
        HitPointSlider.value = 1f;
        RecoveryImage.enabled = false;
        DeadImage.SetActive(false);
    }

    /// <summary>
    /// データをセットする
    /// </summary>
    /// <param name="dto">ユーザーDTO</param>
    /// <param name="longTapAction">コンテキストメニュー用のアクション</param>
    public void SetData(UserGvGDto dto, UserGvGFirstBattleMemberDto memberDto, UnityEngine.Events.UnityAction longTapAction) {
        //ユーザーリストからもらったdtoが自分かどうか
        var isMine = dto.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid;

        //回復ボタンを押せるかどうか
        var isRecovery = memberDto.IsLose && !isMine;

        // Recovery is offered only when this member's party is wiped out and the row is not the
        // local user's.
        CurrentButton.interactable = isRecovery;

        //回復ボタンを押した時の処理
        CurrentButton.OnClickResistOverlapAction(() => {
            // The confirmation picks its message and button label from isMine, and its accept
            // callback sends this memberDto to the manager.
            NoticeManager.Instance.CreateNoticeShort("回復確認",
                isMine ? ConfirmMessSelfRepair : ConfirmMessOthersRepair,
                isMine ? "回復する" : "回復させる",
                () => {
                    SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnClickAcceptRecovery(memberDto);
                }, "キャンセル");
        }, 2f);

        //共通表示
        var leaderDto = memberDto.LeaderDto;
        SetCommonDisplay(dto, leaderDto, memberDto.LoseCount, longTapAction);

        //ステータス系の表示
        StatusLabel.text = string.Format("総攻：<color=white>{0}</color>   総防：<color=white>{1}</color>", memberDto.TotalAttackPower, memberDto.TotalDefensePower);
        RecoveryImage.enabled = isRecovery;
        if (isRecovery) {
            RecoveryImage.color = memberDto.IsLose == true ? Color.white : Color.blue;
        }
        // The bar is scaled to the member's own maximum, so 300 of 1200 hit points fills a quarter
        // of it.
        HitPointSlider.maxValue = memberDto.MaxHitPoint;
        HitPointSlider.value = memberDto.HitPoint;
        // The overlay follows IsLose directly, independent of whether recovery is offered.
        DeadImage.SetActive(memberDto.IsLose);
    }

    /// <summary>
    /// 共通表示項目
    /// </summary>
    /// <param name="dto">ユーザーDTO</param>
    /// <param name="leaderDto">キャラクターアイコンにセットするDTO</param>
    /// <param name="loseCount">負けた回数</param>
    /// <param name="longTapAction">コンテキストメニュー用のアクション</param>
    private void SetCommonDisplay(UserGvGDto dto, Burst.Shared.Dto.Character.UserEquipCharacterDto leaderDto, int loseCount, UnityEngine.Events.UnityAction longTapAction) {
        // Each call instantiates a new icon and places it first among ParenCharacterIcon's
        // children; SetParent with false keeps its local transform values.
        var characterIconPrefab = (GameObject)Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        var characterController = characterIconPrefab.GetComponent<CharacterIconController>();
        characterIconPrefab.transform.SetParent(ParenCharacterIcon, false);
        characterIconPrefab.transform.SetAsFirstSibling();

        // キャラ詳細を表示するように処理をUIUtilに移行
        characterController.Set(leaderDto, true, longTap: longTapAction == null ? (System.Action)null : () => longTapAction());

        // Only the local user's own name is wrapped in yellow rich-text color.
        NameLabel.text = dto.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.Uid ? string.Format("<color=yellow>{0}</color>", dto.NickName) : dto.NickName;
        NickName = dto.NickName;
        // loseCount is 0 for the suspended row and the member's LoseCount otherwise.
        SituationLabel.text = string.Format("聖戦pt：<color=white>{0}</color>   全滅数：<color=white>{1}</color> ", dto.FirstHolyPoint, loseCount);
    }
}
