/*
 * Builds one evolution item cell per element slot and fills the cells from one item list entry.
 * Start creates the cells. Set waits for them, writes the item name and sends each item to its
 * element's cell. It then adds every cell to the select list manager if one exists.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionItemListPrefabController : MonoBehaviour
{
    public Text ItemNameText;
    public Transform[] Parents;
    public GameObject EvolutionItemPrefab;

    private readonly Dictionary<ElementType, EvolutionItemPrefabController> _controllers = new Dictionary<ElementType, EvolutionItemPrefabController>();

    private static readonly ElementType[] TargetElement = {
        ElementType.火,
        ElementType.水,
        ElementType.木,
        ElementType.無,
        ElementType.光,
        ElementType.闇
    };

    void Start()
    {
        var index = 1;
        
        foreach (var parent in Parents)
        {
            var obj = Object.Instantiate(EvolutionItemPrefab);
            obj.transform.SetParent(parent, false);
            // Keys are (ElementType)1, 2, … in Parents order, so Parents must follow the enum's
            // numeric order.
            _controllers.Add((ElementType)index++, obj.GetComponent<EvolutionItemPrefabController>());
        }
    }

    /// <summary>
    /// プール運用じゃない
    /// </summary>
    public IEnumerator Set(UserEquipEvolutionItemListDto data, bool isButtonEnabled = false, bool showHasCount = false)
    {
        // Waits for Start. Parents needs exactly as many entries as TargetElement, six, or the
        // count never matches.
        while (_controllers.Count != TargetElement.Length)
        {
            yield return null;
        }
        
        // If the category or the level has no name, the text keeps its previous value.
        var itemNameDictionary = ClientConst.EvolutionItemNames.GetValueOrDefault(data.Category);

        if (itemNameDictionary != null)
        {
            var itemName = itemNameDictionary.GetValueOrDefault(data.Level);
            if (itemName != null)
            {
                ItemNameText.text = itemName;
            }
        }

        foreach (var equipItem in data.UserEquipEvolutionItems)
        {
            // Items whose element has no cell are skipped; with two items of one element, the
            // later one is shown.
            var controller = _controllers.GetValueOrDefault(equipItem.EvolutionItemMaster.Element);
            
            if (controller == null)
            {
                continue;
            }

            controller.Set(equipItem, isButtonEnabled, showHasCount, 140f);
        }

        if (SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance)
        {
            _controllers.ForEach(x => SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.AddList(x.Value));
        }
    }
}
