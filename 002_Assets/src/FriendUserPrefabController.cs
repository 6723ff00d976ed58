/*
 * Shows one friend record as a reusable list row and lets the user swipe its front panel left to
 * reveal a back panel with the delete and favorite buttons. Set resets any drag or slide state and
 * fills the texts and leader icon from the record, and it is called again each time the row is
 * reused. The drag handlers decide at the start of a drag whether the gesture is vertical.
 * Vertical drags are passed to the parent ScrollRect, and horizontal movement is added up in
 * _deltaX. When the drag ends, a horizontal swipe of more than 100 units starts an eased
 * 0.7-second slide out or back, but only when the status is フレンド.
 */
using System;
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Character;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using Assets.Scripts.UI;
using Burst.Shared.Common;
using Burst.Shared.Dto.Friend;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendUserPrefabController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private const float AnimationTime = 0.7f;
    /// <summary>
    /// Distance in local units between the closed and open positions of the front panel.
    /// </summary>
    private const float SlideValue = 380;

    public Text RankText;
    public Text PlayerNameText;
    public Text CharacterLevelText;
    public Text CharacterNameText;
    public Text CharacterHpText;
    public Text CharacterAttackText;
    public Text CharacterDefenseText;
    public FriendButtonController FriendButtonController;
    public Button DeleteButton;
    public Button FavoriteButton;
    public Transform FrontPanelTransform;
    public GameObject BackPanel;
    public Button Button;
    public Text LastLoginText;
    public Text LuckText;

    public Text ArenaRankText;

    public GameObject DetailTopPanel;
    public GameObject DetailBonusPanel;

    public FriendMultiBonusBarController FriendMultiBonusBarController;
    public GameObject CharacterIconParent;
    public GameObject CharacterIconPrefab;
    private CharacterIconController _characterIconController;

    private ScrollRect _parentScrollRect;
    private FriendUserDto _friendUserDto;
    /// <summary>
    /// Kept so that Set can stop a slide that is still running when the row is rebound to another
    /// record.
    /// </summary>
    private IEnumerator _slideCoroutinue;

    /// <summary>
    /// True when the current drag was judged vertical, which blocks sliding and passes OnDrag
    /// events to the scroll view.
    /// </summary>
    private bool _isScroll;
    /// <summary>
    /// Horizontal movement added up since the last OnBeginDrag; negative values mean a drag to the
    /// left.
    /// </summary>
    private float _deltaX;
    private float _startPositionX;
    private float _endPositionX;
    /// <summary>
    /// True from the start of a slide out until a slide back has finished.
    /// </summary>
    private bool _isSliding;
    private bool _isDrag;

    /// <summary>
    /// Only rows with the フレンド status can be swiped open.
    /// </summary>
    private bool CanSlide
    {
        get { return FriendButtonController.FriendStatus.Value == AppCode.FriendStatus.フレンド; }
    }

    private void Awake()
    {
        // The front panel slides left by SlideValue from where the prefab places it.
        _parentScrollRect = GetComponentInParent<ScrollRect>();
        _startPositionX = FrontPanelTransform.localPosition.x;
        _endPositionX = _startPositionX - SlideValue;

        Button.OnClickResistOverlapAction(OnClickProfile, 0.5f);
        // The delete and favorite actions are handed to FriendButtonController rather than handled
        // here.
        DeleteButton.OnClickResistOverlapAction(FriendButtonController.OnClickDelete, 0.5f);
        FavoriteButton.OnClickResistOverlapAction(FriendButtonController.OnClickFavorite, 0.5f);
    }

    public void Set(FriendUserDto data)
    {
        // Stopping the coroutine prevents an old animation from moving the panel after the row
        // shows a different record.
        if (_slideCoroutinue != null)
        {
            StopCoroutine(_slideCoroutinue);
            _slideCoroutinue = null;
        }

        _isSliding = false;
        _isScroll = false;
        _isDrag = false;

        // The panel always snaps back to the closed position and the back panel is hidden on
        // rebinding.
        FrontPanelTransform.localPosition = new Vector3(_startPositionX, FrontPanelTransform.localPosition.y, FrontPanelTransform.localPosition.z);
        BackPanel.SetActive(false);
        // The name is cleared before the null check, so null data leaves a blank name and the
        // other texts unchanged.
        PlayerNameText.text = string.Empty;
        
        if (data == null) return;

        _friendUserDto = data;

        //Character Instance
        if (_characterIconController == null)
        {
            var go = (GameObject)Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(CharacterIconParent.transform, false);
            _characterIconController = go.GetComponent<CharacterIconController>();
        }

        _characterIconController.Set(data.LeaderCharacter, false, null, OnClickCharacterDetail);

        FriendButtonController.Set(data);

        // A LastLogin equal to this one literal value is wrapped in a yellow color tag; any other
        // value is shown unchanged.
        var lastLogin = _friendUserDto.LastLogin == "ログイン中" ? $"<color=yellow>{_friendUserDto.LastLogin}</color>" : _friendUserDto.LastLogin;
        LastLoginText.text = lastLogin;
        LastLoginText.text = lastLogin;
        RankText.text = data.Rank.ToString();
        PlayerNameText.text = data.NickName;
        // Shows MAX in yellow when the level equals MaxLevel, and the number otherwise.
        CharacterLevelText.text = data.LeaderCharacter.Level == data.LeaderCharacter.MaxLevel ? "<color=yellow>MAX</color>" : data.LeaderCharacter.Level.ToString();
        CharacterNameText.text = data.LeaderCharacter.CharacterMasterDto.Name;
        // The stats shown are the base value plus the bonus; for example, HitPoint 1200 and
        // PlusHitPoint 50 show 1250.
        CharacterHpText.text = (data.LeaderCharacter.HitPoint + data.LeaderCharacter.PlusHitPoint).ToString();
        CharacterAttackText.text = (data.LeaderCharacter.AttackPower + data.LeaderCharacter.PlusAttack).ToString();
        CharacterDefenseText.text = (data.LeaderCharacter.Defense + data.LeaderCharacter.PlusDefense).ToString();
        LuckText.text = CharacterUtil.GetLuckString(data.LeaderCharacter.CharacterMasterDto.Rarity, data.LeaderCharacter.PlusLuck);
        ArenaRankText.text = data.ArenaRankName;

        // The bonus panel and description are shown for friends and hidden for other statuses.
        if (data.FriendStatus == AppCode.FriendStatus.フレンド)
        {
            DetailTopPanel.SetActive(false);
            DetailBonusPanel.SetActive(true);

            FriendMultiBonusBarController.Set(data.FriendMultiBonusCount);

            _characterIconController.DescriptionText.gameObject.SetActive(true);
            _characterIconController.DescriptionText.text = _characterIconController.GetDescription(SortDisplay.Lv);
        }
        else
        {
            DetailTopPanel.SetActive(true);
            DetailBonusPanel.SetActive(false);
            _characterIconController.DescriptionText.gameObject.SetActive(false);
        }
    }

    public void OnClickProfile()
    {
        var find = FindObjectOfType<UIFriendSwitchPanelController>();
        if (find != null)
        {
            find.ShowProfile(_friendUserDto.Uid, _friendUserDto.NickName);
        }
    }

    public void OnClickCharacterDetail()
    {
        var find = FindObjectOfType<UIFriendSwitchPanelController>();
        if (find != null)
        {
            find.ShowCharacterDetail(_friendUserDto.LeaderCharacter);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The button is turned back on, having been disabled in OnBeginDrag so that releasing
        // after a drag does not open the profile.
        Button.enabled = true;
        _isDrag = false;

        if (_parentScrollRect != null)
        {
            // The parent always gets the end of the drag, even though it only got OnDrag events
            // for vertical gestures.
            _parentScrollRect.OnEndDrag(eventData);
        }

        if (!CanSlide)
        {
            return;
        }

        // For example, a left drag adding up to −150 opens a closed row, and a right drag of +120
        // closes an open one; moves of 100 or less in either direction do nothing.
        if (!_isScroll && !_isSliding && _deltaX < -100)
        {
            _slideCoroutinue = SlideCoroutine();
            StartCoroutine(_slideCoroutinue);
        } else if (!_isScroll && _isSliding && _deltaX > 100)
        {
            _slideCoroutinue = SlideReturnCoroutine();
            StartCoroutine(_slideCoroutinue);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Added for every drag, vertical ones included; _isScroll then stops those from causing a
        // slide.
        _deltaX += eventData.delta.x;

        if (_parentScrollRect != null && _isScroll)
        {
            _parentScrollRect.OnDrag(eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The sum is reset even when this call returns early because a drag is already running.
        _deltaX = 0;

        if (_isDrag)
        {
            return;
        }

        Button.enabled = false;

        // Direction is judged only from the first delta; for example, (3, 8) counts as a vertical
        // scroll for the whole drag.
        _isScroll = Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y);
        _isDrag = true;

        if (_parentScrollRect != null)
        {
            _parentScrollRect.OnBeginDrag(eventData);
        }
    }

    private IEnumerator SlideCoroutine()
    {
        _isSliding = true;

        // The back panel appears before the front panel starts moving, so it is revealed as the
        // panel slides.
        BackPanel.SetActive(true);

        var function = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
        var startTime = Time.time;
        var currentTime = Time.time;

        // Time moves on by Time.deltaTime each frame, so the percentage runs from 0 up to just
        // under 1; for example, after 0.35 s it is 0.5.
        while (currentTime < startTime + AnimationTime)
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            var currentValue = function.Calculate(_startPositionX, _endPositionX, percentage);

            FrontPanelTransform.localPosition = new Vector3(currentValue,
                FrontPanelTransform.localPosition.y);
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop ends before reaching 100%, so the panel is set exactly to the end position
        // afterwards.
        FrontPanelTransform.localPosition = new Vector3(_endPositionX,
            FrontPanelTransform.localPosition.y);
    }

    private IEnumerator SlideReturnCoroutine()
    {
        var function = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
        var startTime = Time.time;
        var currentTime = Time.time;

        while (currentTime < startTime + AnimationTime)
        {
            var percentage = (currentTime - startTime) / AnimationTime;
            var currentValue = function.Calculate(_endPositionX, _startPositionX, percentage);

            FrontPanelTransform.localPosition = new Vector3(currentValue,
                FrontPanelTransform.localPosition.y);
            currentTime += Time.deltaTime;
            yield return null;
        }

        FrontPanelTransform.localPosition = new Vector3(_startPositionX,
            FrontPanelTransform.localPosition.y);

        // The flags are cleared and the back panel hidden only after the return animation has
        // finished.
        _isSliding = false;
        _isDrag = false;
        BackPanel.SetActive(false);
    }
}
