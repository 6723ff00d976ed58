/*
 * Sets up the scroll view's content layout for the current sort display and tracks the spawned
 * grouping parents and character icons, so that single icons can be removed later.
 * PrepareScrollView must finish before icons are registered. It resets the index counter and both
 * registries, and it swaps the layout component: a vertical list for grouping displays, a
 * five-column grid otherwise. GetMaxPage stores TrimedCharacters, which GetSelectedCharactersPage
 * reads for non-grouping displays, so GetMaxPage has to run first. The display choice, paging and
 * the selected equip id all come from the GlobalObject singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class CharacterScrollViewPrefabController : MonoBehaviour
{
    /// <summary>
    /// Keyed by the index the caller passes in; DeleteCharacterIcon looks parents up here to
    /// decrement their Count.
    /// </summary>
    private readonly Dictionary<int, CharacterIconGroupingPrefabController> _characterIconParentControllers = new Dictionary<int, CharacterIconGroupingPrefabController>();

    /// <summary>
    /// Maps each icon's key, taken from _indexForGrouping, to the icon object and to the key of its
    /// parent in _characterIconParentControllers.
    /// </summary>
    private readonly Dictionary<int, Tuple<GameObject, int>> _characterIcons = new Dictionary<int, Tuple<GameObject, int>>();

    public Text HeaderText;

    public GameObject ScrollViewContent;

    public GameObject CharacterIconPrefab;

    public GameObject CharacterIconGroupingPrefab;

    private VerticalLayoutGroup _verticalLayoutGroup;

    private GridLayoutGroup _gridLayoutGroup;

    /// <summary>
    /// Next key handed out by AddCharacterIcon; PrepareScrollView resets it to 0.
    /// </summary>
    private int _indexForGrouping;

    public UserEquipCharacterDto[] TrimedCharacters { get; private set; }

    public void SetHeaderText(string text)
    {
        if (HeaderText != null)
        {
            HeaderText.text = text;
        }
    }

    public IEnumerator PrepareScrollView()
    {
        _indexForGrouping = 0;

        _characterIconParentControllers.Clear();

        _characterIcons.Clear();

        if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
        {
            if (_gridLayoutGroup != null)
            {
                // Destroy takes effect at the end of the frame, and Unity's equality reports a
                // destroyed component as null. The loop therefore waits until the component is
                // really gone before the other layout group is added to the same object.
                Destroy(_gridLayoutGroup);

                while (_gridLayoutGroup != null)
                {
                    yield return null;
                }
            }

            _verticalLayoutGroup = ScrollViewContent.GetOrAddComponent<VerticalLayoutGroup>();

            _verticalLayoutGroup.spacing = 40;
            _verticalLayoutGroup.childAlignment = TextAnchor.UpperCenter;
            _verticalLayoutGroup.childForceExpandHeight = _verticalLayoutGroup.childForceExpandWidth = false;
        }
        else
        {
            if (_verticalLayoutGroup != null)
            {
                Destroy(_verticalLayoutGroup);

                while (_verticalLayoutGroup != null)
                {
                    yield return null;
                }
            }

            _gridLayoutGroup = ScrollViewContent.GetOrAddComponent<GridLayoutGroup>();

            _gridLayoutGroup.cellSize = new Vector2(160, 160);
            _gridLayoutGroup.spacing = new Vector2(40, 34);
            _gridLayoutGroup.startCorner = GridLayoutGroup.Corner.UpperLeft;
            _gridLayoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
            _gridLayoutGroup.childAlignment = TextAnchor.UpperLeft;
            _gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            _gridLayoutGroup.constraintCount = 5;
        }
    }

    public CharacterIconGroupingStruct[] GetGroupingDataByCurrentPage(int currentPage, long[] targetIds = null)
    {
        // The スキル display uses skill grouping; every other display, including non-grouping ones,
        // uses passive-skill grouping.
        return SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value != SortDisplay.スキル
            ? SingletonMonoBehaviour<GlobalObject>.Instance.PaginateAndGroupPassiveSkillCharacters(ClientConst.ScrollViewCharacterPageSize, currentPage, targetIds)
            : SingletonMonoBehaviour<GlobalObject>.Instance.PaginateAndGroupSkillCharacters(ClientConst.ScrollViewCharacterPageSize, currentPage, targetIds);
    }

    public void AddCharacterIconParentController(int index, CharacterIconGroupingPrefabController parent)
    {
        // Dictionary.Add throws on a duplicate index, so each parent index can be registered only
        // once per PrepareScrollView.
        _characterIconParentControllers.Add(index, parent);
    }

    public int AddCharacterIcon(GameObject characterIcon, int parentIndex)
    {
        _characterIcons.Add(_indexForGrouping, new Tuple<GameObject, int>(characterIcon, parentIndex));
        // Returns the key just used and then advances it: the first icon after PrepareScrollView
        // gets 0, the next gets 1.
        return _indexForGrouping++;
    }

    public void DeleteCharacterIcon(int index)
    {
        // Unknown or already deleted keys are ignored, so a second delete of the same icon does
        // nothing.
        if (!_characterIcons.ContainsKey(index))
        {
            return;
        }

        var characterIcon = _characterIcons[index];
        var prefab = characterIcon.Item1;
        var parentIndex = characterIcon.Item2;

        // The parent must have been registered under this index; otherwise the lookup throws.
        var parent = _characterIconParentControllers[parentIndex];

        parent.Count.Value--;

        _characterIcons.Remove(index);

        Destroy(prefab);
    }

    public int GetMaxPage(UserEquipCharacterDto[] trimedCharacters = null)
    {
        var extraCount = 0;

        TrimedCharacters = trimedCharacters ?? SingletonMonoBehaviour<GlobalObject>.Instance.TrimedByConditionCharacters;

        // Under the パッシブスキル display, a character with two passive skills takes two entries, so it
        // is counted twice.
        if (SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value == SortDisplay.パッシブスキル)
        {
            extraCount = TrimedCharacters.Count(x => x.CharacterMasterDto.PassiveSkillMasters.Count() == 2);
        }

        var count = TrimedCharacters.Count() + extraCount;

        // Ceiling division: with a page size of 20, 41 entries give 41 / 20 = 2 plus a remainder,
        // so 3 pages; 40 entries give exactly 2.
        return count % ClientConst.ScrollViewCharacterPageSize != 0
            ? count / ClientConst.ScrollViewCharacterPageSize + 1 // 端数あり
            : count / ClientConst.ScrollViewCharacterPageSize; // 端数なし
    }

    public int GetSelectedCharactersPage()
    {
        int indexOfTarget;

        if (ClientConst.GroupingSortDisplays.Contains(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value))
        {
            switch (SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value)
            {
                case SortDisplay.スキル:
                    // The predicate is false for every entry when ContinueFusionEquipId is null,
                    // so nothing matches.
                    indexOfTarget = SingletonMonoBehaviour<GlobalObject>.Instance.GetSortedBySkillCharacters()
                        .IndexOf(x => SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId != null && x.Id == SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId.Value);
                    break;

                case SortDisplay.パッシブスキル:
                    // Passive-skill entries wrap the character, so the id is read from
                    // EquipCharacter.
                    indexOfTarget = SingletonMonoBehaviour<GlobalObject>.Instance.GetSortedByPassiveSkillCharacters()
                        .IndexOf(x => SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId != null && x.EquipCharacter.Id == SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId.Value);
                    break;

                default:
                    // Other grouping displays have no target and fall through to page 1.
                    indexOfTarget = 0;
                    break;
            }
        }
        else
        {
            indexOfTarget = TrimedCharacters
                .IndexOf(x => SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId != null && x.Id == SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId.Value);
        }

        // Pages are 1-based. With a page size of 20, index 45 gives 45 / 20 + 1 = 3 and index 20
        // gives 2, while any index below 20, including a negative one, gives 1.
        return indexOfTarget >= ClientConst.ScrollViewCharacterPageSize
            ? indexOfTarget / ClientConst.ScrollViewCharacterPageSize + 1
            : 1;
    }
}
