/*
 * Tracks which stat-boosting item icons the player has picked, capped at five distinct item ids
 * and 999 picks per id, and shows the picks in a fixed array of slot icons sorted by category then
 * level. AddList sorts icons into four per-category lists. Add and Remove change the reactive
 * SelectedPlusItems collection, and the subscriptions made in Start then recompute the remaining
 * count and selectability of every icon in the touched category. InitByBaseCharacter sets the
 * starting selectability from the base character's current bonus against its maximum. Reset hands
 * every pick back to its icon.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Item;
using UniRx;
using UnityEngine;

public class PlusItemSelectListManager : SingletonMonoBehaviour<PlusItemSelectListManager>
{
	/// <summary>
	/// Tells SelectedPlusItemsValueChanged whether the changed icon's own count drops by one (a
	/// pick) or rises by one (a return).
	/// </summary>
	private enum ValueChangedType
	{
		Add,
		Remove
	}

	/// <summary>
	/// Slot icons that show the selection; DisplaySelectList fills them from index 0, one per
	/// distinct UserEquipPlusItem picked, so it must have at least that many entries.
	/// </summary>
	public PlusItemIconPrefabController[] PlusItemIconPrefabControllers;

	/// <summary>
	/// Filled only by AddList; only icons registered in these four lists get their count and
	/// selectability refreshed.
	/// </summary>
	private readonly System.Collections.Generic.List<PlusItemIconPrefabController> _hpPlusItemIconPrefabControllers = new System.Collections.Generic.List<PlusItemIconPrefabController>();

	private readonly System.Collections.Generic.List<PlusItemIconPrefabController> _attackPlusItemIconPrefabControllers = new System.Collections.Generic.List<PlusItemIconPrefabController>();

	private readonly System.Collections.Generic.List<PlusItemIconPrefabController> _defensePlusItemIconPrefabControllers = new System.Collections.Generic.List<PlusItemIconPrefabController>();

	private readonly System.Collections.Generic.List<PlusItemIconPrefabController> _skillPlusItemIconPrefabControllers = new System.Collections.Generic.List<PlusItemIconPrefabController>();

	/// <summary>
	/// Holds one entry per pick, so a controller picked three times appears three times.
	/// </summary>
	public ReactiveCollection<PlusItemIconPrefabController> SelectedPlusItems { get; private set; }

	public int MaxSelectItemCount => 5;

	public int MaxSelectItemEachCount => 999;

	private void Awake()
	{
		// Created here so it exists before Start subscribes to it.
		SelectedPlusItems = new ReactiveCollection<PlusItemIconPrefabController>();
		base.Awake();
	}

	private void Start()
	{
		// Each add or remove refreshes the counts and selectability of the icons of its category.
		SelectedPlusItems.ObserveAdd().Subscribe(x => SelectedPlusItemsValueChanged(x.Value, ValueChangedType.Add)).AddTo(this);
		SelectedPlusItems.ObserveRemove().Subscribe(x => SelectedPlusItemsValueChanged(x.Value, ValueChangedType.Remove)).AddTo(this);
	}

	public bool Add(PlusItemIconPrefabController controller)
	{
		// Collapses the picks to one row per item id with the number of picks, e.g. picks A, A, B
		// give {A, 2} and {B, 1}.
		var plusItemCounts = (from x in SelectedPlusItems
		select new
		{
			Id = x.UserEquipPlusItem.PlusItemMaster.Id,
			Count = x.UserEquipPlusItem.ItemCount
		} into x
		group x by x.Id into x
		select new
		{
			Id = x.Key,
			Count = x.Count()
		}).ToArray();
		// Once five distinct ids are selected, a new id is refused, but another pick of an id
		// already present passes on to the per-id check.
		if (plusItemCounts.Any() && MaxSelectItemCount <= plusItemCounts.Count() && plusItemCounts.All((x) => x.Id != controller.UserEquipPlusItem.PlusItemMaster.Id))
		{
			return false;
		}
		var plusItemCount = plusItemCounts.FirstOrDefault(x => x.Id == controller.UserEquipPlusItem.PlusItemMaster.Id);
		// Refuses the pick when that id already has 999 picks.
		if (plusItemCount != null && MaxSelectItemEachCount <= plusItemCount.Count)
		{
			return false;
		}
		// Raises the add event handled in Start, which refreshes the category's icons before the
		// slots are redrawn.
		SelectedPlusItems.Add(controller);
		DisplaySelectList();
		return true;
	}

	public bool Remove(int id)
	{
		// Removes the most recent pick of that id; Last throws InvalidOperationException when no
		// pick has it.
		var item = SelectedPlusItems.Last(x => x.UserEquipPlusItem.PlusItemMaster.Id == id);
		SelectedPlusItems.Remove(item);
		DisplaySelectList();
		return true;
	}

	private void DisplaySelectList()
	{
		// Clears every slot first so slots past the new distinct count drop their old item.
		PlusItemIconPrefabControllers.ForEach(x => x.SetSelected(null, 0, false));
		// Counts picks per UserEquipPlusItem and orders by category then level, e.g. picks X, Y, X
		// with X the lower level in one category give slot 0 X×2 and slot 1 Y×1.
		var results = (from x in (from x in SelectedPlusItems
		select new
		{
			UserEquipPlusItem = x.UserEquipPlusItem,
			ItemCount = 1
		} into x
		group x by x.UserEquipPlusItem).Select(x => new
		{
			UserEquipPlusItem = x.Key,
			ItemCount = x.Count()
		})
		orderby x.UserEquipPlusItem.PlusItemMaster.Category, x.UserEquipPlusItem.PlusItemMaster.Level
		select x).ToArray();
		var index = 0;
		foreach (var item in results)
		{
			PlusItemIconPrefabControllers[index++].SetSelected(item.UserEquipPlusItem, item.ItemCount, true);
		}
	}

	private void SelectedPlusItemsValueChanged(PlusItemIconPrefabController controller, ValueChangedType type)
	{
		// Holds the id of the changed item for removals too, not only additions.
		var addedId = controller.UserEquipPlusItem.PlusItemMaster.Id;
		var category = controller.UserEquipPlusItem.PlusItemMaster.Category;
		// Unity's bool conversion on the instance is false when it is missing or destroyed; with
		// no fixed base character nothing is refreshed.
		if (SingletonMonoBehaviour<CharacterIconManager>.Instance && SingletonMonoBehaviour<CharacterIconManager>.Instance.IsFixedBaseCharacter.Value)
		{
			var baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
			var baseCharacterMaster = baseCharacter.CharacterMasterDto;
			// Sums PlusNum over all picks per category, e.g. two HP picks of PlusNum 3 give Total
			// 6.
			var categoryCounts = SelectedPlusItems.GroupBy(x => x.UserEquipPlusItem.PlusItemMaster.Category)
				.Select(x => new { Category = x.Key, Total = x.Sum(y => y.UserEquipPlusItem.PlusItemMaster.PlusNum) }).ToArray();
			switch (category)
			{
				case PlusItemCategory.Hpプラス:
					var plusHp = categoryCounts.FirstOrDefault(x => x.Category == PlusItemCategory.Hpプラス)?.Total ?? 0;
					_hpPlusItemIconPrefabControllers.ForEach(x =>
					{
						var plusItemId = x.UserEquipPlusItem.PlusItemMaster.Id;
						// Only the changed id has its count shifted from CurrentCount, minus one
						// on a pick and plus one on a return; other icons keep theirs.
						var count = plusItemId != addedId ? x.CurrentCount : ((type == ValueChangedType.Add) ? x.CurrentCount - 1 : x.CurrentCount + 1);
						var selectCount = SelectedPlusItems.Count(item => item.UserEquipPlusItem.PlusItemMaster.Id == plusItemId);
						// Selectable only while the base bonus plus the selected bonus stays below
						// the maximum, stock remains and the id is under 999 picks, e.g.
						// PlusHitPoint 10 + 6 < MaxPlusHp 20 stays selectable.
						x.UpdateDisplay(count, (baseCharacter.PlusHitPoint + plusHp < baseCharacterMaster.MaxPlusHp) && count != 0 && selectCount < MaxSelectItemEachCount);
					});
					break;
				case PlusItemCategory.Atkプラス:
					var plusAttack = categoryCounts.FirstOrDefault(x => x.Category == PlusItemCategory.Atkプラス)?.Total ?? 0;
					_attackPlusItemIconPrefabControllers.ForEach(x =>
					{
						var plusItemId = x.UserEquipPlusItem.PlusItemMaster.Id;
						var count = plusItemId != addedId ? x.CurrentCount : ((type == ValueChangedType.Add) ? x.CurrentCount - 1 : x.CurrentCount + 1);
						var selectCount = SelectedPlusItems.Count(item => item.UserEquipPlusItem.PlusItemMaster.Id == plusItemId);
						x.UpdateDisplay(count, (baseCharacter.PlusAttack + plusAttack < baseCharacterMaster.MaxPlusAttack) && count != 0 && selectCount < MaxSelectItemEachCount);
					});
					break;
				case PlusItemCategory.Defプラス:
					var plusDefense = categoryCounts.FirstOrDefault(x => x.Category == PlusItemCategory.Defプラス)?.Total ?? 0;
					_defensePlusItemIconPrefabControllers.ForEach(x =>
					{
						var plusItemId = x.UserEquipPlusItem.PlusItemMaster.Id;
						var count = plusItemId != addedId ? x.CurrentCount : ((type == ValueChangedType.Add) ? x.CurrentCount - 1 : x.CurrentCount + 1);
						var selectCount = SelectedPlusItems.Count(item => item.UserEquipPlusItem.PlusItemMaster.Id == plusItemId);
						x.UpdateDisplay(count, (baseCharacter.PlusDefense + plusDefense < baseCharacterMaster.MaxPlusDefense) && count != 0 && selectCount < MaxSelectItemEachCount);
					});
					break;
				case PlusItemCategory.Skillプラス:
					var plusSkill = categoryCounts.FirstOrDefault(x => x.Category == PlusItemCategory.Skillプラス)?.Total ?? 0;
					_skillPlusItemIconPrefabControllers.ForEach(x =>
					{
						var plusItemId = x.UserEquipPlusItem.PlusItemMaster.Id;
						var count = plusItemId != addedId ? x.CurrentCount : ((type == ValueChangedType.Add) ? x.CurrentCount - 1 : x.CurrentCount + 1);
						var selectCount = SelectedPlusItems.Count(item => item.UserEquipPlusItem.PlusItemMaster.Id == plusItemId);
						// The skill category adds the selected levels to the current skill level
						// and compares against the skill's maximum level.
						x.UpdateDisplay(count, (baseCharacter.SkillLevel + plusSkill < baseCharacterMaster.SkillMasterDto.MaxLevel) && count != 0 && selectCount < MaxSelectItemEachCount);
					});
					break;
			}
		}
	}

	public void Reset()
	{
		// Returns one unit per entry, so an icon picked three times gets +3, and marks it
		// selectable without re-checking the bonus caps.
		SelectedPlusItems.ForEach(x => x.UpdateDisplay(x.CurrentCount + 1, true));
		// UniRx's Clear raises a reset event, not remove events, so the Start handlers do not run;
		// that is why counts are restored by hand above.
		SelectedPlusItems.Clear();
		DisplaySelectList();
	}

	public void InitByBaseCharacter()
	{
		// Needs CharacterIconManager and its base character to exist.
		var baseCharacter = SingletonMonoBehaviour<CharacterIconManager>.Instance.BaseCharacter.Value;
		var baseCharacterMaster = baseCharacter.CharacterMasterDto;
		_hpPlusItemIconPrefabControllers
			.Concat(_attackPlusItemIconPrefabControllers)
			.Concat(_defensePlusItemIconPrefabControllers)
			.Concat(_skillPlusItemIconPrefabControllers)
			.ForEach(x =>
			{
				var has = 0;
				var max = 0;
				switch (x.UserEquipPlusItem.PlusItemMaster.Category)
				{
					case PlusItemCategory.Hpプラス:
						has = baseCharacter.PlusHitPoint;
						max = baseCharacterMaster.MaxPlusHp;
						break;
					case PlusItemCategory.Atkプラス:
						has = baseCharacter.PlusAttack;
						max = baseCharacterMaster.MaxPlusAttack;
						break;
					case PlusItemCategory.Defプラス:
						has = baseCharacter.PlusDefense;
						max = baseCharacterMaster.MaxPlusDefense;
						break;
					case PlusItemCategory.Skillプラス:
						has = baseCharacter.SkillLevel;
						// With no skill master the maximum is 0, so skill icons stay unselectable
						// for any non-negative level.
						max = baseCharacterMaster.SkillMasterDto?.MaxLevel ?? 0;
						break;
				}

				// Keeps the count and only sets selectability from the base character's bonus,
				// ignoring any current picks.
				x.UpdateDisplay(x.CurrentCount, has < max && x.CurrentCount != 0);
			});
	}

	/// <summary>
	/// Icons of any other category go into no list and are never refreshed.
	/// </summary>
	public void AddList(PlusItemIconPrefabController controller)
	{
		var item = controller.UserEquipPlusItem.PlusItemMaster;
		switch (item.Category)
		{
			case PlusItemCategory.Hpプラス:
				_hpPlusItemIconPrefabControllers.Add(controller);
				break;
			case PlusItemCategory.Atkプラス:
				_attackPlusItemIconPrefabControllers.Add(controller);
				break;
			case PlusItemCategory.Defプラス:
				_defensePlusItemIconPrefabControllers.Add(controller);
				break;
			case PlusItemCategory.Skillプラス:
				_skillPlusItemIconPrefabControllers.Add(controller);
				break;
		}
	}

	private void OnSelectedPlusItemAdded(CollectionAddEvent<PlusItemIconPrefabController> added)
	{
		SelectedPlusItemsValueChanged(added.Value, ValueChangedType.Add);
	}

	private void OnSelectedPlusItemRemoved(CollectionRemoveEvent<PlusItemIconPrefabController> removed)
	{
		SelectedPlusItemsValueChanged(removed.Value, ValueChangedType.Remove);
	}
}
