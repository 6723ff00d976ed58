/*
 * Each time the view is enabled and a ranking holder exists, sorts the members by total points,
 * highest first. It then fills one pooled row per member and numbers the rows from 1.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using UnityEngine.UI;

public class UIRankingViewController : MonoBehaviour
{
    public GameObject ParentContents;
    public GameObject RankingPrefab;
    private readonly List<GameObject> _rankingPrefabList = new List<GameObject>();

    private void OnEnable()
    {
        // A Unity object tests false when it is missing or destroyed, so without a holder the view
        // keeps its previous rows.
        if (SingletonMonoBehaviour<RaidRankingDataHolder>.Instance)
        {
            CreateRankingView(SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.RankingMemberDtos);
        }
    }

    private void CreateRankingView(IEnumerable<RaidAttackPointRankingDto> memberDtos)
    {
        // OrderByDescending is stable, so members with equal points keep the holder's order and
        // get consecutive positions.
        var sortMemberDtos = memberDtos.OrderByDescending(x => x.TotalAttackPoint).ToArray();

        for (var i = 0; i < sortMemberDtos.Count(); i++)
        {
            GameObject inst;
            // Row objects are reused across openings and new ones are only added. Extra rows from
            // an earlier, longer list are hidden.
            if (i < _rankingPrefabList.Count)
            {
                inst = _rankingPrefabList[i];
                inst.SetActive(true);
            }
            else
            {
                inst = (GameObject)Instantiate(RankingPrefab, Vector3.zero, Quaternion.identity);
                // Passing false keeps the row's local values, so it takes its layout from the
                // content parent.
                inst.transform.SetParent(ParentContents.transform, false);
                _rankingPrefabList.Add(inst);
            }

            var controller = inst.GetComponent<UIRankingPrefabController>();
            // The position label is the sorted index plus one.
            controller.SetData(sortMemberDtos[i], i + 1);
        }

        for (var j = sortMemberDtos.Length; j < _rankingPrefabList.Count; j++)
        {
            _rankingPrefabList[j].SetActive(false);
        }
    }
}
