/*
 * Shows a vertical list of talks using a fixed pool of seven item copies rather than one object
 * per talk. CreateItem clones the ItemRectTransform template into the pool, binds the first talks
 * and sizes the content so the scroll range covers every talk. As the content scrolls,
 * UpdateItemPosition moves the copy that left the top or bottom to the opposite end and rebinds it
 * through OnUpdateItem, while _isCreating keeps the scroll handler idle during a rebuild or shift.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UniRx.Triggers;
using UniRx;
using System.Collections.Generic;

using Burst.Shared.Dto.TalkList;

public class TalkListScrollViewController : MonoBehaviour
{
    public RectTransform ItemRectTransform;
    public RectTransform ContentRectTransform;
    public CanvasGroup CanvasGroup;
    public float Spacing;

    public int InstantiateItemCount
    {
        get { return 7; }
    }

    private int DataCount
    {
        get { return Datas.Length; }
    }

    private float AnchoredPosition
    {
        get { return -ContentRectTransform.anchoredPosition.y; }
    }

    public float ItemScale
    {
        get { return ItemRectTransform.sizeDelta.y + Spacing; }
    }

    public TalkDto[] Datas;
    /// <summary>
    /// Scroll offset already absorbed by pool shifts, and both loops in UpdateItemPosition keep it
    /// equal to −ItemScale × _currentItemCount.
    /// </summary>
    private float _diffPreFramePosition = 0;
    /// <summary>
    /// Index of the talk shown by the top pooled copy, which is also the number of shifts made
    /// downward.
    /// </summary>
    private int _currentItemCount = 0;
    private bool _isCreating;
    private ScrollRect _scrollRect;

    List<RectTransform> _itemList = new List<RectTransform>();

    /// <summary>
    /// Waits one frame, then checks AnchoredPosition every frame and shifts the pool when it
    /// changes, unless no data is set or a rebuild or shift is running.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return null;

        this.ObserveEveryValueChanged(x => x.AnchoredPosition)
        .Subscribe(_ =>
        {
            if (this.Datas == null) return;
            if (this._isCreating) return;

            this.UpdateItemPosition();
        }).AddTo(this);
    }

    public IEnumerator CreateItem(TalkDto[] list)
    {
        this._isCreating = true;
        this.CanvasGroup.alpha = 0;

        // The pool is hidden and flagged busy before the old copies are destroyed, and it is
        // rebuilt over the next frames.
        yield return null;

        this.Datas = list;
        this._diffPreFramePosition = 0;
        this._currentItemCount = 0;
        this._itemList.ForEach(x => Destroy(x.gameObject));
        this._itemList = new List<RectTransform>();
        if (_scrollRect != null)
        {
            _scrollRect.verticalScrollbar.value = 1;
        }

        yield return null;

        var lastOffsetMin = 0f;
        for (var i = 0; i < InstantiateItemCount; i++)
        {
            var item = Instantiate(this.ItemRectTransform);
            item.SetParent(this.ItemRectTransform.parent, false);
            item.name = i.ToString();
            // Each copy sits Spacing below the bottom edge of the one before it, and copies beyond
            // the end of the list are hidden by OnUpdateItem.
            item.anchoredPosition = new Vector2(0, lastOffsetMin - (i != 0 ? Spacing : 0f));
            this._itemList.Add(item);
            lastOffsetMin = item.offsetMin.y;

            item.gameObject.SetActive(true);
            OnUpdateItem(i, item.gameObject);
        }

        yield return null;

        this.ContentRectTransform = this.ItemRectTransform.parent.GetComponent<RectTransform>();
        var delta = this.ContentRectTransform.sizeDelta;
        // For example, items 90 high with Spacing 10 and 20 talks give 100 × 20 − 10 = 1990,
        // because there is no gap after the last item.
        delta.y = this.ItemScale * this.DataCount - Spacing;
        this.ContentRectTransform.sizeDelta = delta;

        yield return null;

        this.CanvasGroup.alpha = 1;

        yield return null;

        _isCreating = false;
    }

    public void UpdateItemPosition()
    {
        _isCreating = true;

        // For example, with ItemScale 100 and the list scrolled 250 down from the start, the first
        // pass moves the top copy to y −700 to show talk 7. The second pass moves it to −800 for
        // talk 8, and then −50 no longer passes. Shifting stops once the last talk is bound.
        while (AnchoredPosition - _diffPreFramePosition < -ItemScale && _currentItemCount < DataCount - InstantiateItemCount)
        {
            _diffPreFramePosition -= ItemScale;

            var firstItem = this._itemList[0];
            this._itemList.RemoveAt(0);
            this._itemList.Add(firstItem);
            var newPosition = ItemScale * InstantiateItemCount + ItemScale * _currentItemCount;
            firstItem.anchoredPosition = new Vector2(firstItem.anchoredPosition.x, -newPosition);
            OnUpdateItem(_currentItemCount + InstantiateItemCount, firstItem.gameObject);
            _currentItemCount++;
        }

        // Scrolling back up moves the bottom copy to the top so that it shows the talk just above,
        // and this loop stops at the first talk.
        while (AnchoredPosition - _diffPreFramePosition > 0 && _currentItemCount > 0)
        {
            var lastIndex = InstantiateItemCount - 1;
            var lastItem = this._itemList[lastIndex];
            this._itemList.RemoveAt(lastIndex);
            this._itemList.Insert(0, lastItem);
            _currentItemCount--;
            _diffPreFramePosition += ItemScale;
            var newPosition = ItemScale * _currentItemCount;
            lastItem.anchoredPosition = new Vector2(lastItem.anchoredPosition.x, -newPosition);
            OnUpdateItem(_currentItemCount, lastItem.gameObject);
        }

        this._isCreating = false;
    }

    public void OnUpdateItem(int dataIndex, GameObject obj)
    {
        // Copies whose index falls outside Datas are hidden, so with three talks copies 3 to 6
        // stay inactive.
        if (dataIndex < 0 || dataIndex >= DataCount)
        {
            obj.SetActive(false);
            return;
        }
        {
            obj.SetActive(true);
            var item = obj.GetComponentInChildren<TalkPrefabController>();
            item.Set(this.Datas[dataIndex]);
        }
    }
}
