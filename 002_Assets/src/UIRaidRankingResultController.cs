/*
 * Shows the raid contribution ranking, one scroll-view row per battle member. Start wires the next
 * button, orders the members by Ranking and builds the rows through SetDataToScrollView. For each
 * row, SetDataToScrollView finds the member's quest result by uid, stores the row controller under
 * that uid and records whether anyone, or the current user, got a rare item. rankingUids keeps the
 * member uids in the order the rows were set. OnFit later walks that list to play each member's
 * rare-item animations, and SetPrefabButtonEnabled makes all rows clickable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIRaidRankingResultController: MonoBehaviour
{
    /// <summary>
    /// Ease-in duration passed to each rare-item OnFit call.
    /// </summary>
    private const float EaseInTime = 0.2f;
    private const float EaseOutTime = 0f;

    public UIScrollViewController ScrollView;
    public GameObject QuestResultRareDropPrefab;
    public Button NextButton;
    public Text CautionText;

    private UserQuestResultDto[] UserQuestResultDtos { get; set; }

    private readonly Dictionary<int, QuestResultRareDropPrefabController> _rareDropPrefabControllers = new Dictionary<int, QuestResultRareDropPrefabController>();
    private readonly List<int> rankingUids = new List<int>();

    private bool IsWonRareItem { get; set; }

	private bool IsGetRareItem { get; set; }

    private IEnumerator Start()
    {
        NextButton.OnClickResistOverlapAction(() => {
            SingletonMonoBehaviour<UIRaidResultManager>.Instance.OnClickNextTotalDrop();
        });
		
        var raidBattleMemberDtos = SingletonMonoBehaviour<UIRaidResultManager>.Instance.ResultDto.RaidBattleDto.BattleMemberDtos.OrderBy(x => x.Ranking);
        UserQuestResultDtos = SingletonMonoBehaviour<UIRaidResultManager>.Instance.ResultDto.UserQuestResults;
        // Waits until the scroll view has been built, so the rare-item flags are set before
        // OnVoice reads them.
        yield return StartCoroutine(ScrollView.CreateScrollView(raidBattleMemberDtos, QuestResultRareDropPrefab, SetDataToScrollView, ScrollViewType.Vertical));

        OnVoice();
    }

    void SetDataToScrollView(GameObject targetObj, UserRaidBattleMemberDto dto, int index)
    {
        // targetObj(ScrollViewのヘッダーもしくはPrefabのゲームオブジェクト)の作成が完了したので、ユーザーをリストに連結
        // targetObjに乗ったControllerに対してデータをセット
        var questResultRareDropPrefabController = targetObj.GetComponent<QuestResultRareDropPrefabController>();
        // First throws if no quest result has the member's JoinUid, so each member needs a
        // matching result.
        var userQuestResultDto = UserQuestResultDtos.First(x => x.UserDto.Uid == dto.JoinUid);
        questResultRareDropPrefabController.SetData(userQuestResultDto, dto);
        // Keyed by uid; if the same uid appears twice, the later row replaces the earlier one in
        // this map.
        _rareDropPrefabControllers[userQuestResultDto.UserDto.Uid] = questResultRareDropPrefabController;

        // A member counts as getting a rare item if either list is non-null and non-empty.
        // IsWonRareItem is set only when that member is the current user.
        if((userQuestResultDto.RareSoulItems != null && userQuestResultDto.RareSoulItems.Any())
            || (userQuestResultDto.RareTreasureItems != null && userQuestResultDto.RareTreasureItems.Any()))
        {
            IsGetRareItem = true;
            if(userQuestResultDto.UserDto.Uid == SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid)
            {
                IsWonRareItem = true;
            }
        }
        
        
        // Appended in callback order, which is the order OnFit animates the members.
        rankingUids.Add(dto.JoinUid);
    }

    IDisposable _voiceDisposable;
    
    void OnVoice()
    {
        // The caution text is cleared as soon as any member got a rare item.
        if(IsWonRareItem || IsGetRareItem)
        {
            CautionText.text = string.Empty;
        }
		
        // Only the first notification is taken and errors are swallowed; the subscription is kept
        // so OnDisable can cancel it.
        _voiceDisposable = gameObject.PlayVoiceAsync(Voice.貢献度ランキングとドロップ抽選の結果です).First().Subscribe(_=>{}, ex=>{});
    }

    public IEnumerator OnFit(UserQuestResultDto[] userQuestResultDtos)
    {
        foreach (var uid in rankingUids)
        {
            // Looks up each member in the array passed in, not the stored one. Both First and the
            // dictionary lookup throw if a uid recorded in SetDataToScrollView is missing.
            var userQuestResultDto = userQuestResultDtos.First(x => x.UserDto.Uid == uid);
            var controller = _rareDropPrefabControllers[userQuestResultDto.UserDto.Uid];

            // Starts one OnFit per rare item on the same member row, soul items first, then
            // treasure items. Null RareSoulItems or RareTreasureItems lists are skipped, as in
            // SetDataToScrollView.
            if (userQuestResultDto.RareSoulItems != null)
            {
                yield return this.StartCoroutineContinue(userQuestResultDto.RareSoulItems.Select(x =>
                    controller.OnFit(false, EaseInTime, 0f)));
            }

            if (userQuestResultDto.RareTreasureItems != null)
            {
                yield return this.StartCoroutineContinue(userQuestResultDto.RareTreasureItems.Select(x =>
                    controller.OnFit(true, EaseInTime, 0f)));
            }
        }
    }

    public void SetPrefabButtonEnabled()
    {
        // Makes every row's own button clickable, typically after the animations are done.
        _rareDropPrefabControllers.Values.ForEach(controller => controller.SelfButton.interactable = true);
    }
    
    void OnDisable()
    {
        if (_voiceDisposable != null)
        {
            _voiceDisposable.Dispose();
        }
    }
}
