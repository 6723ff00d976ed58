/*
 * Fills one row of quest tickets of a single category, putting one ticket cell for each country
 * under the given parents. Start creates the cells. The Set coroutine waits for them, writes the
 * category name, fills the cell that matches each ticket's country type, and registers every cell
 * with the selection manager so that their counts follow the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.UI;

public class QuestTicketListPrefabController : MonoBehaviour
{
    public Text ItemNameText;
    public Transform[] Parents;
    public GameObject QuestTicketPrefab;

    private readonly Dictionary<CountryType, QuestTicketPrefabController> _controllers =
        new Dictionary<CountryType, QuestTicketPrefabController>();

    private static readonly Dictionary<QuestTicketCategory, string> QuestTicketCategoryNames =
        new Dictionary<QuestTicketCategory, string>
        {
            { Burst.Shared.Common.AppCode.QuestTicketCategory.レイドの証, "レイドの証" },
            { Burst.Shared.Common.AppCode.QuestTicketCategory.聖域の証, "聖域の証" },
        };

    private static readonly CountryType[] TargetCountry = { CountryType.和の国ジャピニオン, CountryType.機械の国アーメルバレー, CountryType.騎士の国フランベルク, CountryType.野生の国アフライン, CountryType.魔法の国ロモスガーデン, CountryType.華の国チャーリン };

    private void Start()
    {
        // Parents map to country values in order, starting at 1: the first parent's cell is keyed
        // (CountryType)1, the second (CountryType)2, and so on.
        var index = 1;
        foreach (var parent in Parents)
        {
            var go = Instantiate(QuestTicketPrefab);
            go.transform.SetParent(parent, false);
            _controllers.Add((CountryType)index++, go.GetComponent<QuestTicketPrefabController>());
        }
    }

    public IEnumerator Set(UserEquipQuestTicketListDto data)
    {
        // 初期化完了まで待機
        while (_controllers.Count != TargetCountry.Length)
        {
            // Yields one frame per loop until Start has made one cell for each entry of
            // TargetCountry, which holds six countries.
            yield return null;
        }

        ItemNameText.text = QuestTicketCategoryNames.GetValueOrDefault((QuestTicketCategory)data.Category);
       
        foreach (var equipItem in data.UserEquipQuestTickets)
        {
            var controller = _controllers.GetValueOrDefault((CountryType)equipItem.QuestTicketMaster.Type);
            if (controller == null)
            {
                // A ticket whose type matches no cell is skipped without error.
                continue;
            }

            // The button is enabled, the owned count is shown, and the cell is sized 140 instead
            // of the default 160.
            controller.Set(equipItem, true, true, 140f);
        }
        if (SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance)
        {
            // Every cell is registered, including cells that got no ticket in the loop above.
            _controllers.ForEach(x => SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.AddList(x.Value));
        }
    }
}
