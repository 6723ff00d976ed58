/*
 * Drives one plus-potion icon in one of two modes: in the owned list, Set shows the held count,
 * and in the selection list, SetSelected shows how many are chosen. A tap adds this icon to
 * PlusItemSelectListManager while it still has units, or removes its Id when it sits in the
 * selection list. Holding works through a deadline: a press stores it, RaiseLongPointerDown fires
 * the long-press subject once the deadline passes, BeginLongTap arms _doLongTap, and
 * OnLongPointerDown adds or removes while that flag stays set. UpdateDisplay stores the count and
 * enables or dims the icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions.UniRx;
using Burst.Shared.Dto.User;

/// <summary>
/// プラスポーションアイテムアイコン
/// </summary>
public partial class PlusItemIconPrefabController : MonoBehaviour,
                                            IPointerDownHandler, IPointerUpHandler {

    /// <summary>
    /// キャッシュ png
    /// </summary>
    public static readonly Dictionary<int, Sprite> Cached =  new Dictionary<int, Sprite>();

    /// <summary>
    /// ローディングアニメーションが掛かった画像
    /// </summary>
    public GameObject LoadingImages;

    /// <summary>
    /// 選択ボタン
    /// </summary>
    public Button Button;

    /// <summary>
    /// 画像表示用
    /// </summary>
    public Image Image;

    /// <summary>
    /// アイテム数表示用
    /// </summary>
    public Text HasCountText;

    /// <summary>
    /// 透明度変更用
    /// </summary>
    public CanvasGroup CanvasGroup;

    /// <summary>
    /// 選択個数表示用テキスト
    /// </summary>
    public Text SelectCountText;

    /// <summary>
    /// 進化素材リストに入っているかどうか
    /// </summary>
    private bool _isSelectedList;

    /// <summary>
    /// 長押し中か
    /// </summary>
    private bool _isActiveLongTap;

    /// <summary>
    /// ユーザー所持プラスポーション情報
    /// </summary>
    public UserEquipPlusItemDto UserEquipPlusItem { get; private set; }

    /// <summary>
    /// 長押し通知用
    /// </summary>
    private Subject<Unit> _onLongPointerDown;

    /// <summary>
    /// 演出用時間
    /// </summary>
    private float? _raiseTime;
    
    /// <summary>
    /// 現在のプラスポーションの個数
    /// </summary>
    public int CurrentCount { get; private set; }

    /// <summary>
    /// 長押し演技中かどうか
    /// </summary>
    private bool _doLongTap;

    private void Awake() {
        if (LoadingImages) {
            LoadingImages.SetActive(false);
        }
    }

    /// <summary>
    /// セットする
    /// </summary>
    public void Set(UserEquipPlusItemDto data, bool isButtonEnabled = false, bool showHasCount = false) {
        if (data == null) {
            SetNone();
            return;
        }

        UserEquipPlusItem = data;

        // 選択ボタン無効の場合長押しもしない
        _isActiveLongTap = isButtonEnabled;

        // 選択ボタン無しを指定の場合
        if (Button != null) {
            // The button follows isButtonEnabled here, but UpdateDisplay below sets Button.enabled
            // again from the count.
            Button.interactable = isButtonEnabled;
            Button.enabled = isButtonEnabled;
        }

        // セットするのはすべて素材に追加されてない素材のみだと仮定して処理を行う（リスト内も、追加されてはいるがセットしなおしの可能性もあるため）
        _isSelectedList = false;

        // 所持数のActiveでtrueだったら表示
        if (HasCountText != null) {
            HasCountText.gameObject.SetActive(showHasCount);
        }

        // _isSelectedList was set to false just above, so CurrentCount takes the owned count from
        // data.
        CurrentCount = _isSelectedList ? 1 : data.ItemCount;
        GetImage(UserEquipPlusItem.PlusItemMaster.Id);
        // An item with zero owned units is shown dimmed and its button disabled.
        UpdateDisplay(CurrentCount, CurrentCount != 0);
    }

    /// <summary>
    /// リスト表示用
    /// </summary>
    public void SetSelected(UserEquipPlusItemDto data, int count = 0, bool isButtonEnabled = false) {
        if (data == null) {
            SetNone();
            return;
        }

        UserEquipPlusItem = data;

        // 選択ボタン無効の場合長押しもしない
        _isActiveLongTap = isButtonEnabled;

        // 選択ボタン無しを指定の場合
        if (Button != null) {
            Button.interactable = isButtonEnabled;
            Button.enabled = isButtonEnabled;
        }

        // 選択リストに表示してるか
        _isSelectedList = true;

        // count is the number of selected entries passed in by the list, not the owned count.
        CurrentCount = count;

        SelectCountText.enabled = CurrentCount != 0;
        // For example, count 3 shows "x3"; the text is hidden when count is 0.
        SelectCountText.text = string.Format("x{0}", CurrentCount);

        GetImage(UserEquipPlusItem.PlusItemMaster.Id);
        UpdateDisplay(CurrentCount, CurrentCount != 0);
    }

    /// <summary>
    /// アイテムを表示しない
    /// </summary>
    private void SetNone() {
        // With no item data, a selection-list icon returns early from OnClick and
        // OnLongPointerDown.
        UserEquipPlusItem = null;
        Image.sprite = null;
        Image.enabled = false;
        CurrentCount = 0;
        SelectCountText.enabled = false;
        HasCountText.gameObject.SetActive(false);
    }

    /// <summary>
    /// アイコンの見た目を変更する
    /// </summary>
    public void UpdateDisplay(int count, bool isActive) {
        // Dimming the icon disarms a long tap, so OnLongPointerDown stops acting once the icon
        // becomes inactive.
        if (!isActive && _doLongTap)
            _doLongTap = false;

        CurrentCount = count;
        if (Button != null) Button.enabled = isActive;
        if (HasCountText != null) {
            // Two-digit padding: 7 becomes "x07" and 12 stays "x12".
            HasCountText.text = string.Format("x{0:00}", count);
        }
        // The count and button are updated before this return, so they still change when no
        // CanvasGroup is assigned.
        if (CanvasGroup == null) return;
        CanvasGroup.alpha = isActive ? ClientConst.EnabledAlpha : ClientConst.DisabledAlpha;
    }

    /// <summary>
    /// 長押し通知のイベント取得
    /// </summary>
    /// <returns></returns>
    public IObservable<Unit> OnLongPointerDownAsObservable() {
        // Created on first request, and later callers get the same subject; RaiseLongPointerDown
        // emits nothing until it exists.
        return _onLongPointerDown ?? (_onLongPointerDown = new Subject<Unit>());
    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy() {
        // 監視していたObservableが破棄されたら実行される記述
        _onLongPointerDown.RaiseOnCompletedOnDestroy();
    }

    /// <summary>
    /// 通常クリック
    /// </summary>
    private void OnClick() {
        // A click while a long tap is armed only disarms it and adds or removes nothing.
        if (_doLongTap) {
            _doLongTap = false;
            return;
        }

        // プラスリストにある素材であれば、プラス素材リストから削除する
        if (_isSelectedList) {
            if (UserEquipPlusItem == null) {
                return;
            }

            // A selection-list icon removes by Id, not by reference to itself.
            PlusItemSelectListManager.Instance.Remove(UserEquipPlusItem.PlusItemMaster.Id);
        } else if (0 < CurrentCount) {
            // Only icons with units left can add; the result of Add is not used here.
            SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.Add(this);
        }
    }

    /// <summary>
    /// 押した時
    /// </summary>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        // Sets the long-press deadline: a press at time t counts as long from t plus
        // ClientConst.LongTapTime.
        _raiseTime = Time.realtimeSinceStartup + ClientConst.LongTapTime;
    }

    /// <summary>
    /// 離した時
    /// </summary>
    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        // Releasing before the deadline clears it, so RaiseLongPointerDown never fires for a short
        // tap.
        _raiseTime = null;
    }

    /// <summary>
    /// 長押し判定時間を過ぎていれば長押しを通知する
    /// </summary>
    private void RaiseLongPointerDown(Unit _) {
        // Does nothing without a pending press or before its deadline.
        if (!_raiseTime.HasValue || Time.realtimeSinceStartup < _raiseTime.Value)
            return;

        if (_onLongPointerDown != null)
            _onLongPointerDown.OnNext(Unit.Default);
        // Clearing the deadline makes one press emit at most once.
        _raiseTime = null;
    }

    /// <summary>
    /// 長押し判定でエラーが起きたとき
    /// </summary>
    private void ClearRaiseTime(Exception ex) {
        // An error in the long-press check drops the pending press.
        _raiseTime = null;
    }

    /// <summary>
    /// 長押しが通知されたとき
    /// </summary>
    private void BeginLongTap(Unit _) {
        // Icons set with buttons disabled never arm a long tap.
        if (!_isActiveLongTap)
            return;

        _doLongTap = true;
    }

    /// <summary>
    /// 長押ししたとき
    /// </summary>
    private void OnLongPointerDown(Unit __) {
        if (!_doLongTap)
            return;

        if (_isSelectedList) {
            if (UserEquipPlusItem == null) {
                return;
            }

            PlusItemSelectListManager.Instance.Remove(UserEquipPlusItem.PlusItemMaster.Id);
        } else {
            // プラス素材リストに記述する
            var isSuccess = false;
            // Button.enabled is false once UpdateDisplay has dimmed the icon, so no add is tried
            // then; a refused or skipped add disarms the long tap.
            if (0 < CurrentCount && Button.enabled)
                isSuccess = SingletonMonoBehaviour<PlusItemSelectListManager>.Instance.Add(this);
            if (!isSuccess)
                _doLongTap = false;
        }
    }
}
