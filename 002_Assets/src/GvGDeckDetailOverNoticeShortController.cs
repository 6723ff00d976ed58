/*
 * Fills and shows the deck detail notice for the member selected in UIGvGSecondRoundManager,
 * colored blue for the player's side and red for the target. Each of the five slot controllers
 * receives the character whose deck position equals its index plus one. It sets holy points and
 * wipe count. It then decides which footer buttons are enabled from the lose state and whether
 * either team has a revival date.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 聖戦2ラウンドお知らせマネージャー（編成詳細）
/// </summary>
public class GvGDeckDetailOverNoticeShortController : NoticeShortController
{
    public Image BackGroundImage;
    public Image TailImage;
    public Text PlayerName;
    public Text HolyPoint;
    public Text LoseCount;
    public Text CautionText;
    /// <summary>
    /// Index i shows deck position i + 1; a position without a character passes null, which the
    /// slot shows as unset.
    /// </summary>
    public GvGDeckDetailController[] Controllers = new GvGDeckDetailController[5];

    /// <summary>
    /// Dark blue for the player side and dark red for the target, applied to both the background
    /// and its tail.
    /// </summary>
    readonly Color _playerSide = new Color32(0, 0, 100, 255);
    readonly Color _targetSide = new Color32(100, 0, 0, 255);

    /// <summary>
    /// 編成情報を作る
    /// </summary>
    /// <param name="isPlayer"></param>
    public void CreateDeckDetails(bool isPlayer)
    {
        BackGroundImage.color = !isPlayer ? _targetSide : _playerSide;
        TailImage.color = !isPlayer ? _targetSide : _playerSide;

        var userGvGDto = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.SelectedUserGvGDto;
        PlayerName.text = userGvGDto.NickName;

        var memberDto = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.SelectedBattleMemberDto;
        var battleCharacterDtos = memberDto.SecondBattleCharacterDtos;

        for (var cnt = 0; cnt < Controllers.Length; cnt++)
        {
            var targetid = cnt + 1;
            // Controllers[2] gets the character with DeckPositionId 3; FirstOrDefault gives null
            // when none has it.
            Controllers[cnt].SetData(battleCharacterDtos.FirstOrDefault(x => (int)x.DeckPositionId == targetid), memberDto.IsLose);
        }

        HolyPoint.text = string.Format("聖戦 pt：<color=black>{0}</color>", userGvGDto.SecondHolyPoint);
        LoseCount.text = string.Format("全滅回数：<color=black>{0}</color>", memberDto.LoseCount);

        var uid = SingletonMonoBehaviour<GlobalObject>.Instance.Uid;
        var secondRoundDto = SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.ApiController.SecondRoundDto;
        // 蘇生可能時間が来ているかどうか
        var isRevivable = secondRoundDto.SelfTeamGvGDto.RevivalDate.HasValue || secondRoundDto.TargetTeamGvGDto.RevivalDate.HasValue;

        // プレイヤー側の表示
        if (isPlayer)
        {
            CautionText.text = !memberDto.IsLose ? "戦闘可能" : "全滅中";
            // 自分だけ回復ボタンを表示する
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.FooterController.ChangeRecoveryText(userGvGDto.Uid == uid);
            // Recovery is enabled only when the member is wiped out and neither team has a revival
            // date set.
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.FooterController.ChangeRecoveryButton(!isRevivable && memberDto.IsLose);
        }
        // 攻撃対象側の表示
        else
        {
            CautionText.text = memberDto.IsLose == false ?
                "↓TURN数を選んで攻撃↓" : "全滅中";

            // Turn selection is enabled only with no revival date, a target not wiped out, and the
            // user's own entry not wiped out. First throws if no self member has the user's Uid.
            SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.FooterController.ChangeTurnSelectButton(
                !isRevivable &&
                !memberDto.IsLose &&
                !secondRoundDto.SelfSecondBattleMemberDtos.First(x => x.Uid == uid).IsLose);
        }

        // Called last so the panel opens with every field already set.
        Show();
    }
}
