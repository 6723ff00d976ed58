/*
 * Shows a list of friend records in a vertical scroll view by reusing a fixed pool of six row
 * copies instead of one row per record. CreateItem rebuilds the pool, stacks the rows from the top
 * and sizes the content to fit every record. After that, a per-frame observer on the content
 * position set up in Start calls UpdateItemPosition, which moves rows from one end of the pool to
 * the other as the view passes each row height. OnUpdateItem binds a record index to a row.
 * _diffPreFramePosition and _currentItemCount are shared by these methods and track how far the
 * pool has been shifted, and DeleteItem removes a record and closes the gap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.UI;
using Burst.Shared.Dto.Friend;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendScrollViewController : MonoBehaviour
{
    public RectTransform ItemRectTransform; //インスタンス化させるプレファブ
    public RectTransform ContentRectTransform; //プレファブの親
    public CanvasGroup CanvasGroup;

    public float Spacing = 0f; //プレファブ同士の距離
    public List<FriendUserDto> Datas; //UI用のデータ

    /// <summary>
    /// The pool size is fixed at 6 whatever the data count; with fewer records, OnUpdateItem hides
    /// the surplus rows.
    /// </summary>
    public int InstantiateItemCount //生成数 ５～６個程度を推奨
    {
        get { return 6; }
    }

    /// <summary>
    /// Scroll offset already consumed by recycling, kept equal to -ItemScale times
    /// _currentItemCount, so it is zero or negative.
    /// </summary>
    private float _diffPreFramePosition;
    /// <summary>
    /// Record index bound to the first row of the pool, kept between 0 and DataCount -
    /// InstantiateItemCount by the two loops in UpdateItemPosition.
    /// </summary>
    private int _currentItemCount;

    private int DataCount //データの総数
    {
        get { return Datas.Count; }
    }

    private List<RectTransform> _itemList = new List<RectTransform>(); //生成物管理用

    private bool _isCreating = false;

    /// <summary>
    /// Negated so that scrolling toward the bottom gives falling, negative values, matching the
    /// sign of _diffPreFramePosition.
    /// </summary>
    private float AnchoredPosition
    {
        get { return -ContentRectTransform.anchoredPosition.y; }
    }

    private ScrollRect _scrollRect;

    /// <summary>
    /// For example, a row 100 high with Spacing 10 gives a step of 110.
    /// </summary>
    public float ItemScale //要素一つ分の縦の長さ
    {
        get { return ItemRectTransform.sizeDelta.y + Spacing; }
    }

    protected IEnumerator Start()
    {
        // The observer starts one frame after Start; ObserveEveryValueChanged checks the value
        // each frame, and AddTo disposes the subscription with this component.
        yield return null;
        ContentRectTransform.ObserveEveryValueChanged(x => x.anchoredPosition).Subscribe(x =>
            {
                if (Datas == null) return;
                // Skipped while CreateItem is rebuilding rows and resizing the content.
                if (_isCreating) return;
                UpdateItemPosition();
            }).AddTo(this);
    }

    public IEnumerator CreateItem(List<FriendUserDto> list)
    {
        _isCreating = true;
        // The list stays invisible until the rebuild finishes, when alpha goes back to 1.
        CanvasGroup.alpha = 0;
        yield return null;

        Datas = list;
        _diffPreFramePosition = 0;
        _currentItemCount = 0;

        _itemList.ForEach(x => Destroy(x.gameObject));
        _itemList = new List<RectTransform>();

        if (_scrollRect != null)
        {
            // A vertical scrollbar value of 1 is the top of the list.
            _scrollRect.verticalScrollbar.value = 1;
        }

        yield return null;

        var lastOffsetMin = 0f;

        for (int i = 0; i < InstantiateItemCount; i++)
        {
            var item = Instantiate(ItemRectTransform);
            item.SetParent(ItemRectTransform.parent, false);
            item.name = i.ToString();
            // Each row starts at the previous row's bottom edge minus Spacing, and the first row
            // starts at 0.
            item.anchoredPosition = new Vector2(0, lastOffsetMin - (i == 0 ? 0 : Spacing));

            _itemList.Add(item);

            lastOffsetMin = item.offsetMin.y;

            item.gameObject.SetActive(true);
            // Binds record i; if there are fewer than six records, the extra rows are disabled
            // here.
            OnUpdateItem(i, item.gameObject);
        }

        yield return null;

        ContentRectTransform = ItemRectTransform.parent.GetComponent<RectTransform>();

        var delta = ContentRectTransform.sizeDelta;
        // For example, 20 records with ItemScale 110 and Spacing 10 give 110 × 20 − 10 = 2190,
        // because no gap follows the last row.
        delta.y = ItemScale * DataCount - Spacing;

        ContentRectTransform.sizeDelta = delta;

        yield return null;

        CanvasGroup.alpha = 1;

        yield return null;
        _isCreating = false;
    }

    public void UpdateItemPosition()
    {
        // Shares the flag with CreateItem, so observer callbacks are ignored while it is set.
        _isCreating = true;
        //スクロールビュー移動量が要素一つ分動いたら
        while (AnchoredPosition - _diffPreFramePosition < -ItemScale && //アイテムスケールはマイナス
               _currentItemCount < DataCount - InstantiateItemCount) //データの数を超えたら
        {
            _diffPreFramePosition -= ItemScale;
            var item = _itemList[0]; //先頭の要素を取得

            _itemList.RemoveAt(0); //要素を削除
            _itemList.Add(item); //最後尾に移動

            // This is the slot just below the pool. For example, with _currentItemCount 0 and
            // ItemScale 110, the top row moves to y −660 and shows record 6.
            var addPos = ItemScale * InstantiateItemCount + ItemScale * _currentItemCount;
            item.anchoredPosition = new Vector2(item.anchoredPosition.x, -addPos);
            OnUpdateItem(_currentItemCount + InstantiateItemCount, item.gameObject);
            _currentItemCount++;
        }

        // This is the reverse case, when scrolling back up past the consumed offset moves the
        // bottom row to the top.
        while (AnchoredPosition - _diffPreFramePosition > 0 && //アイテムスケールはプラス
               _currentItemCount > 0) //一番上だったら
        {
            var lastIndex = InstantiateItemCount - 1;
            var item = _itemList[lastIndex];

            _itemList.RemoveAt(lastIndex);
            _itemList.Insert(0, item);

            _currentItemCount--;

            _diffPreFramePosition += ItemScale;

            // The index is reduced first, so the moved row shows the record just above the current
            // top row.
            var addPos = ItemScale * _currentItemCount;
            item.anchoredPosition = new Vector2(item.anchoredPosition.x, -addPos);
            OnUpdateItem(_currentItemCount, item.gameObject);
        }

        _isCreating = false;
    }

    public void OnUpdateItem(int dataIndex, GameObject obj)
    {
        // An index outside the data hides the row rather than binding it.
        if (dataIndex < 0 || dataIndex >= DataCount)
        {
            obj.SetActive(false);
        }
        else
        {
            obj.SetActive(true);

            var controller = obj.GetComponentInChildren<FriendUserPrefabController>();

            // IsFriendList is only updated when the manager instance exists; otherwise the row
            // keeps its previous value.
            if (SingletonMonoBehaviour<UIFriendManager>.Instance)
            {
                controller.FriendButtonController.IsFriendList =
                    SingletonMonoBehaviour<UIFriendManager>.Instance.CurrentType.Value == UIFriendManager.FriendListType.フレンド;
            }

            controller.Set(Datas[dataIndex]);
        }
    }

    public IEnumerator DeleteItem(GameObject obj, int uid)
    {
        // Removes the first record with this uid; Enumerable.First throws if none matches.
        Datas.Remove(Datas.First(x => x.Uid == uid));
        var buttonController = obj.GetComponent<FriendButtonController>();
        // Finds the pooled row by comparing the Uid of the FriendButtonController on each row's
        // root with the one on obj.
        var targetRect = _itemList.First(x => x.gameObject.GetComponent<FriendButtonController>().Uid == buttonController.Uid);

        targetRect.gameObject.SetActive(false);

        // Rows with a lower y sit below the deleted row, and they are kept in pool order.
        var rectList = _itemList.Where(x => x.anchoredPosition.y < targetRect.anchoredPosition.y).ToList();

        yield return null;
        if (rectList.Any())
        {
            var lastItemPos = rectList.Last().anchoredPosition;
            // The hidden row takes the position of the last lower row and moves to the end of the
            // pool list, ready to be refilled.
            targetRect.anchoredPosition = new Vector2(lastItemPos.x, lastItemPos.y);
            _itemList.Remove(targetRect);
            _itemList.Add(targetRect);
        }

        // Every row below the deleted one moves up by one step, including the spot taken by the
        // moved row.
        rectList.ForEach(x => { x.anchoredPosition = new Vector2(x.anchoredPosition.x, x.anchoredPosition.y + ItemScale); });

        // Rebinds the moved row to the last pooled slot; if that index is now past the shortened
        // data, the row stays hidden.
        OnUpdateItem(_currentItemCount + InstantiateItemCount - 1, targetRect.gameObject);

        // The content shrinks by one row step to match the removed record.
        ContentRectTransform.sizeDelta = new Vector2(ContentRectTransform.sizeDelta.x,
            ContentRectTransform.sizeDelta.y - ItemScale);

        yield return null;
    }
}
