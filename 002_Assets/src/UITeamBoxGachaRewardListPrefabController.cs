/*
 * Fills one reward page by writing each item's name and its "(remaining/max)" progress into
 * matching Text slots.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.TeamBoxGacha;
using UnityEngine;
using UnityEngine.UI;

public class UITeamBoxGachaRewardListPrefabController : MonoBehaviour
{
    public Text[] Rewards;
    public Text[] RewardProgresses;

    /// <summary>
    /// Indexes Rewards and RewardProgresses by item position, so both arrays need at least as many
    /// entries as the page's items, which is six per page from the manager.
    /// </summary>
    public void Set(List<TeamBoxGachaItemDto> items)
    {
        var cnt = 0;
        var iMax = items.Count();
        foreach (var item in items)
        {
            if(iMax < cnt)
            {
                break;
            }
            // A count of 0 is shown in yellow.
            var remark = item.Count > 0 ? $"{item.Count}" : "<color=yellow>0</color>";
            Rewards[cnt].text = item.Name;
            RewardProgresses[cnt].text = $"({remark}/{item.MaxCount})";
            cnt++;
        }
    }
}
