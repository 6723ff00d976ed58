/*
 * Builds the luck-drop section of the quest result screen. SetData makes one row per player from
 * the result DTOs, titles the panel with the first positive luck bonus, and records whether any
 * player got luck items. That flag then drives the caution text in Start and the voice chosen in
 * OnEnable, so SetData has to run before the object is enabled and started for both to match. The
 * Next button hands control back to QuestResultManager.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class QuestResultLuckDropController : MonoBehaviour
{
    public GameObject QuestResultLuckDropPrefab;
    public GameObject MainPanel;
    public Text MultiCautionText;
    public Button NextButton;
    public Text TitleText;

    private IDisposable _voiceDisposable;

    /// <summary>
    /// Stays false until SetData finds a player with at least one luck item; Start and OnEnable
    /// only read it.
    /// </summary>
    private bool IsWonLuckItem { get; set; }

    private void Start()
    {
        // ラックドロップの当選/落選表示
        MultiCautionText.text = IsWonLuckItem ? string.Empty : "※今回のバトルでラックでのドロップはありませんでした。";
        // In a multi quest a win replaces the empty text with the shared-drop note, while a loss
        // keeps the no-drop note.
        if (SingletonMonoBehaviour<QuestResultManager>.Instance.IsMultiQuest && IsWonLuckItem)
        {
            MultiCautionText.text = "※ラックドロップは誰かが見つけると全員が獲得できます。";
        }

        NextButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<QuestResultManager>.Instance.OnNextLuckDropResult();
        });
    }

    public void SetData(UserQuestResultDto[] userQuestResultDtos)
    {
        // Reset here so a repeated call does not carry over a win from earlier data.
        IsWonLuckItem = false;

        // ラックドロップイベント名表示
        var userQuestResult = userQuestResultDtos.FirstOrDefault(x => x.AddOnPlusLuck > 0);
        TitleText.text = userQuestResult == null ? "ラックドロップ" : $"ラックドロップ<color=yellow>+{userQuestResult.AddOnPlusLuck}イベント開催中</color>";

        userQuestResultDtos.ForEach(x =>
        {
            var luckDrop = Instantiate(QuestResultLuckDropPrefab, Vector3.zero, Quaternion.identity);
            luckDrop.transform.SetParent(MainPanel.transform, false);
            var luckDropController = luckDrop.GetComponent<QuestResultLuckDropPrefabController>();
            luckDropController.SetData(x, SingletonMonoBehaviour<QuestResultManager>.Instance);

            if (x.LuckItems.Any())
            {
                IsWonLuckItem = true;
            }
        });
    }

    void OnEnable()
    {
        // First takes a single emission, and the empty error handler keeps a failed playback from
        // propagating.
        _voiceDisposable = this.gameObject.PlayVoiceAsync(IsWonLuckItem ? Voice.ラックボーナスの抽選に当選しました : Voice.ラック報酬リストです)
            .First()
            .Subscribe(_ => { }, ex => { });
    }

    void OnDisable()
    {
        if (_voiceDisposable != null)
        {
            _voiceDisposable.Dispose();
        }
    }
}
