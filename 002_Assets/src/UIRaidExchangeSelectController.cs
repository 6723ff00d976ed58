/*
 * Exchange screen that lists the goods for the cash currently chosen in UIRaidExchangeManager.
 * Each time it is enabled, it runs the base setup and then CreateView. CreateView rebuilds the
 * scroll view only when the manager's CashId differs from the one last shown, then remembers that
 * id. The subtitle shows the cash name with its total and limit. Rows for character goods open the
 * character detail when used.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Raid;
using Assets.Scripts.Components.Common;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;

public class UIRaidExchangeSelectController : UIAbstractRaidExchangeController
{
    public UIScrollViewController ScrollView;
    public GameObject RaidGoodsPrefab;

    /// <summary>
    /// Starts at 0, so the first enable builds the list unless the manager's CashId is also 0.
    /// </summary>
    private int _cashId;

    public override string Title
    {
        get { return "報酬交換所"; }
    }

    public override string SubTitle
    {
        // Formats the cash name and counts. For example, a cash named Coin with a total of 30 and
        // a limit of 100 reads "Coin：30/100".
        get { return string.Format("{0}：{1}/{2}", SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CurrentCash.Name, SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CurrentCash.TotalCashCount, SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CurrentCash.CashLimitCount); }
    }
    public override UIAbstractRaidExchangeController NextController
    {
        get
        {
            return null;
        }
    }

    public override UIAbstractRaidExchangeController PreviousController
    {
        get { return SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.RaidHomePanel; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            return new UnityAction(() => SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.OnGoBack(this));
        }
    }

    public override UIRaidExchangeManager.RaidDisplay CurrentDisplay
    {
        get { return UIRaidExchangeManager.RaidDisplay.RaidExchangeSelect; }
    }

    public override Voice[] CurrentVoice
    {
        get
        {
            // Read by the base OnEnable, which plays this single line.
            return new[] { Voice.一定数のトークンアイテムと引き換えに強力なキャラクターと交換する事ができます };
        }
    }

    /// <summary>
    /// This private method hides the base OnEnable, and Unity calls this one. Without
    /// base.OnEnable, the display would not be reported and no voice would play.
    /// </summary>
    private void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(CreateView());
    }

    public IEnumerator CreateView()
    {
        if (SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CashId != _cashId)
        {
            // After the old rows are cleared, it waits until the end of the frame before building
            // the new ones.
            ScrollView.ClearContents();
            yield return new WaitForEndOfFrame();
            // Only goods whose RaidCashId matches the chosen cash are listed, in ascending Id. A
            // CashId of 3, for example, keeps only goods with RaidCashId 3.
            var raidGoods = SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.RaidExchangeMasterDtos.Where(x => x.RaidCashId == SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CashId).OrderBy(x => x.Id);
            StartCoroutine(ScrollView.CreateScrollView(raidGoods, RaidGoodsPrefab, SetDataToScrollView, ScrollViewType.Vertical));
        }
        // The id is recorded even when nothing was rebuilt, so enabling again with the same cash
        // keeps the current rows.
        _cashId = SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.CashId;
    }

    private void SetDataToScrollView(GameObject targetObj, RaidExchangeMasterDto masterDto, int index)
    {
        var component = targetObj.GetComponentInChildren<RaidGoodsPrefabController>();
        // Character goods get a callback that shows the character detail. Item goods get no
        // callback, and a row with neither kind of goods is left unset.
        if (masterDto.GoodsCharacterDto != null)
        {
            component.SetData(masterDto, () => SingletonMonoBehaviour<UIRaidExchangeManager>.Instance.ShowCharacterDetail(gameObject, masterDto.GoodsCharacterDto));
        }
        else if (masterDto.GoodsItemDto != null)
        {
            component.SetData(masterDto, null);
        }
    }
}
