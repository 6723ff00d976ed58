/*
 * Runs the plus-enhance screen, in three steps: the player picks a base character, then picks plus
 * items, then confirms before the enhance request is sent. Start wires the reactive sources and
 * buttons, shows the scene and then fetches the owned items. The step the screen is in comes from
 * CharacterIconManager.IsFixedBaseCharacter and the _isConfirm flag, which FixBaseCharacter, Back
 * and Execute move forward and back. Each time an item is added or removed, the fusion totals are
 * updated. A finished enhance reloads the whole scene, and ContinueFusionEquipId in GlobalObject
 * carries the base character across that reload.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Party;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class UIPartyPlusManager
{
    /// <summary>
    /// Runs as a coroutine, so the scene is shown only after Display finishes, and the item list is
    /// requested only after that.
    /// </summary>
    private IEnumerator Start()
    {
        // The EventSystem is looked up by name. If no object has that name, _eventSystem stays
        // unset.
        var eventSystem = GameObject.Find(EventSystem);
        if (eventSystem != null)
        {
            _eventSystem = eventSystem.GetComponent<EventSystem>();
        }

        // One character detail view is made here, hidden, and parented without keeping its world
        // position. It is reused rather than made again for each character.
        var characterDetail = Instantiate(CharacterDetailPrefab);
        characterDetail.SetActive(false);
        characterDetail.transform.SetParent(CharacterDetailParent, false);
        _characterDetailPrefabController = characterDetail.GetComponent<CharacterDetailPrefabController>();

        // Characters in a deck that is in use elsewhere may not be enhanced.
        _raidAttendEquipIds = AttendEquipIds(SingletonMonoBehaviour<GlobalObject>.Instance.UseRaidBattleDeck);
        // Each of these holds null when the player has no deck for that mode.
        _gvgAttendEquipIds = AttendEquipIds(SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck);

        var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
        // While the base is still being chosen, the menu shows the character tapped last.
        iconManager.BaseCharacter.Subscribe(x =>
        {
            // Once the base is fixed, taps no longer change the menu.
            if (iconManager.IsFixedBaseCharacter.Value) return;
            if (x == null) PlusBaseCharacterMenuPrefabController.Reset();
            else PlusBaseCharacterMenuPrefabController.Set(x);
        }).AddTo(this);

        var selectList = SingletonMonoBehaviour<PlusItemSelectListManager>.Instance;
        // Each item change first adjusts the running totals and then refreshes the display, so the
        // shown result always includes the change.
        selectList.SelectedPlusItems.ObserveAdd().Subscribe(x =>
        {
            AddFusionResult(x.Value.UserEquipPlusItem);
            UpdateFusionResult();
        }).AddTo(this);
        selectList.SelectedPlusItems.ObserveRemove().Subscribe(x =>
        {
            RemoveFusionResult(x.Value.UserEquipPlusItem);
            UpdateFusionResult();
        }).AddTo(this);

        // Buttons are wired once here. Back and Execute each act differently depending on the
        // current step.
        BaseCharacterSelectButton.OnClickResistOverlapAction(FixBaseCharacter);
        InformationBackButton.OnClickResistOverlapAction(Back);
        InformationExecuteButton.OnClickResistOverlapAction(Execute);
        FusionEffectPrefabController.Button.OnClickResistOverlapAction(CloseEffect);
        FusionEffectPrefabController.ContinueButton.OnClickResistOverlapAction(ContinuePlus);

        // The page values are set before Display, so the scroll view opens on the page that holds
        // the selected characters.
        UIScrollViewController.MaxPage = CharacterScrollView.GetMaxPage();
        UIScrollViewController.CurrentPage = CharacterScrollView.GetSelectedCharactersPage();
        yield return StartCoroutine(Display());
        yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());

        // "Continue" reopens this scene with the last base character chosen again.
        var continueEquipId = SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId;
        // The value is cleared before it is used, so a later normal visit to the scene does not
        // choose the character again.
        SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId = null;
        // A stored id that no longer matches an owned character gives null, and the screen then
        // starts with nothing chosen.
        var continueCharacter = continueEquipId == null ? null : SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters.FirstOrDefault(x => x.Id == continueEquipId.Value);
        if (continueCharacter != null)
        {
            iconManager.Add(continueCharacter);
        }

        // The item list is requested last, after the scene is visible and any carried-over base
        // has been added.
        RequestApi();
    }

    private static long[] AttendEquipIds(UserDeckDto deck)
    {
        // Returns the equip character ids of the deck's slots. Returns null, not an empty array,
        // when the deck or its details are missing.
        return deck == null || deck.UserDeckDetails == null ? null : deck.UserDeckDetails.Select(x => x.EquipCharacterId).ToArray();
    }

    /// <summary>
    /// 所持プラスアイテムを取得する
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<PartyItemDto>("api/PartyApi/GetItemList")
            .Subscribe(x =>
            {
                _userEquipPlusItemList = x.UserEquipPlusItemList;
                // The list is kept in _userEquipPlusItemList and is also passed to OnSuccess. On
                // failure, ApiUtil.OnFail is given this method so it can send the request again.
                StartCoroutine(OnSuccess(_userEquipPlusItemList));
            }, ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// ベースキャラクターが確定するまで待つ
    /// </summary>
    private IEnumerator DecideBaseCharacter()
    {
        var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;

        // A base carried over by "continue" is fixed at once.
        if (iconManager.BaseCharacter.Value != null)
        {
            FixBaseCharacter();
        }

        // Polls once per frame until FixBaseCharacter, or a button press that leads to it, sets
        // the fixed flag.
        while (!iconManager.IsFixedBaseCharacter.Value)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 選んだベースキャラクターを確定し、アイテム選択に進む
    /// </summary>
    private void FixBaseCharacter()
    {
        var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
        // Does nothing when the base is already fixed or no character is chosen, so a repeated tap
        // cannot run the animations twice.
        if (iconManager.IsFixedBaseCharacter.Value || iconManager.BaseCharacter.Value == null)
        {
            return;
        }

        iconManager.UpdateFixBaseCharacter(true);
        BaseCharacterPrefabController.Set(iconManager.BaseCharacter.Value);
        // SelectMany makes the item list appear only after the material-select animation ends.
        FusionAnimationController.SelectMaterialsAsync(FusionAnimationController.AnimationType.Plus)
            .SelectMany(_ => FusionAnimationController.ShowPlusItemListAsync())
            .Subscribe()
            .AddTo(this);
        // Updating here shows the base character's values before any item is added.
        UpdateFusionResult();
    }

    /// <summary>
    /// 確認中ならアイテム選択へ、アイテム選択中ならベース選択へ戻る
    /// </summary>
    private void Back()
    {
        // The first step back from the confirmation only closes it, and the chosen items stay
        // selected.
        if (_isConfirm)
        {
            _isConfirm = false;
            FusionAnimationController.HideConfirmAsync(FusionAnimationController.AnimationType.Plus).Subscribe().AddTo(this);
            // Back is registered with GlobalSceneHistory again, so the next back action reaches
            // this method and returns to base selection.
            GlobalSceneHistory.AddAction(Back);
            return;
        }

        var iconManager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
        // During base selection there is nothing to undo, so nothing happens.
        if (!iconManager.IsFixedBaseCharacter.Value)
        {
            return;
        }

        // The chosen items are given back and the base is chosen again.
        SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.Reset();
        // The gold cost and the four bonus totals are set back to zero, matching the emptied item
        // selection.
        _useGold = _plusHitPoint = _plusAttack = _plusDefense = _plusSkillLevel = 0;
        iconManager.UpdateFixBaseCharacter(false);
        BaseCharacterPrefabController.Reset();
        FusionAnimationController.HidePlusItemListAsync()
            .SelectMany(_ => FusionAnimationController.SelectBaseAsync(FusionAnimationController.AnimationType.Plus))
            .Subscribe()
            .AddTo(this);
        // While the coroutine waits, Back is not registered, so a back action during base
        // selection does not reach this method.
        StartCoroutine(WaitBaseCharacterAgain());
    }

    private IEnumerator WaitBaseCharacterAgain()
    {
        yield return StartCoroutine(DecideBaseCharacter());
        // Registered again only once a base is fixed. A back action during item selection then
        // returns to base selection.
        GlobalSceneHistory.AddAction(Back);
    }

    /// <summary>
    /// 最初の押下で確認を表示し、確認中の押下で強化する
    /// </summary>
    private void Execute()
    {
        // Without a fixed base or at least one chosen item, the button does nothing.
        if (!SingletonMonoBehaviour<CharacterIconManager>.Instance.IsFixedBaseCharacter.Value
            || SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.SelectedPlusItems.Count == 0)
        {
            return;
        }

        // The first valid press only opens the confirmation. A second press while it is open runs
        // ExecutePlus.
        if (!_isConfirm)
        {
            _isConfirm = true;
            FusionAnimationController.ShowConfirmAsync(FusionAnimationController.AnimationType.Plus).Subscribe().AddTo(this);
            GlobalSceneHistory.AddAction(Back);
            return;
        }

        ExecutePlus();
    }

    private void ExecutePlusRequestApi()
    {
        // On failure, ApiUtil.OnFail gets this method, so a retry sends the same _param again.
        ObservableAPI.PostApiAsync<PartyPlusParameter, PartyFusionResult>("api/PartyApi/Plus", _param)
            .Subscribe(OnSuccessPlus, ex => ApiUtil.OnFail(ex, ExecutePlusRequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// 強化演出を閉じる。所持アイテム数を取り直すため画面を開き直す
    /// </summary>
    private void CloseEffect()
    {
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalHeader = true;
        SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true;
        // Reloading the scene runs Start again, which requests the item counts once more.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyPlusScene");
    }

    /// <summary>
    /// 同じベースキャラクターで続けて強化する
    /// </summary>
    private void ContinuePlus()
    {
        // For example, if _param.EquipId is 42, the reloaded Start finds the owned character with
        // Id 42 and adds it as the base.
        SingletonMonoBehaviour<GlobalObject>.Instance.ContinueFusionEquipId = _param.EquipId;
        CloseEffect();
    }
}
