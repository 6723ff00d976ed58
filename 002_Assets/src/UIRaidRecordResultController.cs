/*
 * Lists the record bonuses won in a finished raid and plays a matching voice line. Start picks the
 * three record reward items by category from the raid result. It then finds the member each one
 * belongs to: the host, the member flagged MVP, and the member flagged as last attacker. One
 * record row is created per pair, in that order. The voice says whether the local user is among
 * those members, and OnDisable disposes its subscription.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RaidRecordType = Burst.Shared.Common.AppCode.RaidRecordType;

public class UIRaidRecordResultController : MonoBehaviour
{
    #region public params
    public GameObject RecordArea;
    public GameObject RecordPrefab;
    public Button NextButton;
    #endregion

    #region private params
    private IDisposable _voiceDisposable;
    #endregion

    #region methods
    // Use this for initialization
    void Start ()
    {
        this.NextButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIRaidResultManager>.Instance.OnClickNextRanking();
        });

        var raidResultDto = SingletonMonoBehaviour<UIRaidResultManager>.Instance.ResultDto;
        var raidBattleDto = raidResultDto.RaidBattleDto;

        // FirstOrDefault leaves a missing category null, and CreateRecordBonus then creates no row
        // for it.
        var hp0QuestRewardItemDto = raidResultDto.RecordTreasureItems.FirstOrDefault(x => x.RewardCategory == Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidQuestRewardCategory.ホストレコード報酬);
        var damageTopQuestRewardItemDto = raidResultDto.RecordTreasureItems.FirstOrDefault(x => x.RewardCategory == Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidQuestRewardCategory.マックスレコード報酬);
        var lastHitQuestRewardItemDto = raidResultDto.RecordTreasureItems.FirstOrDefault(x => x.RewardCategory == Burst.Shared.Dto.Battle.Const.BattleConstBase.RaidQuestRewardCategory.ラストレコード報酬);

        // The host bonus goes to the member whose JoinUid equals the battle's HostUid.
        var battleMemberDto = raidBattleDto.BattleMemberDtos.FirstOrDefault(x => x.JoinUid == raidBattleDto.HostUid);
        CreateRecordBonus(battleMemberDto, hp0QuestRewardItemDto, RaidRecordType.ホストボーナス);

        var maxDamageMemberDto = raidBattleDto.BattleMemberDtos.FirstOrDefault(x => x.MvpFlg == true);
        CreateRecordBonus(maxDamageMemberDto, damageTopQuestRewardItemDto, RaidRecordType.マックスダメージボーナス);

        var lastHitMember = raidBattleDto.BattleMemberDtos.FirstOrDefault(x => x.LastAtkFlg == true);
        CreateRecordBonus(lastHitMember, lastHitQuestRewardItemDto, RaidRecordType.ラストアタックボーナス);
        var uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;

        // True when the user is any of the three members; a missing member compares as null and
        // counts as false. This checks members only, so a member whose reward item was missing
        // still counts.
        var isSelfRecord = battleMemberDto?.JoinUid == uid || maxDamageMemberDto?.JoinUid == uid || lastHitMember?.JoinUid == uid;

        OnVoice(isSelfRecord);
    }

    private void OnVoice(bool isFlg)
    {
        // Only the first emission is taken and errors are swallowed; the subscription is kept so
        // OnDisable can stop it.
        _voiceDisposable = isFlg
            ? gameObject.PlayVoiceAsync(Voice.レコードボーナスを獲得しました, 0.5f)
                .First()
                .Subscribe(_ => {}, ex => {})
            : gameObject.PlayVoiceAsync(Voice.レコードボーナスは以上のメンバーが獲得しました, 0.5f)
                .First()
                .Subscribe(_ => {}, ex => {});
    }

    private void CreateRecordBonus(Burst.Shared.Dto.Raid.UserRaidBattleMemberDto dto, Burst.Shared.Dto.Quest.QuestRewardItemDto item, Burst.Shared.Common.AppCode.RaidRecordType type)
    {
        // A row needs both a member and a reward item; otherwise nothing is created.
        if (dto == null || item == null)
            return;

        var go = Instantiate(RecordPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Parenting with worldPositionStays false keeps the prefab's local layout inside
        // RecordArea.
        go.transform.SetParent(RecordArea.transform, false);

        var controller = go.GetComponent<RaidResultRecordPrefabController>();
        controller.SetRecordResultData(dto, item, type);
    }

    private void OnDisable()
    {
        _voiceDisposable?.Dispose();
    }
    #endregion
}
