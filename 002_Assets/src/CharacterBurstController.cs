/*
 * Shows one burst attack's name, cast turn, gauge and description in four UI texts, taking either
 * raw values or a BurstAttackMasterDto.
 */
using UnityEngine;
using Burst.Shared.Dto.Character;

/// <summary>
///     キャラクターバースト詳細コントローラです。
/// </summary>
public class CharacterBurstController : MonoBehaviour
{
    /// <summary>
    ///     スキル名テキスト
    /// </summary>
    public UnityEngine.UI.Text BurstNameText;

    /// <summary>
    ///     スキル発動ターンテキスト
    /// </summary>
    public UnityEngine.UI.Text BurstTurnText;

    /// <summary>
    ///     スキルゲージテキスト
    /// </summary>
    public UnityEngine.UI.Text BurstGaugeText;

    /// <summary>
    ///     スキル説明テキスト
    /// </summary>
    public UnityEngine.UI.Text BurstDescriptionText;


    /// <summary>
    ///     各値を設定します
    /// </summary>
    public void Set(string burstName, int burstTurn, int burstGauge, string burstDescription)
    {
        BurstNameText.text = burstName;
        BurstTurnText.text = burstTurn.ToString();
        // This overload shows the gauge as a bare number, while the DTO overload adds a percent
        // sign.
        BurstGaugeText.text = burstGauge.ToString();
        BurstDescriptionText.text = burstDescription;
    }


    /// <summary>
    ///     バースト情報
    /// </summary>
    public void Set(BurstAttackMasterDto burstAttackMaster)
    {
        // A null DTO returns early, so the texts keep whatever an earlier call wrote.
        if (burstAttackMaster == null)
        {
            return;
        }

        BurstNameText.text = burstAttackMaster.Name;
        BurstTurnText.text = burstAttackMaster.CastTurn.ToString();
        // Formats the gauge as a percentage, e.g. AdditionalBurstGauge 30 is shown as "30%".
        BurstGaugeText.text = string.Format("{0}%", burstAttackMaster.AdditionalBurstGauge);
        BurstDescriptionText.text = burstAttackMaster.Description;
    }
}
