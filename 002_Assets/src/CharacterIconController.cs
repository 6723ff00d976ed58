/*
 * Displays one character as a thumbnail with an element icon and several flag marks, and turns
 * taps into callbacks. Sprites are loaded through AssetCache and kept in the static Cached map by
 * character id, so repeated ids skip loading. Set, SetData and SetNone fill the icon and store the
 * tap and long-tap actions. The Button reports taps to OnClickButton, while the pointer handlers
 * and Update time a press in real time and fire the long-tap action after LongTapSeconds. A long
 * tap marks itself so that the click from the same release is dropped. OnDestroy disposes every
 * subscription added through SetAdditional.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;

/// <summary>
/// キャラクターアイコン。パーティ・クエスト・フレンド・チーム・ガチャの各画面で使う。
/// タップで clicked、長押しで longTap を呼ぶ
/// </summary>
public class CharacterIconController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    /// <summary>
    /// 長押しと見なす秒数
    /// </summary>
    private const float LongTapSeconds = 0.5f;

    /// <summary>
    /// キャラクターIDごとのアイコン画像。シーンを替える時に消す
    /// </summary>
    public static readonly Dictionary<int, Sprite> Cached = new Dictionary<int, Sprite>();

    public Image Thumbnail;
    public ElementIcon ElementIcon;
    public Button Button;
    public CanvasGroup CanvasGroup;
    public Text DescriptionText;
    public Image InPartyIcon;
    public GameObject NewIcon;
    public GameObject SelectIcon;
    public Text SelectNumberText;
    public GameObject EvolutionIcon;
    public GameObject RebirthIcon;

    public UserEquipCharacterDto UserEquipCharacter { get; private set; }

    public bool IsNew { get; private set; }

    private Action _clicked;
    private Action _longTap;
    /// <summary>
    /// Passed along to CharacterIconManager in Add and Remove; it stays UnsetIndex unless a caller
    /// provides an index.
    /// </summary>
    private int _index = CharacterIconManager.UnsetIndex;
    /// <summary>
    /// Kept across Set calls, so re-setting the icon redraws the same party mark; only SetNone and
    /// SetInPartyIcon change it.
    /// </summary>
    private bool _isInParty;
    private bool _showDeckIcon = true;
    /// <summary>
    /// Holds the real time at which the current press began, and is null when no press is being
    /// timed.
    /// </summary>
    private float? _pointerDownTime;
    /// <summary>
    /// Set when a long tap fires, so that the Button click raised by the same release is ignored
    /// once.
    /// </summary>
    private bool _longTapped;
    /// <summary>
    /// Holds subscriptions added through SetAdditional, which are all disposed together in
    /// OnDestroy.
    /// </summary>
    private readonly CompositeDisposable _additional = new CompositeDisposable();

    private void Awake()
    {
        Button.onClick.AddListener(OnClickButton);
    }

    private void OnDestroy()
    {
        _additional.Dispose();
    }

    /// <summary>
    /// 所持キャラクターを表示する。data が null なら空にする
    /// </summary>
    public void Set(UserEquipCharacterDto data, bool showAbilityPower = false, Action clicked = null, Action longTap = null,
        int index = CharacterIconManager.UnsetIndex, bool showDeckIcon = true)
    {
        UserEquipCharacter = data;
        _index = index;
        _showDeckIcon = showDeckIcon;
        // Null data goes through SetNone, which also clears the actions, so clicked and longTap
        // are dropped in this case.
        if (data == null)
        {
            SetNone();
            return;
        }

        ShowCharacter(data.CharacterId, data.CharacterMasterDto.Element);
        SetActions(clicked, longTap);
        IsNew = data.Unread;
        NewIcon.SetActive(IsNew);
        DescriptionText.gameObject.SetActive(showAbilityPower);
        if (showAbilityPower)
        {
            // The description is read once, using the global sort display value at the time Set is
            // called.
            DescriptionText.text = GetDescription(SingletonMonoBehaviour<GlobalObject>.Instance.SortDisplayReactiveProperty.Value);
        }
        // Reapplies the stored party flag, so the new showDeckIcon value takes effect.
        SetInPartyIcon(_isInParty);
    }

    /// <summary>
    /// キャラクターIDだけで表示する（他のプレイヤーのリーダーなど）
    /// </summary>
    public void Set(int characterId, bool showAbilityPower = false, Action clicked = null, Action longTap = null,
        int index = CharacterIconManager.UnsetIndex, bool showDeckIcon = true)
    {
        UserEquipCharacter = null;
        _index = index;
        _showDeckIcon = showDeckIcon;
        // A null element leaves the element icon as it was, which is why SetData sets the element
        // right after this call.
        ShowCharacter(characterId, null);
        SetActions(clicked, longTap);
        IsNew = false;
        NewIcon.SetActive(false);
        DescriptionText.gameObject.SetActive(false);
        SetInPartyIcon(_isInParty);
    }

    /// <summary>
    /// キャラクターIDと属性で表示する。canLongTap の時だけ長押しを受け付ける
    /// </summary>
    public void SetData(int characterId, ElementType element, bool canLongTap = false, Action longTapAction = null)
    {
        // No click action is passed, so the button is interactable only when canLongTap is true
        // and longTapAction is not null.
        Set(characterId, false, null, canLongTap ? longTapAction : null);
        ElementIcon.ChangeElementIcon(element);
    }

    /// <summary>
    /// キャラクターがいない時の表示
    /// </summary>
    public void SetNone()
    {
        UserEquipCharacter = null;
        Thumbnail.sprite = null;
        Thumbnail.enabled = false;
        ElementIcon.ChangeNone();
        SetActions(null, null);
        IsNew = false;
        NewIcon.SetActive(false);
        DescriptionText.gameObject.SetActive(false);
        // Calling it with no number hides the selection mark and clears its text.
        SetSelectIcon();
        SetInPartyIcon(false);
    }

    public void HideNew()
    {
        IsNew = false;
        NewIcon.SetActive(false);
    }

    /// <summary>
    /// 通常のタップ処理: 選択中なら選択を外し、そうでなければ選択する
    /// </summary>
    public void OnClick()
    {
        var manager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
        var baseCharacter = manager.BaseCharacter.Value;
        // The character counts as selected if it is in the manager's selection list or has the
        // same Id as the base character; either case removes it, and otherwise it is added.
        var isSelected = manager.SelectedCharacters.Contains(UserEquipCharacter)
                         || (baseCharacter != null && baseCharacter.Id == UserEquipCharacter.Id);
        if (isSelected)
        {
            manager.Remove(UserEquipCharacter, _index);
        }
        else
        {
            manager.Add(UserEquipCharacter, _index);
        }
    }

    /// <summary>
    /// 選択番号を出す。null なら消す
    /// </summary>
    public void SetSelectIcon(int? number = null)
    {
        SelectIcon.SetActive(number.HasValue);
        SelectNumberText.text = number.HasValue ? number.Value.ToString() : string.Empty;
    }

    public void SetInPartyIcon(bool isInParty)
    {
        _isInParty = isInParty;
        // The flag is stored even when showDeckIcon is false, so a party member's mark stays
        // hidden but comes back under a later Set with showDeckIcon true.
        InPartyIcon.gameObject.SetActive(isInParty && _showDeckIcon);
    }

    /// <summary>
    /// 進化できる印
    /// </summary>
    public void SetEvolution(bool canEvolution)
    {
        EvolutionIcon.SetActive(canEvolution);
    }

    /// <summary>
    /// 進化・転生できる印
    /// </summary>
    public void SetCanEvolutionRebirth(bool canEvolution, bool canRebirth)
    {
        EvolutionIcon.SetActive(canEvolution);
        RebirthIcon.SetActive(canRebirth);
    }

    /// <summary>
    /// false なら半透明にする
    /// </summary>
    public void SetIconAlpha(bool isOpaque)
    {
        CanvasGroup.alpha = isOpaque ? 1f : 0.5f;
    }

    /// <summary>
    /// アイコンが消える時に解除する購読を足す
    /// </summary>
    public void SetAdditional(Func<IDisposable> additional)
    {
        // The factory runs immediately, and the subscription it returns lives until OnDestroy;
        // repeated calls add more subscriptions.
        _additional.Add(additional());
    }

    /// <summary>
    /// 強化合成: 素材選択中は素材にできないキャラ（編成中・ロック中）を半透明にする
    /// </summary>
    public void SetAdditionalForFusion()
    {
        var manager = SingletonMonoBehaviour<CharacterIconManager>.Instance;
        // The alpha set for choosing the base (a fully enhanced character is dimmed) comes back
        // when the base is chosen again.
        var baseChoiceAlpha = CanvasGroup.alpha;
        SetAdditional(() => manager.IsFixedBaseCharacter.Subscribe(isFixed =>
        {
            if (!isFixed)
            {
                CanvasGroup.alpha = baseChoiceAlpha;
                return;
            }
            // An empty icon is never blocked and returns to full alpha; a character that is in the
            // party or locked drops to 0.5.
            var blocked = UserEquipCharacter != null && (_isInParty || UserEquipCharacter.Lock);
            CanvasGroup.alpha = blocked ? 0.5f : 1f;
        }));
    }

    /// <summary>
    /// 表示項目に応じた説明文
    /// </summary>
    public string GetDescription(SortDisplay sortDisplay)
    {
        var data = UserEquipCharacter;
        if (data == null)
        {
            return string.Empty;
        }
        // Any sort display not listed here, including level, falls back to "Lv." plus Level; a
        // rarity of 5, for example, gives "★5".
        switch (sortDisplay)
        {
            case SortDisplay.HP:
                return data.HitPoint.ToString();
            case SortDisplay.攻撃力:
                return data.AttackPower.ToString();
            case SortDisplay.防御力:
                return data.Defense.ToString();
            case SortDisplay.Cost:
                return data.CharacterMasterDto.Cost.ToString();
            case SortDisplay.Luck:
                return data.PlusLuck.ToString();
            case SortDisplay.レア度:
                return "★" + data.CharacterMasterDto.Rarity;
            default:
                return "Lv." + data.Level;
        }
    }

    private void ShowCharacter(int characterId, ElementType? element)
    {
        if (element.HasValue)
        {
            ElementIcon.ChangeElementIcon(element.Value);
        }

        Sprite sprite;
        // On a cache hit the sprite is shown synchronously and no load starts.
        if (Cached.TryGetValue(characterId, out sprite))
        {
            ShowThumbnail(sprite);
            return;
        }

        Thumbnail.enabled = false;
        // Load errors are ignored, so a failed load leaves the thumbnail disabled.
        AssetCache.LoadAsync<Sprite>(CharacterAssetBundle.GetIconAssetBundlePath(characterId))
            .Subscribe(x =>
            {
                // The sprite is cached even when this icon no longer needs it, so the next icon
                // with this id skips loading.
                Cached[characterId] = x;
                // The icon may have been reused for another character while loading.
                if (this == null || (UserEquipCharacter != null && UserEquipCharacter.CharacterId != characterId)) return;
                ShowThumbnail(x);
            }, ex => { });
    }

    private void ShowThumbnail(Sprite sprite)
    {
        Thumbnail.sprite = sprite;
        Thumbnail.enabled = true;
    }

    private void SetActions(Action clicked, Action longTap)
    {
        _clicked = clicked;
        _longTap = longTap;
        // With neither action set, the button cannot be pressed at all.
        Button.interactable = clicked != null || longTap != null;
    }

    private void OnClickButton()
    {
        // A long tap already ran its action; the release that follows is not a tap.
        if (_longTapped)
        {
            _longTapped = false;
            return;
        }
        if (_clicked != null) _clicked();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Uses real time so that timeScale does not affect the press length, and clears any
        // long-tap flag left over from an earlier press.
        _pointerDownTime = Time.realtimeSinceStartup;
        _longTapped = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the press stops the timing, so a press shorter than LongTapSeconds never fires
        // the long tap.
        _pointerDownTime = null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Dragging off the icon cancels the long-tap timing, just as releasing does.
        _pointerDownTime = null;
    }

    private void Update()
    {
        // For a press at 10.0 s, Update returns at 10.3 s and fires at 10.5 s or later.
        if (!_pointerDownTime.HasValue || Time.realtimeSinceStartup - _pointerDownTime.Value < LongTapSeconds) return;
        _pointerDownTime = null;
        // Timing stops even when there is no long-tap action; _longTapped then stays false, so the
        // release still counts as a tap.
        if (_longTap == null) return;
        _longTapped = true;
        _longTap();
    }
}
