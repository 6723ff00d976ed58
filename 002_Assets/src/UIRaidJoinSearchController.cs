/*
 * Filter panel for joinable raid rooms. Awake subscribes to every toggle in the element and scope
 * groups, so whichever toggle turns on records its value. OnValueChanged keeps the difficulty
 * summary current and stops all four difficulties from being off, while OnClick writes a one-line
 * summary to ResearchText and hides the panel. CreateRecruitParameter packs the recorded element,
 * the scope and the ticked difficulties into the parameter the join list passes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guild
/// Assets/Scripts/Sources/View/UI/Display/GuildRaid/Host/UIRaidJoinSearchController.cs
/// </summary>
public class UIRaidJoinSearchController : MonoBehaviour
{
    public ToggleGroup CountryElementGroup;
    public Toggle EasyToggle;
    public Toggle NormalToggle;
    public Toggle HardToggle;
    public Toggle VeryHardToggle;

    public ToggleGroup ScopeGroup;
    /// <summary>
    /// Holds the value of the last element toggle switched on; only on-transitions update it, so
    /// switching a toggle off keeps the previous value until another turns on.
    /// </summary>
    private int SelectedElement { get; set; }

    private int SelectedScope { get; set; }

    public Button ExecuteButton;

    public Text ResearchText;

    /// <summary>
    /// Difficulty summary in which each letter is wrapped in yellow while its toggle is on; it
    /// starts with all four highlighted.
    /// </summary>
    private string _levelText = "<color=yellow>E</color>/<color=yellow>N</color>/<color=yellow>H</color>/<color=yellow>V</color>";

    private void Awake()
    {
        // The initial summary matches the defaults: all elements, all difficulties, fully shared.
        ResearchText.text = string.Format("絞込み：<color=white>全属性</color> {0} <color=white>全公開</color>", _levelText);
        ExecuteButton.OnClickResistOverlapAction(OnClick, 2f);

        CountryElementGroup.GetComponentsInChildren<Toggle>().ForEach(toggle =>
        {
            toggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                if (isOn)
                {
                    SelectedElement = toggle.GetValue();
                }
            }, ex => { });
        });

        ScopeGroup.GetComponentsInChildren<Toggle>().ForEach(toggle =>
        {
            toggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                if (isOn)
                {
                    SelectedScope = toggle.GetValue();
                }
            }, ex => { });
        });
    }

    private void OnClick()
    {
        var element = "";

        // Any value outside the six listed countries gets the all-elements label.
        switch ((CountryType) SelectedElement)
        {
            case CountryType.騎士の国フランベルク:
                element = "光";
                break;
            case CountryType.魔法の国ロモスガーデン:
                element = "闇";
                break;
            case CountryType.野生の国アフライン:
                element = "木";
                break;
            case CountryType.華の国チャーリン:
                element = "水";
                break;
            case CountryType.和の国ジャピニオン:
                element = "火";
                break;
            case CountryType.機械の国アーメルバレー:
                element = "無";
                break;
            default:
                element = "全属性";
                break;
        }

        // Scope 0 reads as fully shared and every other value as friends-only, so the summary has
        // only two scope labels.
        var type = SelectedScope == 0 ? "全公開" : "仲間のみ";

        // Only this click copies _levelText into the visible summary; the difficulty toggles
        // change _levelText without redrawing the text.
        ResearchText.text = string.Format("絞込み：<color=white>{0}</color> {1} <color=white>{2}</color>", element, _levelText, type);

        gameObject.SetActive(false);
    }


    public void OnValueChanged()
    {
        // For example, Easy and Hard on gives a yellow E, a plain N, a yellow H and a plain V.
        _levelText = string.Format("{0}/{1}/{2}/{3}",
                                   EasyToggle.isOn ? "<color=yellow>E</color>" : "E",
                                   NormalToggle.isOn ? "<color=yellow>N</color>" : "N",
                                   HardToggle.isOn ? "<color=yellow>H</color>" : "H", VeryHardToggle.isOn ? "<color=yellow>V</color>" : "V");

        if (EasyToggle.isOn || NormalToggle.isOn || HardToggle.isOn || VeryHardToggle.isOn)
        {
            return;
        }

        // If every difficulty has been turned off, Easy is forced back on and only E is
        // highlighted, keeping at least one difficulty in the filter.
        _levelText = "<color=yellow>E</color>/N/H/V";
        EasyToggle.isOn = true;
    }

    public RaidBattleRecruitParameter CreateRecruitParameter()
    {
        // Collects the value of each ticked difficulty in E, N, H, V order; for example, Normal
        // and Very Hard on gives an array of just those two toggles' values.
        var list = new List<int>();

        if (EasyToggle.isOn)
        {
            list.Add(EasyToggle.GetValue());
        }

        if (NormalToggle.isOn)
        {
            list.Add(NormalToggle.GetValue());
        }

        if (HardToggle.isOn)
        {
            list.Add(HardToggle.GetValue());
        }

        if (VeryHardToggle.isOn)
        {
            list.Add(VeryHardToggle.GetValue());
        }

        var parameter = new RaidBattleRecruitParameter();
        parameter.CountryElementId = SelectedElement;
        parameter.AreaIds = list.ToArray();
        // Scope is sent as the raw toggle value, not as the two-way label shown in the summary.
        parameter.SharedType = SelectedScope;
        return parameter;
    }
}
