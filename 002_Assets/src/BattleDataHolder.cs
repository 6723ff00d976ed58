/*
 * Keeps the data of the current battle across scene loads. SetData copies the quest type, battle
 * id, mode flags, turn count and raid values out of the API result and keeps the result itself.
 * After the first scene load, the holder asks the navigator to open BattleScene.
 */
using System;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using UnityEngine;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components.Common;


public class BattleDataHolder : SingletonMonoBehaviour<BattleDataHolder>
{
    public QuestType QuestType;

    public long BattleId;

    public bool IsMultiQuest;

    public bool IsRaidBattle;

    public bool IsTutorial;

    public bool IsArenaBattle;

    public bool IsGvGFirst;

    public bool IsGvGSecond;

    public QuestMaster QuestMaster;

    public Character[] Players;

    public int TurnCount;

    public BattleApiModel BattleApiModel;

    public int Uid;

    public DateTime RaidEndDateTime { get; set; }

    public int[] RaidAllPartySkillEffectIds { get; set; }

    private bool IsLoadedBattleScene { get; set; }

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void OnLevelWasLoaded()
    {
        // The flag lives as long as the object, so once BattleScene has been requested, later
        // scene loads leave navigation alone.
        if (IsLoadedBattleScene)
        {
            return;
        }

        // 最初のシーン読み込み時のみBattleSceneに遷移
        IsLoadedBattleScene = true;
        GlobalNavigatorController.Instance.LoadScene("BattleScene");
    }

    /// <summary>
    /// Reads every value from apiResult, so apiResult and its QuestMaster must not be null; the uid
    /// is taken from GlobalObject's user info.
    /// </summary>
    public void SetData(int userId, BattleApiModel apiResult)
    {
        QuestType = apiResult.QuestMaster.QuestType;
        BattleId = apiResult.BattleId;
        Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid;
        IsMultiQuest = apiResult.IsMultiQuest;
        IsRaidBattle = apiResult.IsRaidBattle;
        IsArenaBattle = apiResult.IsArena;
        IsGvGFirst = apiResult.IsGvGFirst;
        IsGvGSecond = apiResult.IsGvGSecond;
        IsTutorial = apiResult.IsTutorial;
        TurnCount = apiResult.TurnCount;
        RaidAllPartySkillEffectIds = apiResult.RaidAllPartySkillEffectIds;
        RaidEndDateTime = apiResult.RaidEndDateTime;

        BattleApiModel = apiResult;
    }
}
