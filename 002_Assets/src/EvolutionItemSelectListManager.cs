/*
 * Keeps the central list of chosen evolution materials and the icons that show it. Icons are
 * registered through AddList. Add and Remove change SelectedEvolutionItems, and the add and remove
 * notifications subscribed in Start recount each registered icon and enable or dim it.
 * DisplaySelectList then redraws the fixed slots from the grouped selection. The collection is
 * built in Awake so it exists before Start subscribes to it, and Reset hands the counts back by
 * hand before emptying the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using Assets.Scripts.Components.Common;

/// <summary>
/// EvolutionItemPrefabControllerのリストを管理する
/// </summary>
public class EvolutionItemSelectListManager : SingletonMonoBehaviour<EvolutionItemSelectListManager> {
    /// <summary>
    /// Fixed slots of the central list, filled in order from index 0 by DisplaySelectList, one per
    /// group of the selection.
    /// </summary>
    public EvolutionItemPrefabController[] EvolutionItemPrefabControllers;

    /// <summary>
    /// 選択されたEvolution素材の中央リスト
    /// </summary>
    public ReactiveCollection<EvolutionItemPrefabController> SelectedEvolutionItems { get; set; }

    /// <summary>
    /// MAX選択進化素材数
    /// </summary>
    public int MaxSelectItemCount {
        // Limit on distinct material Ids in the selection; Add refuses a new Id once five are
        // present but still accepts more of an Id already there.
        get { return 5; }
    }

    /// <summary>
    /// MAX選択進化素材各数
    /// </summary>
    public int MaxSelectItemEachCount {
        // Limit on selected entries sharing one Id; also used to dim an icon once nine of its Id
        // are selected.
        get { return 9; }
    }

    /// <summary>
    /// Tells SelectedEvolutionItemsValueChanged whether the changed Id lost one unit (Add) or got
    /// one back (Remove).
    /// </summary>
    private enum ValueChangedType {
        Add, Remove
    }

    /// <summary>
    /// すべての進化素材のリスト
    /// </summary>
    private readonly List<EvolutionItemPrefabController> _evolutionItemPrefabControllers = new List<EvolutionItemPrefabController>();

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake() {
        // Built before base.Awake so the collection already exists when Start subscribes to its
        // notifications.
        SelectedEvolutionItems = new ReactiveCollection<EvolutionItemPrefabController>();
        base.Awake();
    }

    /// <summary>
    /// Each add or remove refreshes the counts and selectability of the icons of its element.
    /// </summary>
    private void Start() {
        // AddTo(this) ends both subscriptions when this object is destroyed.
        SelectedEvolutionItems.ObserveAdd().Subscribe(x => SelectedEvolutionItemsValueChanged(x.Value, ValueChangedType.Add)).AddTo(this);
        SelectedEvolutionItems.ObserveRemove().Subscribe(x => SelectedEvolutionItemsValueChanged(x.Value, ValueChangedType.Remove)).AddTo(this);
    }

    /// <summary>
    /// 進化素材追加
    /// </summary>
    /// <param name="controller"></param>
    public bool Add(EvolutionItemPrefabController controller) {
        // Groups the current selection by master Id; ItemCount here is the number of selected
        // entries per Id, not an owned count, so three entries of Id 10 and one of Id 12 give {10,
        // 3} and {12, 1}.
        var selectedEvolutionItems =
            SelectedEvolutionItems.Select(x => new { Id = x.UserEquipEvolutionItem.EvolutionItemMaster.Id, x.UserEquipEvolutionItem.ItemCount })
                                  .GroupBy(x => x.Id)
                                  .Select(x => new { Id = x.Key, ItemCount = x.Count() })
                                  .ToArray();

        // 選択リストがMax数に達していれば追加しない
        if (selectedEvolutionItems.Any() &&
            MaxSelectItemCount <= selectedEvolutionItems.Count() &&
            selectedEvolutionItems.All(x => x.Id != controller.UserEquipEvolutionItem.EvolutionItemMaster.Id)) {
            // Reached when five distinct Ids are already selected and the new one is not among
            // them, so a sixth Id is refused.
            return false;
        }

        // リストに含まれている同じIdに対する数がMaxに達していれば追加しない
        var selectedEvolutionItem =
            selectedEvolutionItems.FirstOrDefault(x => x.Id == controller.UserEquipEvolutionItem.EvolutionItemMaster.Id);
        // With nine entries of this Id already selected, a tenth is refused.
        if (selectedEvolutionItem != null &&
            MaxSelectItemEachCount <= selectedEvolutionItem.ItemCount) {
            return false;
        }

        // 選択リストに追加（表示の変更はSelectedEvolutionItems.ObserveAddで実行）
        SelectedEvolutionItems.Add(controller);

        // リストの表示変更
        DisplaySelectList();

        // The add notification runs synchronously inside SelectedEvolutionItems.Add, so the icons
        // are already recounted when this returns.
        return true;
    }

    /// <summary>
    /// 進化素材の追加取り消し
    /// </summary>
    public bool Remove(int id) {
        // リストの末尾から同じIdの要素を選択
        var removeController = SelectedEvolutionItems.Last(x => x.UserEquipEvolutionItem.EvolutionItemMaster.Id == id);

        // 選択リストから削除（表示の変更はSelectedEvolutionItems.ObserveRemoveで実行）
        SelectedEvolutionItems.Remove(removeController);
        
        // リストの表示変更
        DisplaySelectList();

        // Reports success whenever it gets here; if no entry has the Id, Last throws before the
        // collection is touched.
        return true;
    }

    /// <summary>
    /// 選択リストの表示を行う
    /// </summary>
    private void DisplaySelectList() {
        // 一度すべてを中央リストの要素から削除
        EvolutionItemPrefabControllers.ForEach(x => x.SetSelected(null, 0));

        // 中央のリストの情報を取得し並び替えをして表示
        var selectedEvolutionItems =
            SelectedEvolutionItems.Select(x => new { x.UserEquipEvolutionItem, ItemCount = 1 })
                                  .GroupBy(x => x.UserEquipEvolutionItem)
                                  .Select(x => new { UserEquipEvolutionItem = x.Key, ItemCount = x.Count() })
                                  .OrderBy(x => x.UserEquipEvolutionItem.EvolutionItemMaster.Category)
                                  .ThenBy(x => x.UserEquipEvolutionItem.EvolutionItemMaster.Level)
                                  .ToArray();
        // Slots are filled in Category then Level order; grouping is by the UserEquipEvolutionItem
        // object, and its entry count becomes the shown number.
        var index = 0;
        foreach (var data in selectedEvolutionItems) {
            // Indexing assumes the slot array has at least one slot per group.
            EvolutionItemPrefabControllers[index++].SetSelected(data.UserEquipEvolutionItem, data.ItemCount, true);
        }
    }

    /// <summary>
    /// 選択リストに変更があったときに行われる処理
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="type"></param>
    private void SelectedEvolutionItemsValueChanged(EvolutionItemPrefabController controller, ValueChangedType type) {
        // 変更があった数の情報を処理し反映
        var addedId = controller.UserEquipEvolutionItem.EvolutionItemMaster.Id;
        // Every registered icon is refreshed, not only the changed one, so icons sharing the Id
        // stay consistent.
        _evolutionItemPrefabControllers.ForEach(x => {
            var itemId = x.UserEquipEvolutionItem.EvolutionItemMaster.Id;
            // Example: an icon of the changed Id showing 3 goes to 2 on Add and to 4 on Remove,
            // while icons of other Ids keep their count.
            var itemCount = 
                // 値が変更され無かった要素数の計算結果
                itemId != addedId ? x.CurrentCount :
                // 値が追加されたとき取得した要素数
                (type == ValueChangedType.Add ? x.CurrentCount - 1 :
                 // 値が削除されたとき取得した要素数
                 x.CurrentCount + 1);
            // Runs after the collection changed, so it includes the entry just added or leaves out
            // the one just removed.
            var count =
                SelectedEvolutionItems.Count(item => item.UserEquipEvolutionItem.EvolutionItemMaster.Id == itemId);
            // The icon stays active only while units remain and fewer than nine of its Id are
            // selected; with 0 left or nine chosen it is dimmed.
            x.UpdateDisplay(itemCount, itemCount != 0 && count < MaxSelectItemEachCount);
        });
    }

    /// <summary>
    /// 選択状態のリセット
    /// </summary>
    public void Reset() {
        // 中央のリストにあるすべての要素数を増やす
        SelectedEvolutionItems.ForEach(x => {
            // One unit goes back per entry, so an icon selected three times regains 3; Clear below
            // raises a reset, not per-item remove notifications, so the remove handler does not
            // add them back a second time.
            var addedCount = x.CurrentCount + 1;
            x.UpdateDisplay(addedCount, true);
        });

        // 中央のリストをクリアしてリストを表示しなおす
        SelectedEvolutionItems.Clear();
        // With the selection empty, this redraw leaves every slot cleared.
        DisplaySelectList();
    }

    /// <summary>
    /// リストに追加
    /// </summary>
    /// <param name="controller"></param>
    public void AddList(EvolutionItemPrefabController controller) {
        // Only icons registered here are recounted by SelectedEvolutionItemsValueChanged.
        _evolutionItemPrefabControllers.Add(controller);
    }
}
