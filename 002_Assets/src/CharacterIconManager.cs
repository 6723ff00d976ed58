/*
 * Tracks which characters the player has picked on a character-list screen and shows that choice
 * on the CharacterIconController children under ParentPanel. Add and Remove change either the
 * reactive BaseCharacter or SelectedCharacters, along with the tap-order list
 * SelectedCharacterIndexes. Each then calls SetSelectNum, which walks the icons again and sets the
 * number each one shows. SceneType sets the selection cap and decides whether a tap in PartyFusion
 * or PartyPlus picks the base character. Awake must run before any reactive member is used, and
 * Start subscribes to GlobalObject state to keep the box and sort texts current.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;

public class CharacterIconManager : SingletonMonoBehaviour<CharacterIconManager>
{
    /// <summary>
    /// Passing this to Add or Remove leaves SelectedCharacterIndexes untouched.
    /// </summary>
    public const int UnsetIndex = -1;

    public enum Scene
    {
        PartyCharacterList,
        PartyMemberChange,
        PartyFusion,
        PartyPlus,
        PartySell,
        Timeline,
        Trade,
        CharacterExchange,
        Other // その他
    }

    public GameObject ParentPanel;

    public Text BoxInfoText;
    public Text SortInfoText;
    public Button SortInfoButton;

    public ReactiveProperty<UserEquipCharacterDto> BaseCharacter { get; private set; }

    public ReactiveCollection<UserEquipCharacterDto> SelectedCharacters { get; private set; }

    /// <summary>
    /// ロックの対象の装備キャラ（交換の素材を選択する画面で使用）
    /// </summary>
    public ReactiveCollection<long> LockedEquipCharacterIds { get; private set; }
    
    /// <summary>
    /// While this is false in PartyFusion or PartyPlus, Add and Remove only set or clear
    /// BaseCharacter and never touch SelectedCharacters.
    /// </summary>
    public ReactiveProperty<bool> IsFixedBaseCharacter = new BoolReactiveProperty();

    public ReadOnlyReactiveProperty<int> CharactersCount { get; set; }
    
    /// <summary>
    /// 選択された素材の並び順リストのリスト (どんな順番でプレイヤーが数字をタップしたかを再現するために使う)
    /// </summary>
    public List<int> SelectedCharacterIndexes { get; private set; }
    
    private int _maxSelectItemCount;
    /// <summary>
    /// The stored value is read only in CharacterExchange. For example, with SceneType PartySell
    /// and the setter given 3, the getter still returns 10.
    /// </summary>
    public int MaxSelectItemCount {
        get {
            switch (SceneType) 
            {
                case Scene.PartySell:
                    return 10;
                case Scene.CharacterExchange:
                    return _maxSelectItemCount;
                default:
                    return 5;
            }
        }
        set { this._maxSelectItemCount = value; }
    }

    public Scene SceneType;

    /// <summary>
    /// The reactive members are created here, so they stay null until Awake has run.
    /// </summary>
    void Awake()
    {
        BaseCharacter = new ReactiveProperty<UserEquipCharacterDto>();
        SelectedCharacters = new ReactiveCollection<UserEquipCharacterDto>();
        LockedEquipCharacterIds = new ReactiveCollection<long>();
        CharactersCount = SelectedCharacters.ObserveCountChanged().ToReadOnlyReactiveProperty();
        SelectedCharacterIndexes = new List<int>();

        base.Awake();
    }

    /// <summary>
    /// Label lookups fall back to an empty string for unknown keys. If both the element and
    /// sort-type labels are empty, the filter part reads as none. If only one is found, it is shown
    /// with a trailing space.
    /// </summary>
    private void SetDisplayText()
    {
        if (SortInfoText == null) return;

        var elementName = ClientConst.ElementTypeConditionLabels.GetValueOrDefault(GlobalObject.Instance.ElementTypeConditionReactiveProperty.Value, string.Empty);
        var sortTypeName = ClientConst.SortConditionsLabels.GetValueOrDefault(GlobalObject.Instance.SortConditionReactiveProperty.Value, string.Empty);
        var sortDisplayName = ClientConst.SortDisplayLabels.GetValueOrDefault(GlobalObject.Instance.SortDisplayReactiveProperty.Value, string.Empty);

        var sortDescription = "絞り込み：<color=white>なし</color>";
        if (!string.IsNullOrEmpty(elementName) || !string.IsNullOrEmpty(sortTypeName))
        {
            sortDescription = $"絞り込み：<color=white>{elementName} {sortTypeName}</color>";
        }


        SortInfoText.text = sortDescription + $"　表示項目：<color=white>{sortDisplayName}</color>";
    }
    /// <summary>
    /// Returns true when a base character was set or a character was appended, and false when the
    /// cap is reached. In PartyFusion or PartyPlus with the base not fixed, the argument replaces
    /// the base without any cap check. The append does not check whether the character is already
    /// in the list.
    /// </summary>
    public bool Add(UserEquipCharacterDto userEquipCharacter, int index = UnsetIndex)
    {
        switch (SceneType) {
            case Scene.PartyFusion:
            case Scene.PartyPlus:
                if (!IsFixedBaseCharacter.Value)
                {
                    this.BaseCharacter.Value = userEquipCharacter;
                    this.SetSelectNum();
                    return true;
                }
                break;
        }

        // The cap comes from MaxSelectItemCount. For example, in PartySell with 10 already
        // selected, the call returns false and nothing changes.
        if (this.MaxSelectItemCount <= this.SelectedCharacters.Count)
        {
            return false;
        }

        this.SelectedCharacters.Add(userEquipCharacter);
        // Indexes are recorded only when the caller passes one, so this list can be shorter than
        // SelectedCharacters.
        if (index != UnsetIndex) this.SelectedCharacterIndexes.Add(index);
        this.SetSelectNum();
        return true;

    }

    /// <summary>
    /// In PartyFusion or PartyPlus with the base not fixed, this clears the base whatever character
    /// is passed in.
    /// </summary>
    public bool Remove(UserEquipCharacterDto userEquipCharacter, int index = UnsetIndex)
    {
        switch (SceneType) {
            case Scene.PartyFusion:
            case Scene.PartyPlus:
                if (!IsFixedBaseCharacter.Value)
                {
                    this.BaseCharacter.Value = null;
                    this.SetSelectNum();
                    return true;
                }
                break;
        }

        if (!this.SelectedCharacters.Contains(userEquipCharacter))
        {
            return false;
        }

        this.SelectedCharacters.Remove(userEquipCharacter);
        // List.Remove drops the first entry equal to index, not the entry at that position.
        if (index != UnsetIndex) this.SelectedCharacterIndexes.Remove(index);
        this.SetSelectNum();
        return true;
    }

    /// <summary>
    /// Clears both lists and the base, then unfixes the base before SetSelectNum refreshes the
    /// icons in their unselected state.
    /// </summary>
    public void Reset()
    {
        this.SelectedCharacters.Clear();
        this.SelectedCharacterIndexes.Clear();
        this.BaseCharacter.Value = null;
        UpdateFixBaseCharacter(false);
        this.SetSelectNum();
    }

    public void UpdateFixBaseCharacter(bool isFix)
    {
        IsFixedBaseCharacter.Value = isFix;
    }

    /// <summary>
    /// Picks the icon with the smallest equip id. Min throws when ParentPanel has no icons.
    /// </summary>
    public GameObject FindCharacterSelectedInTutorial()
    {
        var controller = ParentPanel.GetComponentsInChildren<CharacterIconController>();
        var selectedEquipId = controller.Min(x => x.UserEquipCharacter.Id);
        return controller.First(x => x.UserEquipCharacter.Id == selectedEquipId).gameObject;
    }

    /// <summary>
    /// Collects up to five equip ids in child order for icons with rarity of 2 or less that are not
    /// the base and whose InPartyIcon is not active. BaseCharacter.Value must be non-null. The
    /// result lists every icon whose id matches, so icons that repeat an id are all returned.
    /// </summary>
    public GameObject[] FindMaterials()
    {
        var controller = ParentPanel.GetComponentsInChildren<CharacterIconController>();
        var targetEquipIds = controller
            .Where(x => x.UserEquipCharacter.CharacterMasterDto.Rarity <= 2 && x.UserEquipCharacter.Id != BaseCharacter.Value.Id && !x.InPartyIcon.IsActive())
            .Select(x => x.UserEquipCharacter.Id).Take(5).ToArray();
        return controller.Where(x => targetEquipIds.Contains(x.UserEquipCharacter.Id)).Select(x => x.gameObject).ToArray();
    }

    /// <summary>
    /// Picks the icon with the largest equip id. Max throws when there are no icons.
    /// </summary>
    public GameObject FindCharacterSelectedInGacha()
    {
        var controller = ParentPanel.GetComponentsInChildren<CharacterIconController>();
        var selectedEquipId = controller.Max(x => x.UserEquipCharacter.Id);
        return controller.First(x => x.UserEquipCharacter.Id == selectedEquipId).gameObject;
    }

    /// <summary>
    /// When the current display groups icons, the search runs inside each group's
    /// CharacterIconParent. In both branches First throws if no icon has the id.
    /// </summary>
    public CharacterIconController FindByEquipId(long equipId)
    {
        CharacterIconController[] controller;
        if (ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
        {
            var groups = ParentPanel.GetComponentsInChildren<CharacterIconGroupingPrefabController>();
            controller = groups.SelectMany(x =>
            {
                var prefabs = x.CharacterIconParent.GetComponentsInChildren<CharacterIconController>();
                return prefabs;
            }).ToArray();
            return controller.First(x => x.UserEquipCharacter.Id == equipId);
        }
        
        controller = ParentPanel.GetComponentsInChildren<CharacterIconController>();
        return controller.First(x => x.UserEquipCharacter.Id == equipId);
    }

    /// <summary>
    /// Recomputes the mark on every icon from the current state, so callers need no incremental
    /// updates. The base character shows 0, and materials show their one-based position.
    /// </summary>
    private void SetSelectNum()
    {
        var controllers = ParentPanel.GetComponentsInChildren<CharacterIconController>();

        switch (SceneType)
        {
            case Scene.PartyFusion:
            case Scene.PartyPlus:
                if (!IsFixedBaseCharacter.Value)
                {
                    // First clears the mark on every icon not in SelectedCharacters. Then, if a
                    // base exists, it marks that icon with 0.
                    controllers.ForEach(x =>
                    {
                        if (!SelectedCharacters.Select(y => y.Id).Contains(x.UserEquipCharacter.Id))
                        {
                            x.SetSelectIcon();
                        }
                    });

                    if (BaseCharacter.Value == null) return;
                    controllers.ForEach(x =>
                    {
                        if (x.UserEquipCharacter.Id == BaseCharacter.Value.Id)
                        {
                            x.SetSelectIcon(0);
                        }
                    });

                    return;
                }
                break;
        }


        // With nothing selected, every icon is cleared except the base character's, which keeps
        // its mark.
        if (SelectedCharacters.Count == 0)
        {
            controllers.ForEach(x =>
            {
                if (BaseCharacter.Value != null && BaseCharacter.Value.Id == x.UserEquipCharacter.Id) return;

                x.SetSelectIcon();
            });

            return;
        }

        var selectedIds = SelectedCharacters.Select(y => y.Id).ToArray();

        controllers.ForEach(x =>
        {
            if (BaseCharacter.Value != null && BaseCharacter.Value.Id == x.UserEquipCharacter.Id) return;

            if (!selectedIds.Contains(x.UserEquipCharacter.Id)) {
                x.SetSelectIcon();
                return;
            }
            // The number shown is the position in SelectedCharacters plus one. For example, the
            // third entry shows 3, and after the first is removed it shows 2.
            var userEquip = SelectedCharacters.First(z => z.Id == x.UserEquipCharacter.Id);
            var userEquipIndex = SelectedCharacters.IndexOf(userEquip);
            x.SetSelectIcon(userEquipIndex + 1);
        });
    }
    /// <summary>
    /// Both box-text subscriptions write the same string, so a change to either count refreshes it.
    /// AddTo disposes every subscription when this component is destroyed.
    /// </summary>
    private void Start()
    {
        GlobalObject.Instance.UserInfo.ObserveEveryValueChanged(x => x.MaxCharacterCount).Subscribe(_ =>
        {
            if (BoxInfoText == null) return;

            BoxInfoText.text = $"キャラ BOX：<color=white>{GlobalObject.Instance.UserEquipCharacterCount.Value}</color>/{GlobalObject.Instance.UserInfo.MaxCharacterCount}";
        }).AddTo(this);

        GlobalObject.Instance.UserEquipCharacterCount.ObserveEveryValueChanged(x => x.Value).Subscribe(_ =>
        {
            if (BoxInfoText == null) return;

            BoxInfoText.text = $"キャラ BOX：<color=white>{GlobalObject.Instance.UserEquipCharacterCount.Value}</color>/{GlobalObject.Instance.UserInfo.MaxCharacterCount}";
        }).AddTo(this);

        // ソート絞り込み画面を開く
        SortInfoButton.OnClickAsObservable().Subscribe(_ =>
        {
            CharacterIconSortManager.Instance.Create();
            // Registers a close action for the sort screen with GlobalSceneHistory.
            GlobalSceneHistory.AddAction(() => { CharacterIconSortManager.Instance.Close(); });
        }).AddTo(this);

        // A ReactiveProperty pushes its current value on Subscribe, so the sort text is filled as
        // soon as Start runs.
        GlobalObject.Instance.ElementTypeConditionReactiveProperty.Subscribe(param =>
        {
            SetDisplayText();
        }).AddTo(this);

        GlobalObject.Instance.SortConditionReactiveProperty.Subscribe(param =>
        {
            SetDisplayText();
        }).AddTo(this);

        GlobalObject.Instance.SortDisplayReactiveProperty.Subscribe(param =>
        {
            SetDisplayText();
        }).AddTo(this);
    }
}
