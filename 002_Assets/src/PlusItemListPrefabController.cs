/*
 * Builds a row of plus-potion icons, one per parent transform, and fills it from one level's list
 * of owned plus items. Start instantiates the icons and keys them by category. The Set coroutine
 * waits for that, sets the row title, hands each item to the icon of its category, and registers
 * the icons with PlusItemSelectListManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.User;

public class PlusItemListPrefabController : MonoBehaviour {
    /// <summary>
    /// プラスアイテム名テキスト
    /// </summary>
    public Text ItemNameText;

    /// <summary>
    /// アイテム親
    /// </summary>
    public Transform[] Parents;

    /// <summary>
    /// アイテムアイコンPrefab
    /// </summary>
    public GameObject PlusItemIconPrefab;

    /// <summary>
    /// アイテムアイコンPrefabControllers
    /// </summary>
    private readonly Dictionary<PlusItemCategory, PlusItemIconPrefabController> _controllers =
        new Dictionary<PlusItemCategory, PlusItemIconPrefabController>();

    /// <summary>
    /// 生成
    /// </summary>
    private void Start() {
        // Categories are keyed by position starting at 1, so three Parents give icons for
        // categories 1, 2 and 3.
        var categoryInt = 1;
        foreach (var parent in Parents) {
            var content = Instantiate(PlusItemIconPrefab);
            content.transform.SetParent(parent, false);
            _controllers.Add((PlusItemCategory)categoryInt++, content.GetComponent<PlusItemIconPrefabController>());
        }
    }

    /// <summary>
    /// データのセット
    /// </summary>
    public IEnumerator Set(UserEquipPlusItemListDto data, bool isButtonEnabled = false) {
        // このスクリプトのStartより早く実行されるため
        var enumCount = System.Enum.GetValues(typeof(PlusItemCategory)).Length;
        // Set can run before Start, so it waits frame by frame; the wait ends only when Parents
        // has as many entries as PlusItemCategory has values.
        while (_controllers.Count != enumCount) {
            yield return null;
        }

        // アイテム名
        ItemNameText.text = string.Format("Lv{0} {1}", data.Level, "プラスポーション");

        // パラメーター種類ごとに取得
        foreach (var equipItem in data.UserEquipPlusItems) {
            // Items whose category has no icon are skipped.
            var controller = _controllers.GetValueOrDefault(equipItem.PlusItemMaster.Category);
            if (controller == null)
                continue;
            controller.Set(equipItem, isButtonEnabled, true);
        }

        // Icons are registered only after they have been set, and only when the manager exists.
        if (SingletonMonoBehaviour<PlusItemSelectListManager>.Instance) {
            _controllers.ForEach(x => {
                // リストに追加
                PlusItemSelectListManager.Instance.AddList(x.Value);
            });
        }
    }

}
