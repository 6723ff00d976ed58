/*
 * Builds and animates the rare-drop panel of a quest result. SetData creates one prefab per
 * participant under MainPanel, keys it by user Uid, and records whether anyone, and whether the
 * local user, got a rare item. OnFit replays each participant's rare items through that
 * participant's prefab. SetPrefabButtonEnabled then unlocks the prefabs' buttons, and OnEnable
 * picks a voice from the recorded flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;

/// <summary>
/// 共闘クエストの結果レアドロップ出現演出処理
/// </summary>
public class QuestResultRareDropController : MonoBehaviour
{
    #region Const

    private const float EaseInTime = 0.2f;
    private const float EaseOutTime = 0.15f;

    #endregion

    public GameObject QuestResultRareDropPrefab; // レアドロプPrefab
    public GameObject MainPanel; // レアドロップPrefab格納先
    public Button NextButton; // 次へボタン

    private IDisposable _voiceDisposable;
    /// <summary>
    /// Keyed by UserDto.Uid. A repeated Uid overwrites its entry, which leaves the earlier prefab
    /// on screen but out of reach of OnFit and SetPrefabButtonEnabled.
    /// </summary>
    private readonly Dictionary<int, QuestResultRareDropPrefabController> _rareDropPrefabControllers = new Dictionary<int, QuestResultRareDropPrefabController>(); // レアドロップPrefabコントローラー

    void Start()
    {
        // 次へボタン
        NextButton.OnClickResistOverlapAction(() => { SingletonMonoBehaviour<QuestResultManager>.Instance.OnNextRareDropResult(); });
    }

    /// <summary>
    /// データ設定
    /// </summary>
    /// <param name="userQuestResultDtos"></param>
    public void SetData(UserQuestResultDto[] userQuestResultDtos)
    {
        foreach (var userQuestResultDto in userQuestResultDtos)
        {
            var prefab = Instantiate(QuestResultRareDropPrefab, Vector3.zero, Quaternion.identity);

            prefab.transform.SetParent(MainPanel.transform, false);

            var prefabController = prefab.GetComponent<QuestResultRareDropPrefabController>();

            prefabController.SetData(userQuestResultDto);

            _rareDropPrefabControllers[userQuestResultDto.UserDto.Uid] = prefabController;

            // A participant whose two rare lists are both null or empty still gets a prefab, but
            // sets neither flag.
            if ((userQuestResultDto.RareTreasureItems == null || !userQuestResultDto.RareTreasureItems.Any()) &&
                (userQuestResultDto.RareSoulItems == null || !userQuestResultDto.RareSoulItems.Any()))
            {
                continue;
            }

            // The flags are only ever set to true, so a single rare drop by any participant keeps
            // IsGetRareItem true for the life of this component.
            IsGetRareItem = true;

            if (userQuestResultDto.UserDto.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
            {
                IsWonRareItem = true;
            }
        }
    }

    /// <summary>
    /// レア時：レアドロップアイテムが表示された時の処理
    /// </summary>
    /// <returns></returns>
    public IEnumerator OnFit(UserQuestResultDto[] userQuestResultDtos)
    {
        foreach (var userQuestResultDto in userQuestResultDtos)
        {
            // This throws KeyNotFoundException for a participant not first passed to SetData, so
            // SetData must run with the same users before this coroutine starts.
            var prefabController = _rareDropPrefabControllers[userQuestResultDto.UserDto.Uid];

            // The item is not passed on; each list element just yields one OnFit call. For
            // example, three rare treasures animate the treasure slot three times and its counter
            // ends at 3.
            IEnumerator SetData(QuestRewardItemDto x)
            {
                return prefabController.OnFit(false, EaseInTime, EaseOutTime);
            }

            if (userQuestResultDto.RareTreasureItems != null &&
                userQuestResultDto.RareTreasureItems.Length > 0)
            {
                yield return this.StartCoroutineContinue(userQuestResultDto.RareTreasureItems.Select(SetData));
            }

            IEnumerator SetData2(QuestRewardItemDto x)
            {
                return prefabController.OnFit(true, EaseInTime, EaseOutTime);
            }

            if (userQuestResultDto.RareSoulItems != null &&
                userQuestResultDto.RareSoulItems.Length > 0)
            {
                // Soul items play after all of the same participant's treasure items, and
                // participants are handled in array order.
                yield return this.StartCoroutineContinue(userQuestResultDto.RareSoulItems.Select(SetData2));
            }
        }

        yield break;
    }

    /// <summary>
    /// レア＆激レアドロップ表示時のボタンを有効
    /// </summary>
    public void SetPrefabButtonEnabled()
    {
        // Each prefab turns its own button off in Start, so this has to run after those Start
        // calls for the change to hold.
        _rareDropPrefabControllers.Values.ForEach(SetRareDropPrefabEnabled);

        void SetRareDropPrefabEnabled(QuestResultRareDropPrefabController controller)
        {
            controller.SelfButton.interactable = true;
        }
    }


    #region レアドロップ時のボイス

    /// <summary>勝者の場合の遊び手ロッタの声</summary>
    private bool IsWonRareItem { get; set; }

    /// <summary>レアドロップ取得時の遊び手ロッタの声</summary>
    public bool IsGetRareItem { get; private set; }

    /// <summary>
    /// The voice is chosen when the object becomes active. SetData must therefore run before
    /// activation; otherwise IsWonRareItem is still false and GetRareTreasure is played.
    /// </summary>
    private void OnEnable()
    {
        // 遊び手:ロッタの声を再生 ※メインスレッド
        var playVoice = IsWonRareItem ? Voice.YourFriendGetRareTreasure : Voice.GetRareTreasure;
        _voiceDisposable = this.gameObject.PlayVoiceAsync(playVoice)
            .First()
            .Subscribe(_ => { }, ex => { });
    }

    private void OnDisable()
    {
        _voiceDisposable?.Dispose();
    }

    #endregion
}
