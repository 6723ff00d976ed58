/*
 * Keeps a raid ranking deadline and the ranking rows in a singleton object that survives scene
 * loads.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Raid;
using System;
using UnityEngine;

public class RaidRankingDataHolder : SingletonMonoBehaviour<RaidRankingDataHolder>
{
    public DateTime TimeLimit;
    public RaidAttackPointRankingDto[] RankingMemberDtos;

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
