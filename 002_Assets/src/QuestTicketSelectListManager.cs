/*
 * Holds the current ticket selection as a reactive list of owned-ticket cells, where a cell
 * appears once for each copy chosen. It allows at most 5 distinct ticket ids and 9 copies of each.
 * Add and Remove change the list, and each change raises an event that adjusts the owned counts on
 * every cell registered through AddList. DisplaySelectList then redraws the fixed selected-list
 * slots. Reset restores the counts and empties the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class QuestTicketSelectListManager : SingletonMonoBehaviour<QuestTicketSelectListManager>
{
    private enum ValueChangedType
    {
        Add,
        Remove
    }
    
    /// <summary>
    /// Slots of the selected list, filled in order from index 0 by DisplaySelectList.
    /// </summary>
    public QuestTicketPrefabController[] QuestTicketPrefabControllers;

    /// <summary>
    /// Owned-ticket cells registered through AddList. These receive count updates on each change,
    /// unlike the slots above.
    /// </summary>
    private readonly List<QuestTicketPrefabController> _questTicketPrefabControllers =
        new List<QuestTicketPrefabController>();

    public ReactiveCollection<QuestTicketPrefabController> SelectedEquipTickets { get; set; }

    public int MaxSelectItemCount => 5;

    public int MaxSelectItemEachCount => 9;

    void Awake()
    {
        // The collection is only created here, so Add and Remove rely on Awake having run.
        SelectedEquipTickets = new ReactiveCollection<QuestTicketPrefabController>();
        SelectedEquipTickets.ObserveAdd().Subscribe(OnSelectedEquipTicketAdded).AddTo(this);
        SelectedEquipTickets.ObserveRemove().Subscribe(OnSelectedEquipTicketRemoved).AddTo(this);

        base.Awake();
    }
    
    /// <summary>
    /// コントローラを追加
    /// </summary>
    public bool Add(QuestTicketPrefabController controller)
    {
        // Counts selected entries per ticket id. For example, cells A, A, B give {A: 2, B: 1}.
        var items = SelectedEquipTickets
            .Select(x => new
            {
                x.UserEquipQuestTicket.QuestTicketMaster.Id,
                x.UserEquipQuestTicket.ItemCount
            })
            .GroupBy(x => x.Id)
            .Select(x => new
            {
                Id = x.Key,
                Count = x.Count(),
            })
            .ToArray();

        // 選択種類数が上限に達していて、違う種類が入ってきた場合は入れられない
        if (items.Any() && MaxSelectItemCount <= items.Count() && items.All(x => x.Id != controller.UserEquipQuestTicket.QuestTicketMaster.Id))
        {
            // With five ids already selected, a sixth id is refused, while another copy of one of
            // those five is still allowed.
            return false;
        }
        
        // 同じIDの最大数に到達している場合は入れられない
        var selected = items.FirstOrDefault(x => x.Id == controller.UserEquipQuestTicket.QuestTicketMaster.Id);
        if (selected != null && MaxSelectItemEachCount <= selected.Count)
        {
            return false;
        }

        // The add event fires inside this call, so owned counts are updated before the slots are
        // redrawn.
        SelectedEquipTickets.Add(controller);
        DisplaySelectList();
        return true;
    }
    
    
    
    /// <summary>
    /// コントローラを削除
    /// </summary>
    public bool Remove(int id)
    {
       // Takes the most recently added entry with that id. Its remove event gives the owned cell
       // one copy back.
       var targetController = SelectedEquipTickets.Last(x => x.UserEquipQuestTicket.QuestTicketMaster.Id == id);
        SelectedEquipTickets.Remove(targetController);
        DisplaySelectList();
        return true;
    }

    private void DisplaySelectList()
    {
        // Empties every slot first, so slots past the last group end up blank.
        QuestTicketPrefabControllers.ForEach(x => x.SetSelected(null));

        // Groups entries by ticket DTO and sorts by category, then type. For example, A twice and
        // B once fill slot 0 with A "x2" and slot 1 with B "x1" when A sorts first.
        var items = SelectedEquipTickets
            .Select(x => new
            {
                UserEquipQuestTicket = x.UserEquipQuestTicket,
                Count = 1
            })
            .GroupBy(x => x.UserEquipQuestTicket)
            .Select(x => new
            {
                UserEquipPlusItem = x.Key,
                ItemCount = x.Count()
            })
            .OrderBy(x => x.UserEquipPlusItem.QuestTicketMaster.Category)
            .ThenBy(x => x.UserEquipPlusItem.QuestTicketMaster.Type)
            .ToArray();
        
        var index = 0;
        foreach (var item in items)
        {
            // Passing true lets each filled slot be tapped or long-pressed to remove copies.
            QuestTicketPrefabControllers[index++].SetSelected(item.UserEquipPlusItem, item.ItemCount, true);
        }
    }

    private void SelectedEquipTicketsValueChanged(QuestTicketPrefabController controller, ValueChangedType type)
    {
        var addedId = controller.UserEquipQuestTicket.QuestTicketMaster.Id;
        
        _questTicketPrefabControllers.ForEach(x =>
        {
            var itemId = x.UserEquipQuestTicket.QuestTicketMaster.Id;
            // Only the changed id moves by one: down on add, up on remove. Cells of other ids keep
            // their count.
            var count = itemId == addedId
                ? type == ValueChangedType.Remove
                    ? x.CurrentCount + 1
                    : x.CurrentCount - 1
                : x.CurrentCount;
            
            // 限界数まで行っているかどうか
            var maxCount = SelectedEquipTickets.Count(item => item.UserEquipQuestTicket.QuestTicketMaster.Id == itemId);

            // Owning 3 and adding the first copy shows 2 and stays active. At the ninth selected
            // copy the cell greys out, even with copies left.
            x.UpdateDisplay(count, count != 0 && maxCount < MaxSelectItemEachCount);
        });
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void Reset()
    {
        SelectedEquipTickets.ForEach(x =>
        {
            // Each entry gives one copy back, so a cell selected three times regains three. Clear
            // reports a reset rather than per-item removals, which is why the counts are restored
            // here first.
            var count = x.CurrentCount + 1;
            x.UpdateDisplay(count, true);
        });
        
        SelectedEquipTickets.Clear();
        DisplaySelectList();
    }
    
    public void AddList(QuestTicketPrefabController controller)
    {
        // A cell's counts track the selection only after it is registered here.
        _questTicketPrefabControllers.Add(controller);
    }

    private void OnSelectedEquipTicketAdded(CollectionAddEvent<QuestTicketPrefabController> added)
    {
        SelectedEquipTicketsValueChanged(added.Value, ValueChangedType.Add);
    }

    private void OnSelectedEquipTicketRemoved(CollectionRemoveEvent<QuestTicketPrefabController> added)
    {
        SelectedEquipTicketsValueChanged(added.Value, ValueChangedType.Remove);
    }
}
