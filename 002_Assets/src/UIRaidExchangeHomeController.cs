/*
 * Home screen of the exchange. When CreateView is called, it fills a vertical scroll view with one
 * row per cash master dto held by UIRaidExchangeManager. Each row is set up by
 * SetDataToScrollView. The next screen is the manager's RaidSelectPanel, there is no previous
 * screen, the back action loads RaidModeScene, and no voice plays.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Raid;

public class UIRaidExchangeHomeController : UIAbstractRaidExchangeController
{
    public GameObject RaidExchangePrefab;
    public UIScrollViewController ScrollViewController;


    public override string Title
    {
        get { return "報酬交換所"; }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override UIAbstractRaidExchangeController NextController
    {
        get
        {
            return
            SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.RaidSelectPanel;
        }
    }

    public override UIAbstractRaidExchangeController PreviousController
    {
        get { return null; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            // A new delegate is built on every read.
            return new UnityAction(() => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene"));
        }
    }

    public override UIRaidExchangeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidExchangeManager.RaidDisplay.RaidExchangeHome; }
    }

    public override Assets.Scripts.EnumValues.Voice[] CurrentVoice
    {
        get
        {
            // Returning null makes the base OnEnable skip voice playback on this screen.
            return null;
        }
    }

    /// <summary>
    /// OnEnable in this class does not build the list. Rows appear only once CreateView runs.
    /// </summary>
    public void CreateView()
    {
        var dtos = SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.RaidCashMasterDtos;
        StartCoroutine(ScrollViewController.CreateScrollView(dtos, RaidExchangePrefab, SetDataToScrollView, ScrollViewType.Vertical));
    }

    private static void SetDataToScrollView(GameObject targetObj, RaidCashMasterDto masterDto, int index)
    {
        // The row component is searched for on the row and its children.
        var component = targetObj.GetComponentInChildren<RaidExchangePrefabController>();
        component.SetData(masterDto);
    }
}
