/*
 * Runs a screen where the player picks an owned character that can evolve or be reborn, confirms
 * the choice, watches an effect, then sees the resulting character. Start builds a hidden detail
 * panel, records which characters sit in the raid, arena and GvG decks, and calls RequestApi. The
 * coroutine OnSuccess(PartyEvolutionRebirthDto) then stores the response, narrows the globally
 * trimmed character list to the target ids, and fills a paged scroll view through Display. Tapping
 * an icon either shows a notice for a character held by a battle deck or records it as
 * _baseEquipCharacter and opens the confirm panel. When OnSuccessEvolution or OnSuccessRebirth
 * receives a result, the old character is replaced by the new one in global state and decks before
 * the effect panel opens, and every move between panels goes through SwitchPanel, which keeps
 * _currentPanel pointing at the panel on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.Events;

public partial class UIPartyEvolutionRebirthManager : SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>
{

    /// <summary>
    /// Response data is appended to this list and the lists below in OnSuccess; nothing in this
    /// class clears them.
    /// </summary>
    public List<UserEquipEvolutionItemDto> UserEquipEvolutionItems = new List<UserEquipEvolutionItemDto>();
    public List<EvolutionCostPriceMasterDto> EvolutionCostPriceMasters = new List<EvolutionCostPriceMasterDto>();
    public List<EvolutionCharacterPriceMasterDto> EvolutionCharacterPriceMasters = new List<EvolutionCharacterPriceMasterDto>();
    public List<RebirthCostPriceMasterDto> RebirthCostPriceMasters = new List<RebirthCostPriceMasterDto>();
    public List<RebirthCharacterPriceMasterDto> RebirthCharacterPriceMasters = new List<RebirthCharacterPriceMasterDto>();

    public List<EvolutionMasterDto> EvolutionMasters = new List<EvolutionMasterDto>();

    public List<RebirthMasterDto> RebirthMasters = new List<RebirthMasterDto>();

    /// <summary>
    /// Equipment character ids named by the response as targets; the visible list is every trimmed
    /// character whose Id appears here, recomputed in OnSuccess and ResetDisplay.
    /// </summary>
    private readonly List<long> _targetEquipIds = new List<long>();

    /// <summary>
    /// Keyed by equipment character id; SetCharacterIcon only checks whether a key is present to
    /// light the evolution and rebirth marks on each icon. OnSuccess replaces both dictionaries
    /// with the response's own instances.
    /// </summary>
    public Dictionary<long, int> CanEvolutionEquipIdAndAfterCharacterIds = new Dictionary<long, int>();
    public Dictionary<long, int> CanRebirthEquipIdAndAfterCharacterIds = new Dictionary<long, int>();

    /// <summary>
    /// Replaced by the response's dictionaries in OnSuccess rather than merged.
    /// </summary>
    public Dictionary<int, CharacterMasterDto> AfterEvolutionCharacterMasters = new Dictionary<int, CharacterMasterDto>();
    public Dictionary<int, CharacterMasterDto> AfterRebirthCharacterMasters = new Dictionary<int, CharacterMasterDto>();

    public GameObject CharacterListPanel;
    public EvolutionRebirthConfirmController ConfirmController;
    public EvolutionRebirthEffectPrefabController EffectController;

    public Transform CharacterDetailParent;
    public GameObject CharacterDetailPrefab;

    /// <summary>
    /// Created once in Start and shared by the CharacterDetail and Result panels.
    /// </summary>
    private CharacterDetailPrefabController _characterDetailPrefabController;

    public CharacterScrollViewPrefabController CharacterScrollView;

    public UIScrollViewController UIScrollViewController;

    public GameObject CharacterIconPrefab;

    /// <summary>
    /// Set when a tapped icon passes the deck checks; the confirm panel, OnSuccess and the effect
    /// panel all read it, so it must be set before any of them runs.
    /// </summary>
    private UserEquipCharacterDto _baseEquipCharacter;
    private UserEquipCharacterDto[] _canEvolutionRebirthCharacters;

    /// <summary>
    /// Maps ConfirmController.CurrentTransformType to the animator trigger fired when the effect
    /// panel finishes opening.
    /// </summary>
    private readonly Dictionary<TransformType, string> _triggers = new Dictionary<TransformType, string>
    {
        { TransformType.Evolution, "Evolution" },
        { TransformType.Rebirth, "Rebirth" }
    };

    /// <summary>
    /// Snapshots of deck member ids taken once in Start; each stays null when its deck is absent,
    /// and the tap handler treats null as "not in that deck".
    /// </summary>
    private long[] _raidAttendEquipIds;
    private long[] _arenaAttendEquipIds;
    private long[] _gvgAttendEquipIds;

    /// <summary>
    /// Every SwitchPanel case passes this as the panel to hide and updates it in its final
    /// callback.
    /// </summary>
    private GameObject _currentPanel;

    private void Start()
    {
        // The list panel counts as current from the start, so the first switch hides it.
        _currentPanel = CharacterListPanel;

        // The detail panel starts inactive and is parented with worldPositionStays false so it
        // takes the parent's local layout.
        var obj = Instantiate(CharacterDetailPrefab);
        obj.SetActive(false);
        obj.transform.SetParent(CharacterDetailParent, false);
        _characterDetailPrefabController = obj.GetComponent<CharacterDetailPrefabController>();

        // Each snapshot is an array of EquipCharacterId values from that deck's details.
        if (GlobalObject.Instance.UseRaidBattleDeck != null) _raidAttendEquipIds = GlobalObject.Instance.UseRaidBattleDeck.UserDeckDetails.Select(x => x.EquipCharacterId).ToArray();

        if (GlobalObject.Instance.UseArenaDeck != null && GlobalObject.Instance.UseArenaDeck.UserDeckDetails != null) _arenaAttendEquipIds = GlobalObject.Instance.UseArenaDeck.UserDeckDetails.Select(x => x.EquipCharacterId).ToArray();

        if (GlobalObject.Instance.UseGvGBattleDeck != null) _gvgAttendEquipIds = GlobalObject.Instance.UseGvGBattleDeck.UserDeckDetails.Select(x => x.EquipCharacterId).ToArray();

        // The API call comes last so the panel and the deck snapshots exist before any icon is
        // built.
        RequestApi();
    }

    /// <summary>
    /// Handles the loaded screen data: stores it, builds the filtered list, resets paging to page
    /// 1, and draws the list before the scene is revealed.
    /// </summary>
    IEnumerator OnSuccess(PartyEvolutionRebirthDto result)
    {
        UserEquipEvolutionItems.AddRange(result.UserEquipEvolutionItems);
        EvolutionMasters.AddRange(result.EvolutionMasters);
        RebirthMasters.AddRange(result.RebirthMasters);
        EvolutionCostPriceMasters.AddRange(result.EvolutionCostPriceMasters);
        EvolutionCharacterPriceMasters.AddRange(result.EvolutionCharacterPriceMasters);
        RebirthCostPriceMasters.AddRange(result.RebirthCostPriceMasters);
        RebirthCharacterPriceMasters.AddRange(result.RebirthCharacterPriceMasters);
        _targetEquipIds.AddRange(result.TargetEquipIds);
        CanEvolutionEquipIdAndAfterCharacterIds = result.CanEvolutionEquipIdAndAfterCharacterIds;
        CanRebirthEquipIdAndAfterCharacterIds = result.CanRebirthEquipIdAndAfterCharacterIds;
        AfterEvolutionCharacterMasters = result.AfterEvolutionCharacterMasters;
        AfterRebirthCharacterMasters = result.AfterRebirthCharacterMasters;

        var headerText = string.Format("<color={0}>▼ 成長させたいキャラクターを選んでください。 ▼</color>", "#FFDC00");
        CharacterScrollView.SetHeaderText(headerText);

        // A character is listed only when it is in the globally trimmed list and its Id is among
        // the target ids.
        _canEvolutionRebirthCharacters = GlobalObject.Instance.TrimedByConditionCharacters.Where(x => _targetEquipIds.Contains(x.Id)).ToArray();

        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage(_canEvolutionRebirthCharacters);
        UIScrollViewController.CurrentPage = 1;

        // Display finishes before ShowScene runs, so the scene appears with the icons already
        // built.
        yield return StartCoroutine(Display());

        yield return StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
    }

    /// <summary>
    /// Item callback for the flat, non-grouped layout; the scroll view supplies the index.
    /// </summary>
    private void SetDataToScrollView(GameObject targetObj, UserEquipCharacterDto data, int index)
    {
        SetCharacterIcon(targetObj, data, index);
    }

    /// <summary>
    /// Item callback for the grouped layout: each group prefab gets its own icons, and the index
    /// that AddCharacterIcon returns is handed to SetCharacterIcon.
    /// </summary>
    private void SetDataToScrollViewGrouping(GameObject targetObj, CharacterIconGroupingStruct data, int parentIndex)
    {
        var characterIconParentController = targetObj.GetComponent<CharacterIconGroupingPrefabController>();
        characterIconParentController.Set(data);
        CharacterScrollView.AddCharacterIconParentController(parentIndex, characterIconParentController);
        foreach (var userEquipCharacter in data.EquipCharacters)
        {
            var characterIcon = Instantiate(CharacterScrollView.CharacterIconPrefab);
            characterIcon.transform.SetParent(characterIconParentController.CharacterIconParent, false);
            var index = CharacterScrollView.AddCharacterIcon(characterIcon, parentIndex);
            SetCharacterIcon(characterIcon, userEquipCharacter, index);
        }
    }

    /// <summary>
    /// Builds one icon with two callbacks: the first handles selection for evolution or rebirth,
    /// the second opens the character detail panel.
    /// </summary>
    private void SetCharacterIcon(GameObject characterIcon, UserEquipCharacterDto data, int index = 0)
    {
        var characterIconController = characterIcon.GetComponent<CharacterIconController>();

        // True when any of the user's decks holds this character; the arena deck is checked
        // separately below, and together they drive only the in-party badge, not selection.
        var isDeckAttend = GlobalObject.Instance.UserDecks.Select(x => x.UserDeckDetails.Any(z => z.EquipCharacterId == data.Id)).Any(x => x);

        var isDeckAttendArena = false;

        if (GlobalObject.Instance.UseArenaDeck != null && GlobalObject.Instance.UseArenaDeck.UserDeckDetails != null)
        {
            isDeckAttendArena = GlobalObject.Instance.UseArenaDeck.UserDeckDetails.Any(z => z.EquipCharacterId == data.Id);
        }

        // The selection callback checks the raid, arena and GvG snapshots in that order; the first
        // match shows a notice and nothing else happens.
        characterIconController.Set(data, true, () =>
        {
            if (_raidAttendEquipIds != null && _raidAttendEquipIds.Contains(data.Id))
            {
                var message = string.Join(Environment.NewLine, new[] { "レイドバトルで使用中のため、", "現在は進化を行うことができません。" });
                NoticeManager.Instance.CreateNoticeShort(titleText: "進化できません", detailText: message);
            }
            else if (_arenaAttendEquipIds != null && _arenaAttendEquipIds.Contains(data.Id))
            {
                var message = string.Join(Environment.NewLine, new[] { "アリーナバトルで使用中のため、", "現在は進化を行うことができません。" });
                NoticeManager.Instance.CreateNoticeShort(titleText: "進化できません", detailText: message);
            }
            else if (_gvgAttendEquipIds != null && _gvgAttendEquipIds.Contains(data.Id))
            {
                var message = string.Join(Environment.NewLine, new[] { "聖戦で使用中のため、", "現在は進化を行うことができません。" });
                NoticeManager.Instance.CreateNoticeShort(titleText: "進化できません", detailText: message);
            }
            else
            {
                // Records the chosen character, opens the confirm panel and pushes a back action
                // that disposes the voice and returns to the list.
                _baseEquipCharacter = data;
                SwitchPanel(Panel.Confirm);
                GlobalSceneHistory.AddAction(() =>
                {
                    GlobalObject.Instance.VoiceDisposeAndNew();
                    SwitchPanel(Panel.CharacterList);
                });
            }
        }, () =>
        {
            // The detail callback clears the icon's New marker, and the detail panel's back action
            // returns to the list.
            characterIconController.HideNew();
            SwitchPanel(Panel.CharacterDetail,
                data,
                () =>
                {
                    SwitchPanel(Panel.CharacterList);
                });
        }, index, true);

        var evolution = CanEvolutionEquipIdAndAfterCharacterIds.ContainsKey(data.Id);
        var rebirth = CanRebirthEquipIdAndAfterCharacterIds.ContainsKey(data.Id);
        characterIconController.SetCanEvolutionRebirth(evolution, rebirth);

        characterIconController.SetInPartyIcon((isDeckAttend || isDeckAttendArena));
    }

    /// <summary>
    /// Evolution passes no extra removed ids, so only the base character is removed.
    /// </summary>
    private void OnSuccessEvolution(PartyEvolutionResult result)
    {
        OnSuccess(result.AfterGold, result.AfterEvolutionCharacter);
    }

    /// <summary>
    /// Rebirth also passes RemovedIds, which are deleted from global state alongside the base
    /// character.
    /// </summary>
    private void OnSuccessRebirth(PartyRebirthResult result)
    {
        OnSuccess(result.AfterGold, result.AfterRebirthCharacter, result.RemovedIds);
    }

    /// <summary>
    /// Applies a finished transform to global state in order: gold, removals, addition, leader,
    /// deck links, then the effect panel. Example: base id 100 turning into id 205 removes 100,
    /// adds 205, moves the leader from 100 to 205 if it was 100, and repoints every deck slot
    /// holding 100 to 205.
    /// </summary>
    private void OnSuccess(int afterGold, UserEquipCharacterDto afterEquipCharacter, long[] removedIds = null)
    {
        GlobalObject.Instance.UserInfo.Gold = afterGold;

        var removedEquipCharacterIds = new List<long> { _baseEquipCharacter.Id };

        GlobalObject.Instance.RemoveUserEquipCharacters(removedEquipCharacterIds);

        if (removedIds != null) GlobalObject.Instance.RemoveUserEquipCharacters(removedIds.ToList());

        GlobalObject.Instance.AddUserEquipCharacters(new[] { afterEquipCharacter });

        if (GlobalObject.Instance.UserInfo.LeaderEquipId == _baseEquipCharacter.Id)
        {
            GlobalObject.Instance.UserInfo.LeaderEquipId = afterEquipCharacter.Id;
        }

        // Deck details are collected across all of the user's decks, so every deck that held the
        // old character is updated, not only the battle deck snapshots.
        var attachedUserDeckDetails = GlobalObject.Instance.UserDecks.SelectMany(x => x.UserDeckDetails).Where(x => x.EquipCharacterId == _baseEquipCharacter.Id).ToArray();

        attachedUserDeckDetails.ForEach(x =>
        {
            // Both the id and the held object are replaced so each deck detail agrees with the new
            // character.
            x.EquipCharacterId = afterEquipCharacter.Id;
            x.UserEquipCharacter = afterEquipCharacter;
        });

        // _baseEquipCharacter still refers to the old character here, and the effect panel reads
        // its CharacterId as the "before" side.
        SwitchPanel(Panel.Effect, afterEquipCharacter);
    }

    /// <summary>
    /// Steps back one page and wraps: with MaxPage 3, page 1 goes to 3 and page 3 goes to 2.
    /// </summary>
    private void MoveLeft()
    {
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == 1 ? UIScrollViewController.MaxPage : UIScrollViewController.CurrentPage -= 1;
        ResetDisplay();
    }

    /// <summary>
    /// Steps forward one page and wraps: with MaxPage 3, page 3 goes to 1 and page 1 goes to 2.
    /// </summary>
    private void MoveRight()
    {
        UIScrollViewController.CurrentPage = UIScrollViewController.CurrentPage == UIScrollViewController.MaxPage ? 1 : UIScrollViewController.CurrentPage += 1;
        ResetDisplay();
    }

    /// <summary>
    /// Rebuilds the list from the current global character list; pass bySorted true after a sort
    /// change to return to page 1.
    /// </summary>
    public void ResetDisplay(bool bySorted = false)
    {
        UIScrollViewController.ClearContents();

        // Recomputed from the global list so additions, removals and new sort order show up.
        _canEvolutionRebirthCharacters = GlobalObject.Instance.TrimedByConditionCharacters.Where(x => _targetEquipIds.Contains(x.Id)).ToArray();

        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage(_canEvolutionRebirthCharacters);
        // The current page is kept unless there is only one page, the order changed or the count
        // shrank below it. This stops a stale page number from being shown after the count shrinks.
        UIScrollViewController.CurrentPage = UIScrollViewController.MaxPage == 1 || bySorted || UIScrollViewController.CurrentPage > UIScrollViewController.MaxPage ? 1 : UIScrollViewController.CurrentPage;

        StartCoroutine(Display());
    }

    /// <summary>
    /// Rebuilds the scroll view once PrepareScrollView finishes. A single page uses the plain
    /// Vertical layout with no page callbacks; more pages use VerticalPager wired to MoveLeft and
    /// MoveRight. Grouped data is used when the current sort display is one of
    /// ClientConst.GroupingSortDisplays, otherwise the filtered list is paged 50 at a time.
    /// </summary>
    IEnumerator Display()
    {
        yield return StartCoroutine(CharacterScrollView.PrepareScrollView());

        if (UIScrollViewController.MaxPage <= 1)
        {
            if (ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                // The grouped data is built from the current page and the target ids, not from
                // _canEvolutionRebirthCharacters.
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage, _targetEquipIds.ToArray()),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping, ScrollViewType.Vertical,
                    null,
                    null));
            }
            else
            {
                yield return StartCoroutine(
                    UIScrollViewController.CreateScrollView(
                        _canEvolutionRebirthCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                        CharacterScrollView.CharacterIconPrefab,
                        SetDataToScrollView,
                        ScrollViewType.Vertical,
                        null,
                        null
                    )
                );
            }
        }
        else
        {
            if (ClientConst.GroupingSortDisplays.Contains(GlobalObject.Instance.SortDisplayReactiveProperty.Value))
            {
                yield return StartCoroutine(UIScrollViewController.CreateScrollView(
                    CharacterScrollView.GetGroupingDataByCurrentPage(UIScrollViewController.CurrentPage, _targetEquipIds.ToArray()),
                    CharacterScrollView.CharacterIconGroupingPrefab,
                    SetDataToScrollViewGrouping, ScrollViewType.VerticalPager,
                    MoveLeft,
                    MoveRight));
            }
            else
            {
                yield return StartCoroutine(
                    UIScrollViewController.CreateScrollView(
                        _canEvolutionRebirthCharacters.Paginate(50, UIScrollViewController.CurrentPage),
                        CharacterScrollView.CharacterIconPrefab,
                        SetDataToScrollView,
                        ScrollViewType.VerticalPager,
                        MoveLeft,
                        MoveRight
                    )
                );
            }
        }
    }

    /// <summary>
    /// Public entry points that let other controllers move between panels; each forwards to
    /// SwitchPanel.
    /// </summary>
    public void SwitchToCharacterList()
    {
        SwitchPanel(Panel.CharacterList);
    }

    public void SwitchToCharacterDetail(UserEquipCharacterDto userEquipCharacter, UnityAction backAction)
    {
        SwitchPanel(Panel.CharacterDetail, userEquipCharacter, backAction);
    }

    public void SwitchToConfirm()
    {
        SwitchPanel(Panel.Confirm);
    }

    public void SwitchToResult(UserEquipCharacterDto afterCharacter)
    {
        SwitchPanel(Panel.Result, afterCharacter);
    }

    /// <summary>
    /// Each case hands the global navigator the panel to hide, the panel to show, a title and
    /// callbacks; the final callback in every case records the shown panel as _currentPanel, so a
    /// switch started before the previous one ends still hides the older panel.
    /// </summary>
    private void SwitchPanel(Panel nextPanel, UserEquipCharacterDto userEquipCharacter = null, UnityAction characterDetailBackAction = null)
    {
        switch (nextPanel)
        {
            case Panel.CharacterList:
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                        new[] { _currentPanel },
                        new[] { CharacterListPanel },
                        GlobalNavigatorSettings.Instance.PageTitle,
                        string.Empty,
                        null,
                        () =>
                        {
                            // The list panel shows the global footer again after detail or effect
                            // screens hid it.
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
                        },
                        null,
                        () =>
                        {
                            _currentPanel = CharacterListPanel;
                        }
                    )
                );
                break;
            case Panel.CharacterDetail:
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                        new[] { _currentPanel },
                        new[] { _characterDetailPrefabController.gameObject },
                        "キャラクター詳細",
                        string.Empty,
                        null,
                        () =>
                        {
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                        },
                        () =>
                        {
                            // The detail panel is filled with the given character and the caller's
                            // back action.
                            _characterDetailPrefabController.Set(userEquipCharacter, characterDetailBackAction);
                        },
                        () =>
                        {
                            _currentPanel = _characterDetailPrefabController.gameObject;
                        }
                    )
                );
                break;
            case Panel.Confirm:
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                        new[] { _currentPanel },
                        new[] { ConfirmController.gameObject },
                        GlobalNavigatorSettings.Instance.PageTitle,
                        string.Empty,
                        null,
                        () =>
                        {
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = true;
                        },
                        () =>
                        {
                            // Coming from the detail panel skips re-running ConfirmController.Set,
                            // so the confirm panel keeps what it last showed; otherwise the second
                            // argument tells it whether it was entered from the list.
                            if (_currentPanel == _characterDetailPrefabController.gameObject) return;
                            StartCoroutine(ConfirmController.Set(_baseEquipCharacter, _currentPanel == CharacterListPanel));
                        },
                        () =>
                        {
                            _currentPanel = ConfirmController.gameObject;
                        }
                    )
                );
                break;
            case Panel.Effect:
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                        new[] { _currentPanel },
                        new[] { EffectController.gameObject },
                        string.Empty,
                        string.Empty,
                        null,
                        () =>
                        {
                            GlobalNavigatorSettings.Instance.ShowGlobalHeader = false;
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                        },
                        () =>
                        {
                            // The effect gets the old character's CharacterId, the new character,
                            // and whether this was an evolution or a rebirth.
                            EffectController.Set(_baseEquipCharacter.CharacterId, userEquipCharacter, ConfirmController.CurrentTransformType);
                        },
                        () =>
                        {
                            _currentPanel = EffectController.gameObject;
                            // Only Evolution and Rebirth have entries, so any other type gives a
                            // null trigger name.
                            var trigger = _triggers.GetValueOrDefault(ConfirmController.CurrentTransformType);
                            EffectController.Animator.SetTrigger(trigger);
                        }
                    )
                );
                break;
            case Panel.Result:
                StartCoroutine(GlobalNavigatorController.Instance.SwitchPanel(
                        new[] { _currentPanel },
                        new[] { _characterDetailPrefabController.gameObject },
                        "キャラクター詳細",
                        string.Empty,
                        null,
                        () =>
                        {
                            GlobalNavigatorSettings.Instance.ShowGlobalHeader = true;
                            GlobalNavigatorSettings.Instance.ShowGlobalFooter = false;
                        },
                        () =>
                        {
                            // The result panel's back action reloads the whole scene instead of
                            // returning to the list, so every list and map is loaded fresh; the
                            // third argument is false here while the CharacterDetail case leaves
                            // it at its default.
                            _characterDetailPrefabController.Set(userEquipCharacter, () =>
                            {
                                GlobalNavigatorController.Instance.LoadScene("PartyEvolutionRebirthScene", 0f, null);
                            }, false);
                        },
                        () =>
                        {
                            _currentPanel = _characterDetailPrefabController.gameObject;
                        }
                    )
                );
                break;
        }
    }

    /// <summary>
    /// The panels SwitchPanel can move to; Result reuses the detail panel's object with a back
    /// action that reloads the scene.
    /// </summary>
    private enum Panel
    {
        CharacterList,
        CharacterDetail,
        Confirm,
        Effect,
        Result
    }

}
