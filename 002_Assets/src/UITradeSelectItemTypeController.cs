/*
 * Implements the trade-item type page. Four buttons each report a fixed TradeItemType to
 * UITradeManager.OnSelectItemType, and a fifth hands TradePhotonEvents.Cancel to
 * UITradeManager.ClearCache. The page's neighbours are computed from UITradeManager state on every
 * read: PreviousController depends on the chosen TradeType and NextController on the selected
 * item's TradeItemType, and either returns null for values with no case. Init runs each time the
 * page is enabled, while the button handlers are registered once in Start.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITradeSelectItemTypeController : UITradeAbstractController
{
    public Text ExplainText;
    public Button CharacterButton;
    public Button GoldButton;
    public Button EvolutionItemButton;
    public Button QuestTicketButton;
    /// <summary>
    /// Wired in Start to call UITradeManager.ClearCache with TradePhotonEvents.Cancel.
    /// </summary>
    public Button Button;

    public override UITradeAbstractController CurrentController => this;

    public override UITradeAbstractController PreviousController
    {
        get
        {
            // Recruit leads back to the recruit page and Search to the search page; any other
            // TradeType gives null.
            UITradeAbstractController controller = null;
            switch (SingletonMonoBehaviour<UITradeManager>.Instance.TradeType)
            {
                case TradeType.Recruit:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeRecruitController;
                    break;
                case TradeType.Search:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeSearchController;
                    break;
            }
            return controller;
        }
    }

    public override UITradeAbstractController NextController
    {
        get
        {
            UITradeAbstractController controller = null;
            // For example, when TradeItem.TradeItemType is Gold, the gold controller comes next; a
            // type with no case gives null.
            switch (SingletonMonoBehaviour<UITradeManager>.Instance.TradeItem.TradeItemType)
            {
                case Burst.Shared.Common.AppCode.TradeItemType.Character:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeCharacterController;
                    break;
                case Burst.Shared.Common.AppCode.TradeItemType.Gold:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeGoldController;
                    break;
                case Burst.Shared.Common.AppCode.TradeItemType.EvolutionItem:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeEvolutionItemController;
                    break;
                case Burst.Shared.Common.AppCode.TradeItemType.QuestTicket:
                    controller = SingletonMonoBehaviour<UITradeManager>.Instance.UITradeQuestTicketController;
                    break;
            }
            return controller;
        }
    }

    public override string Title => "トレード品の選択";

    public override UnityAction TitleBackButtonAction => null;

    void OnEnable()
    {
        // Runs on every enable, so showing the page again repeats Init.
        Init();
    }

    // Use this for initialization
    void Start()
    {
        // ボタンのアクションを追加
        CharacterButton.OnClickResistOverlapAction(
            () =>
                SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectItemType(
                    Burst.Shared.Common.AppCode.TradeItemType.Character));
        // Each item button passes its own fixed TradeItemType to OnSelectItemType.
        GoldButton.OnClickResistOverlapAction(
            () =>
                SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectItemType(
                    Burst.Shared.Common.AppCode.TradeItemType.Gold));
        EvolutionItemButton.OnClickResistOverlapAction(
            () =>
                SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectItemType(
                    Burst.Shared.Common.AppCode.TradeItemType.EvolutionItem));
        QuestTicketButton.OnClickResistOverlapAction(
            () =>
                SingletonMonoBehaviour<UITradeManager>.Instance.OnSelectItemType(
                    Burst.Shared.Common.AppCode.TradeItemType.QuestTicket));
        // Cancel is passed to ClearCache as a delegate and is not called here.
        Button.OnClickResistOverlapAction(
            () => SingletonMonoBehaviour<UITradeManager>.Instance.ClearCache(TradePhotonEvents.Cancel));
    }

    void SetExplainText(string text)
    {
        ExplainText.text = text;
    }
}
