/*
 * Loads the team box gacha screen. Start disables the purchase buttons and calls RequestApi.
 * OnSuccess takes the returned TeamBoxGachaDto and fills in the member slots and the weekly draw
 * count. It pages the reward items six per page into a horizontal scroll view. It then enables the
 * buttons, sets them up and shows the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.TeamBoxGacha;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class UITeamBoxGachaManager : MonoBehaviour
{
    public GameObject TeamBoxGachaRewardListPrefab;
    public Text DescriptionText;
    public UIScrollViewController UIScrollViewController;
    public UITeamBoxGachaMemberController[] UITeamBoxGachaMemberControllers;
    public UITeamBoxGachaBuyGoldController[] GachaBuyButtonControllers;

    private void Start()
    {
        GachaBuyButtonControllers.ForEach(x =>
        {
            x.Button.enabled = false;
        });
        RequestApi();
    }

    private IEnumerator OnSuccess(TeamBoxGachaDto data)
    {
        var index = 0;
        foreach (var uiTeamBoxGachaMemberController in UITeamBoxGachaMemberControllers)
        {
            // Skip/Take yields null once controllers outnumber members, and the member controller
            // shows an empty slot for null.
            var member = data.TeamMembers.Skip(index).Take(1).FirstOrDefault();
            index++;
            uiTeamBoxGachaMemberController.Set(member);
        }
        DescriptionText.text = $"今週はあと<color=yellow> {data.RemainingExecCount} </color>回引けます。";

        // With no items the method ends here, so the buttons stay disabled and ShowScene is not
        // started.
        if (!data.Items.Any())
        {
            yield break;
        }
        var itemDict = new Dictionary<int, List<TeamBoxGachaItemDto>>();
        for (int cnt = data.Items.Count(), i = 0; i < cnt; i++)
        {
            // Groups items six per page; e.g. 14 items give pages 0, 1 and 2 holding 6, 6 and 2
            // items.
            var key = i / 6;
            if (!itemDict.ContainsKey(key))
            {
                itemDict.Add(key, new List<TeamBoxGachaItemDto>());
            }
            itemDict[key].Add(data.Items[i]);
        }
        StartCoroutine(UIScrollViewController.CreateScrollView(itemDict.Values, TeamBoxGachaRewardListPrefab, SetDataToScrollView, ScrollViewType.Horizontal));

        GachaBuyButtonControllers.ForEach(x =>
        {
            x.Button.enabled = true;
        });

        // Index 0 is set up as the single draw and index 1 as the multi draw, so the array needs
        // at least two controllers.
        GachaBuyButtonControllers[0].Set(data);
        GachaBuyButtonControllers[1].SetMulti(data);

        var globalNavigatorController = SingletonMonoBehaviour<GlobalNavigatorController>.Instance;
        yield return StartCoroutine(globalNavigatorController.ShowScene());
        this.gameObject.PlayVoiceAsync(Voice.チームメンバー共有のBOXガチャです).Subscribe(_ => { });
    }

    private static void SetDataToScrollView(GameObject targetObj, List<TeamBoxGachaItemDto> data, int index)
    {
        var teamBoxGachaRewardListPrefabController = targetObj.GetComponent<UITeamBoxGachaRewardListPrefabController>();
        teamBoxGachaRewardListPrefabController.Set(data);
    }
}
