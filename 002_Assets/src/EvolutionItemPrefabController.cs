/*
 * Shows one evolution item cell, either as owned stock (Set) or as a selected entry (SetSelected),
 * and adds it to or removes it from EvolutionItemSelectListManager on tap. Long presses are timed
 * in real time: pointer down sets a deadline, pointer up cancels it, and Update fires the
 * long-press subject once when the deadline passes. OnLongTap marks a long tap in progress,
 * OnLongLongTap then repeats the add or remove while that mark stays set, and OnClick swallows the
 * click that ends the press. UpdateDisplay sets the shown count, the dimming and Button.enabled in
 * both modes.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extensions.UniRx;
using Burst.Shared.Dto.User;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Core;
using Assets.Scripts.Components.Common;
using UnityEngine.SceneManagement;

public partial class EvolutionItemPrefabController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameObject LoadingImages;

    public Button Button;
    public Image Image;
    public Text HasCountText;
    public CanvasGroup CanvasGroup;

    public Text SelectCountText;

    public LayoutElement ImageLayoutElement;
    public LayoutElement HasCountTextLayoutElement;

    bool _isSelectedList;
    bool _isActiveLongTap;

    Subject<Unit> _onLongPointerDown;

    public Burst.Shared.Dto.User.UserEquipEvolutionItemDto UserEquipEvolutionItem { get; private set; }

    public int CurrentCount { get; private set; }

    public static readonly Dictionary<int, Sprite> Cached = new Dictionary<int, Sprite>();
    
    void Awake()
    {
        if (LoadingImages)
        {
            LoadingImages.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a DTO that holds only the count and the master Id, so later code sees no other item
    /// fields.
    /// </summary>
    public void Set(int itemId, int count, bool isSelected = false)
    {
        var data = new UserEquipEvolutionItemDto
        {
            ItemCount = count, 
            EvolutionItemMaster = new Burst.Shared.Dto.Item.EvolutionItemMasterDto
            {
                Id = itemId
            }
        };

        if (isSelected)
        {
            SetSelected(data, count);
        }
        else
        {
            Set(data);
        }
    }

    public void Set(UserEquipEvolutionItemDto data, bool isButtonEnabled = false, bool showHasCount = false, float size = 160f)
    {
        if (data == null)
        {
            SetNone();
            return;
        }

        UserEquipEvolutionItem = data;

        _isActiveLongTap = isButtonEnabled;

        if (Button != null)
        {
            Button.interactable = isButtonEnabled;
            Button.enabled = isButtonEnabled;
        }

        _isSelectedList = false;

        if (HasCountText != null)
        {
            HasCountText.gameObject.SetActive(showHasCount);
        }

        // アイテム数取得
        CurrentCount = data.ItemCount;

        GetImage(UserEquipEvolutionItem.EvolutionItemMaster.Id);

        // UpdateDisplay then sets Button.enabled from the count alone; with isButtonEnabled false
        // and count 3, the button ends up enabled but not interactable.
        UpdateDisplay(CurrentCount, CurrentCount != 0);

        // Image width, image height and count text width all take size; the list passes 140.
        HasCountTextLayoutElement.preferredWidth = ImageLayoutElement.preferredWidth = ImageLayoutElement.preferredHeight = size;
    }

    public void SetSelected(UserEquipEvolutionItemDto data, int count = 0, bool isButtonEnabled = false)
    {
        if (data == null)
        {
            SetNone();
            return;
        }

        UserEquipEvolutionItem = data;

        _isActiveLongTap = isButtonEnabled;

        if (Button != null)
        {
            Button.interactable = isButtonEnabled;
            Button.enabled = isButtonEnabled;
        }

        _isSelectedList = true;

        CurrentCount = count;
        // A zero selection count hides the label, and UpdateDisplay dims the cell.
        SelectCountText.enabled = CurrentCount != 0;
        SelectCountText.text = $"x{CurrentCount}";

        GetImage(UserEquipEvolutionItem.EvolutionItemMaster.Id);

        UpdateDisplay(CurrentCount, CurrentCount != 0);
    }

    void SetNone()
    {
        UserEquipEvolutionItem = null;

        Image.sprite = null;
        Image.enabled = false;

        CurrentCount = 0;
        SelectCountText.enabled = false;
    }

    public void UpdateDisplay(int count, bool isActive)
    {
        // Clearing _doLongTap when the cell goes inactive stops OnLongLongTap repeating and lets
        // the next click through.
        if (!isActive)
        {
            if (_doLongTap)
            {
                _doLongTap = false;
            }
        }
        
        Button.enabled = isActive;

        CurrentCount = count;
        if (HasCountText != null)
        {
            // Count 5 shows as "x05"; three digits print in full.
            HasCountText.text = $"x{count:00}";
        }

        if (CanvasGroup == null)
        {
            return;
        }

        CanvasGroup.alpha = isActive ? 1f : 0.5f;
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        // realtimeSinceStartup keeps the long-press threshold independent of Time.timeScale.
        _raiseTime = Time.realtimeSinceStartup + ClientConst.LongTapTime;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        _raiseTime = null;
    }
    
    public IObservable<Unit> OnLongPointerDownAsObservable()
    {
        // Created on first request; until then Update has no subject to notify.
        return _onLongPointerDown ?? (_onLongPointerDown = new Subject<Unit>());
    }

    void OnDestroy()
    {
        _onLongPointerDown.RaiseOnCompletedOnDestroy();
    }

    float? _raiseTime;
    bool _doLongTap;
    /// <summary>
    /// The click that ends a long press only clears the flag. In the selected list it removes by
    /// master Id; otherwise it adds this cell only while its count is above zero.
    /// </summary>
    void OnClick()
    {
        if (_doLongTap)
        {
            _doLongTap = false;
            return;
        }

        if (_isSelectedList)
        {
            if(UserEquipEvolutionItem == null)
                return;
            
            SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.Remove(UserEquipEvolutionItem.EvolutionItemMaster.Id);
        }
        else
        {
            if (0 >= CurrentCount)
                return;
            
            SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.Add(this);
        }
    }

    void Update()
    {
        if (!_raiseTime.HasValue 
            || !(_raiseTime.Value <= Time.realtimeSinceStartup))
            return;

        // Fires once per press: clearing _raiseTime stops repeats until the next pointer down.
        _onLongPointerDown?.OnNext(Unit.Default);
        _raiseTime = null;
    }
    
    void OnLongTap(Unit _)
    {
        // Long taps count only when the cell was set with isButtonEnabled true.
        if (!_isActiveLongTap)
        {
            return;
        }

        _doLongTap = true;
    }

    void OnLongLongTap(Unit __)
    {
        if (!_doLongTap)
        {
            return;
        }

        if (_isSelectedList)
        {
            if (UserEquipEvolutionItem == null)
                return;
            
            SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.Remove(UserEquipEvolutionItem.EvolutionItemMaster.Id);
        }
        else
        {
            var result = false;
            if (0 < CurrentCount && Button.enabled)
            {
                result = SingletonMonoBehaviour<EvolutionItemSelectListManager>.Instance.Add(this);    
            }
            
            // A failed or skipped add ends the long tap, so repeats stop and the next click is
            // handled normally.
            if (!result)
            {
                _doLongTap = false;
            }
        }
    }
}
