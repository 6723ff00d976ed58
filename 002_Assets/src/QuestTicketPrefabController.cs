/*
 * Shows one quest ticket as an icon with an owned or selected count, and turns taps into add or
 * remove requests on the QuestTicketSelectListManager singleton. A cell filled by Set is an
 * owned-ticket cell and adds itself to the selection. A cell filled by SetSelected is a
 * selected-list slot and removes one entry of its ticket id. A long press is found by checking a
 * deadline every frame, which sets _doLongTap, and the 0.1 s interval then repeats the add or
 * remove until that flag is cleared. Icons load through asset bundles and are shared across
 * instances by a static sprite cache.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using UnityEngine;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions.UniRx;
using Burst.Shared.Dto.Item;
using Burst.Shared.Dto.User;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public partial class QuestTicketPrefabController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameObject LoadingImages;
    public Button Button;
    public Image Image;
    public Text HasCountText;
    public CanvasGroup CanvasGroup;
    public Text SelectCountText;
    public LayoutElement ImageLayoutElement;
    public LayoutElement HasCountTextLayoutElement;

    /// <summary>
    /// True only after SetSelected. In that mode taps remove an entry instead of adding one.
    /// </summary>
    private bool _isSelectedList;
    
    /// <summary>
    /// Copied from the button-enabled flag, so a display-only cell never starts repeating on a long
    /// press.
    /// </summary>
    private bool _isActiveLongTap;
    
    public UserEquipQuestTicketDto UserEquipQuestTicket { get; private set; }

    public int CurrentCount { get; private set; }
    
    /// <summary>
    /// Created lazily by OnLongPointerDownAsObservable. Awake subscribes to it, so it exists before
    /// OnDestroy completes it.
    /// </summary>
    private Subject<Unit> _onLongPointerDown;
    
    /// <summary>
    /// Real-time moment at which the held pointer counts as a long press. Null when no press is
    /// pending.
    /// </summary>
    private float? _raiseTime;
    
    /// <summary>
    /// While true, the 0.1 s interval repeats the add or remove, and the next click is swallowed
    /// instead of acting.
    /// </summary>
    private bool _doLongTap;
    
    /// <summary>
    /// Pressing sets the deadline ClientConst.LongTapTime seconds ahead. Releasing before it passes
    /// clears it, so no long press fires.
    /// </summary>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => _raiseTime = Time.realtimeSinceStartup + ClientConst.LongTapTime;

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => _raiseTime = null;
    
    /// <summary>
    /// Static, so a sprite loaded by any instance is reused by all the others and stays after this
    /// object is destroyed.
    /// </summary>
    public static readonly Dictionary<int, Sprite> Cached = new Dictionary<int, Sprite>();

    void Awake()
    {
        if (LoadingImages)
        {
            LoadingImages.SetActive(false);
        }

        // A tap adds or removes one ticket; holding for 0.5 s repeats that every 0.1 s until the
        // pointer is released or a limit is hit.
        Button.OnClickAsObservable().Subscribe(_ => AddOrRemove(), ResetTapTime).AddTo(this);
        // Every frame, RaiseTap fires the long-press subject once the deadline has passed.
        this.UpdateAsObservable().Subscribe(RaiseTap, RaiseTap).AddTo(this);
        OnLongPointerDownAsObservable().Subscribe(SetDoLongTap, RemoveEquipTickets).AddTo(this);
        // Ticks all the time, but AddOrRemove(Unit) does nothing unless _doLongTap is set.
        Observable.Interval(TimeSpan.FromSeconds(0.1f)).Select(_ => Unit.Default).Subscribe(AddOrRemove, HandleError).AddTo(this);
    }

    /// <summary>
    /// Shows the ticket's image, loaded once per id and kept in Cached.
    /// </summary>
    private void GetImage(int id)
    {
        // A cached sprite is shown at once, without turning on the loading images.
        if (Cached.TryGetValue(id, out var sprite))
        {
            Image.sprite = sprite;
            Image.enabled = true;
            return;
        }

        if (LoadingImages)
        {
            LoadingImages.SetActive(true);
        }
        AssetBundlePath.GetQuestTicketObservable(id)
            .Subscribe(x =>
            {
                // The cache is filled before the Image check, so a load that finishes after the
                // cell is destroyed still serves later cells.
                Cached[id] = x;
                if (LoadingImages)
                {
                    LoadingImages.SetActive(false);
                }
                // Unity's null check: the cell may have been destroyed while the sprite was
                // loading.
                if (!Image) return;
                Image.sprite = x;
                Image.enabled = true;
            }, HandleError)
            .AddTo(this);
    }

    public void Set(int itemId, int count, bool isSelected = false)
    {
        // Builds a minimal DTO holding only the id and the count, which is enough for the icon and
        // the count text.
        var data = new UserEquipQuestTicketDto
        {
            ItemCount = count,
            QuestTicketMaster = new QuestTicketMasterDto
            {
                Id = itemId
            }
        };
        
        if (isSelected)
        {
            SetSelected(data, count);
            return;
        }
        Set(data);
    }

    public void Set(
        UserEquipQuestTicketDto data,
        bool isButtonEnabled = false,
        bool showHasCount = false,
        float size = 160f)
    {
        if (data == null)
        {
            SetNone();
            return;
        }

        UserEquipQuestTicket = data;
        // Long-press repeating follows the button flag.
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

        CurrentCount = data.ItemCount;
        GetImage(UserEquipQuestTicket.QuestTicketMaster.Id);

        // An owned count of zero greys the cell and disables the button.
        UpdateDisplay(CurrentCount, CurrentCount != 0);

        // The chained assignment makes the image a square of the given size and sets the count
        // text's width to match.
        ImageLayoutElement.preferredWidth = ImageLayoutElement.preferredHeight = ImageLayoutElement.preferredWidth = HasCountTextLayoutElement.preferredWidth = size;
    }

    public void SetSelected(UserEquipQuestTicketDto data, int count = 0, bool isButtonEnabled = false)
    {
        if (data == null)
        {
            SetNone();
            return;
        }

        UserEquipQuestTicket = data;
        _isActiveLongTap = isButtonEnabled;

        if (Button != null)
        {
            Button.interactable = isButtonEnabled;
            Button.enabled = isButtonEnabled;
        }

        _isSelectedList = true;
        CurrentCount = count;
        // Shows, for example, "x3" for a count of 3, and is hidden when the count is 0.
        SelectCountText.enabled = CurrentCount != 0;
        SelectCountText.text = $"x{CurrentCount}";
        GetImage(UserEquipQuestTicket.QuestTicketMaster.Id);
        UpdateDisplay(CurrentCount, CurrentCount != 0);
    }

    private void SetNone()
    {
        // Clears the ticket, so a tap on this empty slot finds nothing to remove.
        UserEquipQuestTicket        = null;
        Image.sprite       = null;
        Image.enabled      = false;
        CurrentCount       = 0;
        SelectCountText.enabled = false;
    }

    public void UpdateDisplay(int count, bool isActive)
    {
        if (!isActive && _doLongTap)
        {
            // Turning inactive stops any repeat, for example when the last owned copy has just
            // been added.
            _doLongTap = false;
        }

        Button.enabled = isActive;
        CurrentCount = count;
        if (HasCountText != null)
        {
            // Pads to two digits: 3 shows "x03", 12 shows "x12".
            HasCountText.text = $"x{count:00}";
        }
        
        if (CanvasGroup == null)
        {
            return;
        }
        CanvasGroup.alpha = !isActive ? ClientConst.DisabledAlpha : ClientConst.EnabledAlpha;
    }

    public IObservable<Unit> OnLongPointerDownAsObservable()
    {
        // Creates the subject on first call and returns the same one after that.
        return _onLongPointerDown ?? (_onLongPointerDown = new Subject<Unit>());
    }

    private void OnDestroy()
    {
        _onLongPointerDown.RaiseOnCompletedOnDestroy();
    }

    private void AddOrRemove()
    {
        if (_doLongTap)
        {
            // The click sent on release after a long press only ends the repeat. It does not add
            // or remove one more.
            _doLongTap = false;
            return;
        }
        
        if (_isSelectedList)
        {
            if (UserEquipQuestTicket == null)
            {
                return;
            }
            // Removes the most recently added entry with this id. The manager's remove event then
            // gives the owned cell its count back.
            SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.Remove(UserEquipQuestTicket.QuestTicketMaster.Id);
        }
        else if (0 < CurrentCount)
        {
            // The manager may refuse at its limits. A refused single tap changes nothing here.
            SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.Add(this);
        }
    }

    private void RaiseTap(Unit _)
    {
        if (_raiseTime is { } t && t <= Time.realtimeSinceStartup)
        {
            // Fires once per press, because the deadline is cleared right after.
            _onLongPointerDown?.OnNext(Unit.Default);
            _raiseTime = null;
        }
    }

    private void ResetTapTime(System.Exception ex)
    {
        // An error on the click stream drops any pending long press.
        _raiseTime = null;
    }

    private void SetDoLongTap(Unit _)
    {
        if (!_isActiveLongTap)
        {
            // Cells shown only for display ignore long presses.
            return;
        }
        
        _doLongTap = true;
    }

    /// <summary>
    /// Error callback that does nothing.
    /// </summary>
    private static void RemoveEquipTickets(System.Exception ex)
    {
    }

    private void AddOrRemove(Unit _)
    {
        if (!_doLongTap)
        {
            // Runs every 0.1 s and acts only during a long press.
            return;
        }

        if (_isSelectedList)
        {
            if (UserEquipQuestTicket == null)
            {
                return;
            }
            SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.Remove(UserEquipQuestTicket.QuestTicketMaster.Id);
        }
        else
        {
            var success = false;
            // UpdateDisplay clears Button.enabled once the owned count reaches zero or the per-id
            // limit is hit, so repeating stops there.
            if (0 < CurrentCount && Button.enabled)
            {
                success = SingletonMonoBehaviour<QuestTicketSelectListManager>.Instance.Add(this);
            }

            if (!success)
            {
                // A refused add ends the repeat at once instead of retrying every tick.
                _doLongTap = false;
            }
        }
    }

    private static void RaiseTap(System.Exception ex)
    {
    }

    /// <summary>
    /// Error callbacks with empty bodies. An error ends that stream with no other effect.
    /// </summary>
    private static void HandleError(System.Exception ex)
    {
    }
}
