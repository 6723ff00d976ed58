/*
 * Displays the item the other side has chosen to trade. Set takes a TradeSelectItemDto and calls
 * SwitchPanel, which picks the visible panels for the item type and then calls InitSelectItem to
 * clear OtherPanel for list types. Set then fills the matching panel: gold becomes formatted text,
 * while characters, evolution items and quest tickets each add one prefab instance under
 * OtherPanel. The return value is false only for null data or None.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TradeSelectItemPrefabController : MonoBehaviour
{
    public GameObject LoadingImage;
    public GameObject SelectItemPanel;
    public GameObject GoldPanel;
    public Text GoldText;
    public GameObject OtherPanel;

    public GameObject CharacterIconPrefab;
    public GameObject EvolutionItemPrefab;
    public GameObject QuestTicketPrefab;

    /// <summary>
    /// Repeated calls with a list type do not pile up entries, because SwitchPanel has already
    /// handed OtherPanel's existing children to Destroy. A null dto leaves every panel as it was.
    /// </summary>
    public bool Set(TradeSelectItemDto data)
    {
        if (data == null) return false;
        // This runs before the switch, so even None updates the panels, showing only the loading
        // image.
        SwitchPanel(data.TradeItemType);
        switch (data.TradeItemType)
        {
            case TradeItemType.None:
                return false;
            case TradeItemType.Character:
                foreach (var record in data.TradeCharacters)
                {
                    // Passing false to SetParent keeps the new object's transform values as local
                    // values under the panel, instead of preserving its world placement.
                    var itemObject = Instantiate(CharacterIconPrefab, OtherPanel.transform.localPosition, Quaternion.identity);
                    itemObject.transform.SetParent(OtherPanel.transform, false);
                    var itemController = itemObject.GetComponent<CharacterIconController>();
                    itemController.Set(record.CharacterId, false);
                }
                return true;
            case TradeItemType.Gold:
                // A missing TradeGold shows as 0. The "#,0" format groups thousands, so 1234567
                // displays as "1,234,567".
                var gold = data.TradeGold != null ? data.TradeGold.Gold : 0;
                GoldText.text = gold.ToString("#,0") + " ゴルド";
                return true;
            case TradeItemType.EvolutionItem:
                foreach (var record in data.TradeEvolutionItems)
                {
                    var itemObject = Instantiate(EvolutionItemPrefab, OtherPanel.transform.localPosition, Quaternion.identity);
                    itemObject.transform.SetParent(OtherPanel.transform, false);
                    var itemController = itemObject.GetComponent<EvolutionItemPrefabController>();
                    itemController.Set(record.Id, record.ItemCount, true);
                }
                return true;
            case TradeItemType.QuestTicket:
                foreach (var record in data.TradeQuestTickets)
                {
                    var itemObject = Instantiate(QuestTicketPrefab, OtherPanel.transform.localPosition, Quaternion.identity);
                    itemObject.transform.SetParent(OtherPanel.transform, false);
                    var itemController = itemObject.GetComponent<QuestTicketPrefabController>();
                    itemController.Set(record.Id, record.ItemCount, true);
                }
                return true;
            // Any value not listed still returns true and leaves the panels untouched.
            default:
                return true;
        }
    }

    /// <summary>
    /// For an unlisted type no case matches, so visibility stays as it was, but InitSelectItem
    /// still runs.
    /// </summary>
    private void SwitchPanel(TradeItemType tradeItemType)
    {
        switch (tradeItemType)
        {
            case TradeItemType.None:
                LoadingImage.SetActive(true);
                SelectItemPanel.SetActive(false);
                GoldPanel.SetActive(false);
                OtherPanel.SetActive(false);
                break;
            case TradeItemType.Character:
            case TradeItemType.EvolutionItem:
            case TradeItemType.QuestTicket:
                LoadingImage.SetActive(false);
                SelectItemPanel.SetActive(true);
                GoldPanel.SetActive(false);
                OtherPanel.SetActive(true);
                break;
            case TradeItemType.Gold:
                LoadingImage.SetActive(false);
                SelectItemPanel.SetActive(true);
                GoldPanel.SetActive(true);
                OtherPanel.SetActive(false);
                break;
        }
        InitSelectItem(tradeItemType);
    }

    private void InitSelectItem(TradeItemType tradeItemType)
    {
        switch (tradeItemType)
        {
            case TradeItemType.None:
                break;
            case TradeItemType.Character:
            case TradeItemType.EvolutionItem:
            case TradeItemType.QuestTicket:
                // Gold and None keep OtherPanel's children, since their panels do not use it.
                OtherPanel.GetChildren(true).ForEach(Destroy);
                break;
            case TradeItemType.Gold:
                break;
        }
    }
}
