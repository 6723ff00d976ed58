/*
 * Lets the user pick an amount of gold to trade. OnEnable registers the page and reads the user's
 * current gold. Each unit button adds its value through AddAmount, which clamps the total to the
 * smaller of the owned gold and 1,000,000 and updates AmountText. Confirm writes the amount into
 * the shared TradeItem as a Gold trade and sends it through TradePhotonEvents. The amount is reset
 * by ResetButton or the title back action, but not when the page is re-enabled.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Trade;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITradeGoldController : UITradeAbstractController
{
    public Text AmountText;
    public Button Unit100Button;
    public Button Unit1000Button;
    public Button Unit10000Button;
    public Button Unit100000Button;
    public Button Unit1000000Button;
    public Button ConfirmButton;
    public Button ResetButton;
    public Text GoldDescription;

    /// <summary>
    /// The amount chosen so far, kept between 0 and the smaller of _currentGold and 1,000,000 by
    /// AddAmount.
    /// </summary>
    private int _amount;
    private int _currentGold;

    public override UITradeAbstractController CurrentController
    {
        get { return this; }
    }

    public override UITradeAbstractController PreviousController
    {
        get { return SingletonMonoBehaviour<UITradeManager>.Instance.UITradeSelectItemTypeController; }
    }

    public override UITradeAbstractController NextController
    {
        get { return SingletonMonoBehaviour<UITradeManager>.Instance.UITradeConfirmController; }
    }

    public override string Title
    {
        get { return "トレードするゴルドの量"; }
    }

    public override UnityAction TitleBackButtonAction
    {
        get { return () =>
            {
                // The amount is zeroed before cancelling, because leaving and re-enabling the page
                // does not clear it.
                ResetAmount();
                SingletonMonoBehaviour<UITradeManager>.Instance.OnCancelSelectItem();
            };
        }
    }

    private void OnEnable()
    {
        Init();
        // The amount is bounded by the gold owned when the page opens.
        _currentGold = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold;
    }

    private void Start()
    {
        GoldDescription.text = string.Format("上限：１００万{0}", "ゴルド");
        Unit100Button.OnClickResistOverlapAction(() => AddAmount(100), 0f);
        Unit1000Button.OnClickResistOverlapAction(() => AddAmount(1000), 0f);
        Unit10000Button.OnClickResistOverlapAction(() => AddAmount(10000), 0f);
        Unit100000Button.OnClickResistOverlapAction(() => AddAmount(100000), 0f);
        Unit1000000Button.OnClickResistOverlapAction(() => AddAmount(1000000), 0f);
        ConfirmButton.OnClickResistOverlapAction(() =>
        {
            // Confirm runs only when TradeUtil accepts the amount, as it does for the item pages
            // with their selection counts.
            if (!TradeUtil.ExistsSelectItem(_amount))
                return;
            Confirm();
        });
        ResetButton.OnClickResistOverlapAction(ResetAmount);
    }

    private void AddAmount(int amount)
    {
        // Going past owned gold snaps the total to the smaller of the owned gold and the cap. For
        // example, with 2,500 owned and 2,000 chosen, adding 1,000 gives 3,000, which is over
        // 2,500, so the amount becomes 2,500.
        if (_currentGold < _amount + amount)
        {
            _amount = 1000000 >= _currentGold ? _currentGold : 1000000;
            AmountText.text = _amount.ToString("#,0") + " ゴルド";
            return;
        }
        // This is reached only when the owned gold is enough. For example, with 5,000,000 owned
        // and 950,000 chosen, adding 100,000 gives 1,050,000, so the amount is capped at
        // 1,000,000.
        if (1000000 < _amount + amount)
        {
            _amount = 1000000;
            AmountText.text = _amount.ToString("#,0") + " ゴルド";
            return;
        }
        _amount += amount;
        AmountText.text = _amount.ToString("#,0") + " ゴルド";
    }

    private void Confirm ()
    {
        SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeItemType = TradeItemType.Gold;
        SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeGold = new TradeGoldDto { Gold = _amount };
        TradePhotonEvents.SetTradeItem(SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem);
    }

    private void ResetAmount()
    {
        _amount = 0;
        // No "#,0" format is applied here, which makes no difference for 0.
        AmountText.text = _amount + " ゴルド";
    }
}
