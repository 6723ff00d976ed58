/*
 * Builds a vertical scroll list of rank rewards from ArenaDto on UIArenaTopManager's
 * ApiController, with the highest ArenaRank first. Each row receives its dto, plus a tap action
 * that opens character detail, but only when the reward carries a detail character.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Arena;
using UnityEngine;

public class UIArenaRankRewardController : MonoBehaviour
{
    public string Title => "アリーナランクリスト";

    public UIScrollViewController ScrollView;
    public GameObject RankRewardPrefab;

    private void Awake()
    {
        // ArenaDto is read without waiting or a null check, so it must already be loaded when this
        // object awakes.
        var rankRewardDataList = SingletonMonoBehaviour<UIArenaTopManager>.Instance.ApiController.ArenaDto.ArenaRankRewardMasterDtos
            .OrderByDescending(x => x.ArenaRank);

        StartCoroutine(ScrollView.CreateScrollView(rankRewardDataList, RankRewardPrefab, SetDataToScrollView, ScrollViewType.Vertical, null, null));
    }

    private void SetDataToScrollView(GameObject targetObj, ArenaRankRewardMasterDto dto, int index)
    {
        var controller = targetObj.GetComponentInChildren<ArenaRankRewardPrefabController>();
        if (dto.DetailCharacterDto != null)
        {
            controller.SetData(dto, () => { SingletonMonoBehaviour<UIArenaTopManager>.Instance.ShowCharacterDetail(gameObject, dto.DetailCharacterDto); });
        }
        else
        {
            // A reward without a detail character gets a null action.
            controller.SetData(dto, null);
        }
    }
}
