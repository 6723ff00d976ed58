/*
 * Runs a scroll view whose entries are built from a prefab, one per data item, with optional dots
 * that light the current entry and optional left and right arrow images. CreateScrollView, AddData
 * and AddItem put entries under ScrollViewContent and record them in three collections: _contents
 * in display order, _displayObjects by index, and _lights for the dots. Entry and dot names are
 * integer indices, and later lookups parse them back. In a Horizontal view the entries form a
 * loop: the list is rotated so the shown entry sits at position 1, a swipe or MoveLeft and
 * MoveRight eases the content one cell, and the list and sibling order are then rotated again.
 * Other non-Vertical types turn a horizontal swipe into the page actions passed to
 * CreateScrollView; Awake must run before the other members, and CreateScrollView must be run as a
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIScrollViewController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Index of the entry treated as current, compared against parsed entry and dot names to light
    /// the dots; MoveLeft and MoveRight set it before their slide starts, and ClearContents puts it
    /// back to 0.
    /// </summary>
    public ReactiveProperty<int> CurrentContent = new IntReactiveProperty();
    /// <summary>
    /// When set, enabling the object puts the content back at y = 0, but only for the types in
    /// ResetScrolledPositionTargets.
    /// </summary>
    public bool OnEnableScrollPositionReset = true;
    public GameObject ScrollViewContent;

    [Tooltip("Buttonを表示する場合にPrefabを設定")]
    public GameObject ScrollViewButtonPrefab;

    [Tooltip("Dotを表示する場合にPrefabを設定")]
    public GameObject ScrollViewDotPrefab;

    [Tooltip("Dotを表示する場合に設定")]
    public GameObject ScrollViewDotGroup;

    [Tooltip("左右の矢印を表示する場合にチェック")]
    public bool ShowButton;

    [Tooltip("左右の矢印の高さを調整したい場合に設定")]
    public float ButtonPositionY;

    /// <summary>
    /// True while a slide runs; MoveLeft and MoveRight return at once while it is set, so only one
    /// slide runs at a time.
    /// </summary>
    public ReactiveProperty<bool> IsMoving = new BoolReactiveProperty();

    /// <summary>
    /// Set when a non-Vertical drag begins on an enabled scroll rect, and cleared when the drag
    /// ends or the view is locked or unlocked.
    /// </summary>
    public ReactiveProperty<bool> IsDragging = new BoolReactiveProperty();

    /// <summary>
    /// Types whose content is moved back to y = 0 on enable and in ClearContents.
    /// </summary>
    private static readonly ScrollViewType[] ResetScrolledPositionTargets = { ScrollViewType.Vertical, ScrollViewType.VerticalPager };

    /// <summary>
    /// Entries keyed by index, independent of display order; DeleteItem looks entries up here and
    /// ResetPosition needs key 0.
    /// </summary>
    private readonly Dictionary<int, GameObject> _displayObjects = new Dictionary<int, GameObject>();
    /// <summary>
    /// Entries in display order. In a Horizontal view with three or more entries the shown entry is
    /// at position 1, the previous one at 0 and the next at 2, and sibling order is rebuilt from
    /// this list after each rotation.
    /// </summary>
    private readonly List<GameObject> _contents = new List<GameObject>();
    /// <summary>
    /// Dots, named like their entries so they can be matched by name.
    /// </summary>
    private readonly List<GameObject> _lights = new List<GameObject>();
    private ScrollRect _scrollRect;
    private RectTransform _scrollViewContentRectTransform;
    private GridLayoutGroup _scrollViewContentGridLayoutGroup;
    private Canvas _canvasParent;

    /// <summary>
    /// Pointer movement summed over the current drag; reset in OnBeginDrag and read in OnEndDrag to
    /// tell a swipe from a short drag.
    /// </summary>
    private Vector2 _distance;
    private float _swipeXThreshold;
    private float _swipeYThreshold;

    private Image _leftArrowImage;
    private Image _rightArrowImage;

    // ページ切り替えのUnityAction
    private UnityAction _leftSwipePagerAction;
    private UnityAction _rightSwipePagerAction;

    // 表示設定
    private ScrollViewType _scrollViewType;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Swipe distances in screen pixels: 120 along x to count as a swipe, and at most 80 along y
    /// for a page action.
    /// </summary>
    private const float SwipeXThreshold = 120f;
    private const float SwipeYThreshold = 80f;
    private const float MovingSpeed = 1f;
    private const float ButtonLocalPositionX = 495f;
    /// <summary>
    /// Inactive child made in Awake; ClearContents parks entries and dots under it instead of
    /// destroying them, which also hides them.
    /// </summary>
    private GameObject _trashCan;
    /// <summary>
    /// Once ClearContents sets this, later Horizontal builds skip the first last-to-front rotation.
    /// </summary>
    private bool _doClearContents;
    private Coroutine _showCoroutine;

    /// <summary>
    /// Number of entries; its current value is also the index given to the next entry from
    /// CreateScrollView and AddData. DeleteItem lowers it and ClearContents sets it to 0.
    /// </summary>
    public int ContentCount { get; private set; }
    public int CurrentPage { get; set; }
    public int MaxPage { get; set; }

    /// <summary>
    /// Takes the scroll rect on this object, the content's rect and grid, the swipe thresholds and
    /// a hidden trash can that cleared entries are parked under.
    /// </summary>
    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        // ScrollViewContent must be assigned here; its GridLayoutGroup is read only for the
        // Horizontal start offset and InitSort.
        _scrollViewContentRectTransform = ScrollViewContent.GetComponent<RectTransform>();
        _scrollViewContentGridLayoutGroup = ScrollViewContent.GetComponent<GridLayoutGroup>();
        _swipeXThreshold = SwipeXThreshold;
        _swipeYThreshold = SwipeYThreshold;
        _trashCan = new GameObject("TrashCan");
        _trashCan.transform.SetParent(transform, false);
        _trashCan.SetActive(false);
    }

    private void OnEnable()
    {
        // _scrollViewType holds the type from the last CreateScrollView call.
        if (OnEnableScrollPositionReset && ResetScrolledPositionTargets.Contains(_scrollViewType))
        {
            _scrollViewContentRectTransform.anchoredPosition = new Vector2(_scrollViewContentRectTransform.anchoredPosition.x, 0);
        }
    }

    public IEnumerator CreateScrollView<T>(IEnumerable<T> source, GameObject prefab, Action<GameObject, T, int> action,
                                           ScrollViewType typeScrollView, UnityAction leftButtonAction = null, UnityAction rightButtonAction = null)
    {
        // Clears any move flag left from earlier, so MoveLeft and MoveRight are not blocked by it.
        IsMoving.Value = false;
        _scrollViewType = typeScrollView;

        // アイテムの表示
        var items = source.ToArray();
        // The source is read once, and each item is built and waited on before the next.
        foreach (var item in items)
        {
            // The index is taken before ContentCount is raised, so items continue the numbering:
            // with two entries present, the new ones get 2, 3 and so on.
            var observable = InstantiateItemAsync(prefab, ContentCount, action, item);
            yield return observable.ToYieldInstruction();
            ContentCount += 1;
        }

        // Taken from this object, not from ScrollViewContent; the Homu and Vertical branches and
        // the final step read it, so this object needs a ContentSizeFitter for them.
        var contentSizeFitter = gameObject.GetComponent<ContentSizeFitter>();
        // Rebuildが終わるまで待ってから処理を実行
        yield return new WaitForEndOfFrame();

        // Homu views step the content into place and return here, skipping arrows, page actions
        // and locking.
        if (typeScrollView == ScrollViewType.Homu)
        {
            ScrollViewContent.transform.localPosition = new Vector3(ScrollViewContent.transform.localPosition.x, 0);
            const int delayFrameCount = 3;
            // With four or more entries each pass moves the content and waits; with fewer nothing
            // moves. For a step height h the first two passes raise the content by 2h each and
            // pass n from 3 on lowers it by h·(n − 2): with four entries and h = 100 the moves are
            // +200, +200, −100, −200, ending 100 above the start.
            for (var count = 1; count <= contentSizeFitter.transform.childCount; count++)
            {
                contentSizeFitter.transform.GetChild(count - 1).SetSiblingIndex(count - 1);
                if (ContentCount >= 4)
                {
                    // The step height is this object's anchored y plus 20.
                    var heightScrollSpace = (contentSizeFitter.GetComponent<RectTransform>().anchoredPosition.y + 20);
                    var scrollSpace = heightScrollSpace * (count - 2);
                    if (count <= 2)
                    {
                        ScrollViewContent.transform.localPosition = new Vector3(ScrollViewContent.transform.localPosition.x,
                                                                   ScrollViewContent.transform.localPosition.y + heightScrollSpace * 2);
                    }
                    else
                    {
                        ScrollViewContent.transform.localPosition = new Vector3(ScrollViewContent.transform.localPosition.x,
                                                                   ScrollViewContent.transform.localPosition.y - scrollSpace);
                    }

                    // Waits three frames' worth of time at the current frame rate.
                    yield return new WaitForSeconds(Time.deltaTime * delayFrameCount);
                }
            }

            yield break;
        }

        // Homu以外の処理
        // 矢印の表示：EditStoryView
        if (ShowButton)
        {
            // No arrows are made without ScrollViewButtonPrefab, even when ShowButton is set.
            InstantiateArrow();
        }

        // 左右にスワイプした時のパネルの移動先をセット
        if (leftButtonAction != null)
        {
            // A null argument keeps the action from an earlier call, so a later call can replace
            // one side only.
            _leftSwipePagerAction = leftButtonAction;
        }
        if (rightButtonAction != null)
        {
            _rightSwipePagerAction = rightButtonAction;
        }

        // ドラッグ前の状態に戻して操作できないように
        yield return new WaitForSeconds(Time.deltaTime);
        // SetActiveScrollView also clears the drag and move flags and hides the arrows while
        // positions change.
        SetActiveScrollView(false);

        switch (_scrollViewType)
        {
            // For a Horizontal view with more than two entries the content is then shifted left by
            // one cell width, which shows list position 1, the first item after the rotation; with
            // one or two entries it keeps its position.
            case ScrollViewType.Horizontal:
                // スクロール:最後のコンテンツを先頭に持ってくる
                if (!_doClearContents)
                {
                    // With no entries this indexing throws, so a Horizontal build needs at least
                    // one entry unless clearing has turned the rotation off. Entries 0, 1, 2
                    // become 2, 0, 1.
                    var lastContent = _contents[_contents.Count - 1];
                    _contents.Remove(lastContent);
                    _contents.Insert(0, lastContent);
                }

                // interval stays 0, so every entry is set to y = 0 and keeps its x.
                var interval = 0f;
                // コンテンツの座標を下にしてインスタンス生成
                _contents.ForEach(x => x.transform.localPosition = new Vector3(x.transform.localPosition.x, interval));

                // Moving each entry out and back in appends it as the last child, so sibling
                // order, and with it the grid cell each entry fills, follows the rotated list.
                _contents.ForEach(x => x.transform.SetParent(ScrollViewContent.transform.parent, false));
                _contents.ForEach(x => x.transform.SetParent(ScrollViewContent.transform, false));
                // スクロール位置(初期):1番最初のコンテンツに合わせる
                if (ContentCount > 2)
                {
                    // 後ろから回したので調整項目なし
                    ScrollViewContent.transform.localPosition = new Vector3(-_scrollViewContentGridLayoutGroup.cellSize.x,
                                                                            ScrollViewContent.transform.localPosition.y);
                }
                break;
            case ScrollViewType.VerticalPager:
            case ScrollViewType.Vertical:
                // Adds this object's anchored y to the content's y.
                ScrollViewContent.transform.localPosition = new Vector3(ScrollViewContent.transform.localPosition.x,
                                                                        ScrollViewContent.transform.localPosition.y +
                                                                        contentSizeFitter.GetComponent<RectTransform>().anchoredPosition.y);
                break;
        }

        // ドラッグ後の状態に戻す
        SetActiveScrollView(true);

        // Only when the current index is 0: after another frame's wait ScrollViewContent is
        // pointed at this object, so every later use of ScrollViewContent (new entries, AddItem,
        // slides) acts on this object, which is then shifted by its own anchored y.
        if (CurrentContent.Value == 0)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            ScrollViewContent = gameObject;
            contentSizeFitter = GetComponent<ContentSizeFitter>();
            ScrollViewContent.transform.localPosition = new Vector3(ScrollViewContent.transform.localPosition.x,
                                                ScrollViewContent.transform.localPosition.y +
                                                      contentSizeFitter.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    /// <summary>
    /// Wraps instantiation as an observable so CreateScrollView can yield on each entry in turn.
    /// </summary>
    /// <summary>
    /// Adds one entry after the current ones; the index is taken at the call, so several can be
    /// added at once. The observable completes once the entry is built.
    /// </summary>
    public IObservable<Unit> AddData<T>(GameObject prefab, T data, Action<GameObject, T, int> action)
    {
        // The index is reserved and the count raised before anything is built, so ContentCount
        // runs ahead of _contents until the returned observable runs.
        var index = ContentCount;
        ContentCount += 1;
        return InstantiateItemAsync(prefab, index, action, data);
    }

    private IObservable<Unit> InstantiateItemAsync<T>(UnityEngine.Object obj, int index, Action<GameObject, T, int> action, T data)
    {
        // Observable.FromCoroutine is cold: the entry is built only when the observable is
        // subscribed, and each subscription builds one more.
        return Observable.FromCoroutine<Unit>((observer, cancel) => InstantiateCoroutine(observer, cancel, obj, index, action, data));
    }

    private IEnumerator InstantiateCoroutine<T>(IObserver<Unit> observer, CancellationToken cancel, UnityEngine.Object obj,
                                                int index, Action<GameObject, T, int> action, T data)
    {
        // A cancellation before the first step builds nothing and sends no completion. The body
        // has no other yield, so once started it runs to the end in a single step.
        if (cancel.IsCancellationRequested)
        {
            yield break;
        }
        // The name is the index as text; Sort, MoveLeft, MoveRight and the dot code parse it back,
        // so it must stay an integer.
        var contentObj = (GameObject)Instantiate(obj, ScrollViewContent.transform.localPosition, Quaternion.identity);
        contentObj.name = index.ToString();
        contentObj.transform.SetParent(ScrollViewContent.transform, false);
        _contents.Add(contentObj);
        // The indexer replaces any object already stored under this index instead of throwing; the
        // replaced object stays in _contents.
        _displayObjects[index] = contentObj;

        // The caller's action fills the entry from its data and index after it is parented and
        // recorded.
        action(contentObj, data, index);

        // ドットがPrefabにないなら
        if (ScrollViewDotGroup == null)
        {
            // Without a dot group the observable still completes, just with no dot.
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
            yield break;
        }

        if (ScrollViewDotPrefab != null)
        {
            // The dot takes the entry's name so DeleteItem and the lighting code can match it, and
            // it starts lit only when its index equals CurrentContent.
            var lightObj = (GameObject)Instantiate(ScrollViewDotPrefab, ScrollViewDotGroup.transform.localPosition, Quaternion.identity);
            lightObj.name = index.ToString();
            lightObj.transform.SetParent(ScrollViewDotGroup.transform, false);
            SetCurrentLight(lightObj, index == CurrentContent.Value);
            _lights.Add(lightObj);
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    private void InstantiateArrow()
    {
        if (ScrollViewButtonPrefab == null)
        {
            return;
        }

        // Each arrow is made only when missing, so repeated calls reuse them; after ClearContents
        // destroys them they are made again once Unity has finished the destruction.
        if (_leftArrowImage == null)
        {
            var leftArrowObj = (GameObject)Instantiate(ScrollViewButtonPrefab, Vector3.zero, Quaternion.identity);
            leftArrowObj.name = "LeftArrow";
            leftArrowObj.transform.SetParent(gameObject.transform, false);
            var leftRectTransform = leftArrowObj.GetComponent<RectTransform>();
            // The arrows sit 495 units either side of this object's centre, at height
            // ButtonPositionY.
            leftRectTransform.localPosition = new Vector3(-ButtonLocalPositionX, ButtonPositionY);
            _leftArrowImage = leftArrowObj.GetComponent<Image>();
        }

        if (_rightArrowImage == null)
        {
            var rightArrowObj = (GameObject)Instantiate(ScrollViewButtonPrefab, Vector3.zero, Quaternion.identity);
            rightArrowObj.name = "RightArrow";
            rightArrowObj.transform.SetParent(gameObject.transform, false);
            var rightRectTransform = rightArrowObj.GetComponent<RectTransform>();
            rightRectTransform.localPosition = new Vector3(ButtonLocalPositionX, ButtonPositionY);
            // The right arrow is the same prefab mirrored by a negative x scale.
            rightRectTransform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            _rightArrowImage = rightArrowObj.GetComponent<Image>();
        }

        // A two-entry Horizontal view starts on its first entry, so only the right arrow is
        // enabled.
        if (_scrollViewType == ScrollViewType.Horizontal && ContentCount == 2)
        {
            _leftArrowImage.enabled = false;
            _rightArrowImage.enabled = true;
        }
    }

    /// <summary>
    /// Puts the entry named topIndex at list position 1 and makes it current. Entries before it
    /// move to the end in order, then the last moves to the front: with [0,1,2,3] and topIndex 2
    /// the list becomes [2,3,0,1], CurrentContent becomes 2, and the final list is [1,2,3,0]. If no
    /// entry has that name nothing changes; names are parsed as integers.
    /// </summary>
    public void Sort(int topIndex)
    {
        var topContent = _contents.FirstOrDefault(x => int.Parse(x.name) == topIndex);
        if (topContent == null)
        {
            return;
        }

        var index = _contents.IndexOf(topContent);
        var previousContents = _contents.Take(index).ToList();
        if (previousContents.Any())
        {
            foreach (var content in previousContents)
            {
                _contents.Remove(content);
                _contents.Add(content);
            }
        }
        CurrentContent.Value = int.Parse(_contents[0].name);

        // 先頭コンテンツを最後に持ってくる
        var lastContent = _contents[_contents.Count - 1];
        _contents.Remove(lastContent);
        _contents.Insert(0, lastContent);
        // Calling SetAsLastSibling in list order makes sibling order match the list; the content
        // offset is not touched.
        _contents.ForEach(x => x.transform.SetAsLastSibling());
        _lights.ForEach(x => SetCurrentLight(x, int.Parse(x.name) == topIndex));
    }

    /// <summary>
    /// Adds an existing object as an entry and returns a key one above the highest in
    /// _displayObjects, or 0 when empty: with keys 0, 1 and 3 it returns 4. The key is not taken
    /// from the item's name.
    /// </summary>
    public int AddItem(GameObject item)
    {
        item.transform.SetParent(ScrollViewContent.transform, false);
        _contents.Add(item);
        var displayIndex = _displayObjects.Any() ? _displayObjects.Max(x => x.Key) + 1 : 0;
        _displayObjects.Add(displayIndex, item);
        ContentCount += 1;

        // Arrows appear once a Horizontal view reaches two entries, with only the right one
        // enabled; from three entries on, any existing arrows are both enabled.
        if (_scrollViewType == ScrollViewType.Horizontal && ContentCount == 2)
        {
            InstantiateArrow();
        }

        if (3 <= ContentCount && _leftArrowImage != null && _rightArrowImage != null)
        {
            _leftArrowImage.enabled = true;
            _rightArrowImage.enabled = true;
        }

        // ドットがPrefabにないなら
        if (ScrollViewDotGroup == null)
        {
            return displayIndex;
        }

        if (ScrollViewDotPrefab != null)
        {
            var lightObj = (GameObject)Instantiate(ScrollViewDotPrefab, ScrollViewDotGroup.transform.localPosition, Quaternion.identity);
            lightObj.name = item.name;
            lightObj.transform.SetParent(ScrollViewDotGroup.transform, false);
            SetCurrentLight(lightObj, displayIndex == CurrentContent.Value);
            _lights.Add(lightObj);
        }
        // Only reached with a dot group. Entries are ordered by numeric name, with names that do
        // not parse counted as 0, and Sort(0) then puts entry 0 at position 1 and makes it
        // current; Sort parses every dot name, so names must be integers here.
        _contents.Sort((x, y) =>
        {
            int.TryParse(x.name, out var xIndex);
            int.TryParse(y.name, out var yIndex);
            return xIndex.CompareTo(yIndex);
        });
        Sort(0);
        return displayIndex;
    }

    /// <summary>
    /// Removes the entry under the given key and its dot and destroys both; an unknown key does
    /// nothing. Positions, arrows and CurrentContent are left as they are.
    /// </summary>
    public void DeleteItem(int index)
    {
        if (!_displayObjects.ContainsKey(index))
        {
            return;
        }

        var item = _displayObjects[index];
        _contents.Remove(item);
        _displayObjects.Remove(index);
        // The entry's dot is named like the entry and goes with it.
        var light = _lights.FirstOrDefault(x => x.name == item.name);
        if (light != null)
        {
            _lights.Remove(light);
            Destroy(light);
        }
        Destroy(item);
        ContentCount -= 1;
    }

    /// <summary>
    /// Empties the view but keeps it usable for a new build: entries and dots are hidden under the
    /// trash can, arrows are destroyed, and the count, position and current index are reset.
    /// </summary>
    public void ClearContents()
    {
        _doClearContents = true;
        // The null check skips objects Unity has already destroyed.
        _contents.Concat(_lights).ForEach(x =>
        {
            if (x == null) { return; }
            x.SetActive(false);
            x.transform.SetParent(_trashCan.transform, false);
        });
        _contents.Clear();
        _lights.Clear();
        _displayObjects.Clear();
        ContentCount = 0;

        if (_leftArrowImage != null)
        {
            // Destroy takes effect at the end of the frame, so the arrow fields still read
            // non-null until then.
            Destroy(_leftArrowImage.gameObject);
        }
        if (_rightArrowImage != null)
        {
            Destroy(_rightArrowImage.gameObject);
        }

        if (ResetScrolledPositionTargets.Contains(_scrollViewType))
        {
            _scrollViewContentRectTransform.anchoredPosition = new Vector2(_scrollViewContentRectTransform.anchoredPosition.x, 0);
        }

        CurrentContent.Value = 0;
    }

    /// <summary>
    /// Locks the scroll rect when false and unlocks it when true.
    /// </summary>
    public void SetActiveScrollView(bool isEnabled)
    {
        _scrollRect.enabled = isEnabled;

        // 今回ドラッグしない方向はDragしたままにする
        switch (_scrollViewType)
        {
            case ScrollViewType.Horizontal:
                // Only the axis of the current type is turned back on, which undoes the horizontal
                // lock the slide coroutines set.
                _scrollRect.horizontal = true;
                break;
            case ScrollViewType.Vertical:
            case ScrollViewType.VerticalPager:
                _scrollRect.vertical = true;
                break;
        }

        // Clearing IsMoving here lets MoveLeft and MoveRight start again even while a slide
        // coroutine is still running.
        IsDragging.Value = false;
        IsMoving.Value = false;

        // Arrows are hidden while locked and shown again when unlocked. Each keeps its enabled
        // state, so a two-entry view shows only the arrow it showed before. When ShowButton is
        // set, both arrow images must exist to lock.
        if (ShowButton && isEnabled == false)
        {
            _leftArrowImage.gameObject.SetActive(false);
            _rightArrowImage.gameObject.SetActive(false);
        }
        else if (ShowButton && _leftArrowImage != null && _rightArrowImage != null)
        {
            _leftArrowImage.gameObject.SetActive(true);
            _rightArrowImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Moves the content back to its starting place for the current type.
    /// </summary>
    public void ResetPosition()
    {
        switch (_scrollViewType)
        {
            case ScrollViewType.Horizontal:
                // A Horizontal reset needs an entry under key 0; without one the lookup throws.
                var firstContent = _displayObjects[0];
                var firstRectTransform = firstContent.GetComponent<RectTransform>();
                // With three or more entries the content goes back one entry width so position 1
                // shows: an entry 300 wide gives x = −300.
                _scrollViewContentRectTransform.anchoredPosition = new Vector2(ContentCount <= 2 ? 0 : -firstRectTransform.sizeDelta.x,
                                                                               _scrollViewContentRectTransform.anchoredPosition.y);
                if (_scrollViewType == ScrollViewType.Horizontal && ContentCount == 2 && _leftArrowImage != null && _rightArrowImage != null)
                {
                    _leftArrowImage.enabled = false;
                    _rightArrowImage.enabled = true;
                }

                if (3 <= ContentCount)
                {
                    // Sort rotates the list so the current entry sits at position 1, matching that
                    // offset.
                    Sort(CurrentContent.Value);
                }
                break;
            case ScrollViewType.Vertical:
            case ScrollViewType.VerticalPager:
                _scrollViewContentRectTransform.anchoredPosition = new Vector2(_scrollViewContentRectTransform.anchoredPosition.x, 0);
                break;
        }
    }

    /// <summary>
    /// Vertical views and locked ones ignore drags; otherwise a new sum starts.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_scrollViewType == ScrollViewType.Vertical)
        {
            return;
        }

        if (_scrollRect.enabled == false)
        {
            return;
        }
        IsDragging.Value = true;
        _distance = Vector2.zero;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Adds the pointer's screen-space movement for each drag event.
        _distance += eventData.delta;
    }

    /// <summary>
    /// In a non-Vertical view IsDragging is cleared before the lock check, so a view locked
    /// mid-drag still drops the flag.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (_scrollViewType == ScrollViewType.Vertical)
        {
            return;
        }
        IsDragging.Value = false;

        if (_scrollRect.enabled == false)
        {
            return;
        }

        // X方向への移動
        if (_distance.x <= -_swipeXThreshold)
        {
            // A leftward swipe of 120 pixels or more shows the next entry in a Horizontal view,
            // and a rightward one the previous entry; shorter drags are left to the scroll rect.
            if (_scrollViewType == ScrollViewType.Horizontal)
            {
                MoveRight();
                return;
            }
            IsMoving.Value = false;
            // Y方向への移動がX軸の閾値近くではル
            if (-_swipeYThreshold <= _distance.y && _distance.y <= _swipeYThreshold)
            {
                // Other types act only if vertical movement stays within 80 either way: (−150, 50)
                // runs the right action, (−150, 100) runs nothing. The action must have been given
                // to CreateScrollView.
                _rightSwipePagerAction();
            }
        }
        else if (_swipeXThreshold <= _distance.x)
        {
            if (_scrollViewType == ScrollViewType.Horizontal)
            {
                MoveLeft();
                return;
            }
            IsMoving.Value = false;
            if (-_swipeYThreshold <= _distance.y && _distance.y <= _swipeYThreshold)
            {
                _leftSwipePagerAction();
            }
        }
    }

    /// <summary>
    /// Shows the previous entry: CurrentContent becomes the entry at position 0 and the content
    /// slides to it, and the dots change at once, before the slide ends.
    /// </summary>
    public void MoveLeft()
    {
        if (IsMoving.Value)
        {
            return;
        }
        // With fewer than two entries there is nothing to slide to.
        if (ContentCount < 2)
        {
            IsMoving.Value = false;
            return;
        }
        IsMoving.Value = true;
        SystemSeController.Play(SystemSE.フリック);
        CurrentContent.Value = int.Parse(_contents[0].name);
        StartCoroutine(MoveLeftCoroutine(_contents[1].transform, _contents[0].transform));
        if (ScrollViewDotGroup == null)
        {
            return;
        }
        _lights.ForEach(x => SetCurrentLight(x, int.Parse(x.name) == CurrentContent.Value));
    }

    public void MoveRight()
    {
        if (IsMoving.Value)
        {
            return;
        }
        if (ContentCount < 2)
        {
            IsMoving.Value = false;
            return;
        }
        IsMoving.Value = true;
        SystemSeController.Play(SystemSE.フリック);
        // With two entries there is no rotation, so positions 0 and 1 are the two pages; with
        // more, position 1 is shown and position 2 is next.
        var current = ContentCount == 2 ? _contents[0] : _contents[1];
        var next = ContentCount == 2 ? _contents[1] : _contents[2];
        CurrentContent.Value = int.Parse(next.name);
        StartCoroutine(MoveRightCoroutine(current.transform, next.transform));
        if (ScrollViewDotGroup == null)
        {
            return;
        }
        _lights.ForEach(x => SetCurrentLight(x, int.Parse(x.name) == CurrentContent.Value));
    }

    /// <summary>
    /// Runs with IsMoving already true, so horizontal dragging is off for the whole slide.
    /// </summary>
    private IEnumerator MoveLeftCoroutine(Transform current, Transform next)
    {
        // コンテンツ移動中はスクロールを待機する
        _scrollRect.horizontal = !IsMoving.Value;

        var currentContent = current;
        var nextContent = next;
        var function = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
        var startTime = Time.time;
        // Each frame eases from the current offset toward the target cell, with percentage the
        // seconds since the start divided by MovingSpeed, and stops once the content x reaches
        // −next.x.
        while (ScrollViewContent.transform.localPosition.x < -nextContent.transform.localPosition.x)
        {
            var percentage = (Time.time - startTime) / MovingSpeed;
            var currentValue = function.Calculate(-ScrollViewContent.transform.localPosition.x, nextContent.transform.localPosition.x, percentage);
            ScrollViewContent.transform.localPosition = new Vector3(-currentValue, ScrollViewContent.transform.localPosition.y);
            yield return null;
        }
        // With two entries there is no rotation; the view ends on the first entry, so only the
        // right arrow is enabled.
        if (ContentCount == 2)
        {
            // A view built without arrows has none to switch.
            if (_leftArrowImage != null && _rightArrowImage != null)
            {
                _leftArrowImage.enabled = false;
                _rightArrowImage.enabled = true;
            }
        }
        else
        {
            // 次のコンテンツにスクロール位置を調整する
            ScrollViewContent.transform.localPosition = new Vector3(-currentContent.transform.localPosition.x, ScrollViewContent.transform.localPosition.y);

            // 先頭コンテンツを最後に持ってくる
            var lastContent = _contents[_contents.Count - 1];
            // The content snaps back to position 1's cell and the last entry moves to the front,
            // so the entry just reached is at position 1 and the layout matches that offset.
            _contents.Remove(lastContent);
            _contents.Insert(0, lastContent);
            _contents.ForEach(x => x.transform.SetParent(ScrollViewContent.transform.parent, false));
            _contents.ForEach(x => x.transform.SetParent(ScrollViewContent.transform, false));
        }

        yield return new WaitForSeconds(0.1f);
        // IsMoving is still true here, so horizontal dragging turns back on before the flag
        // clears.
        _scrollRect.horizontal = IsMoving.Value;
        IsMoving.Value = false;
    }

    private IEnumerator MoveRightCoroutine(Transform current, Transform next)
    {
        // コンテンツ移動中はスクロールを待機する
        _scrollRect.horizontal = !IsMoving.Value;

        var currentContent = current;
        var nextContent = next;
        var function = EasingFunctionFactory.Create(EaseType.EaseOutQuart);
        var startTime = Time.time;
        // Mirrors MoveLeftCoroutine, easing while the content is still right of the next entry's
        // cell.
        while (-nextContent.transform.localPosition.x < ScrollViewContent.transform.localPosition.x)
        {
            var percentage = (Time.time - startTime) / MovingSpeed;
            var currentValue = function.Calculate(-ScrollViewContent.transform.localPosition.x, nextContent.transform.localPosition.x, percentage);
            ScrollViewContent.transform.localPosition = new Vector3(-currentValue, ScrollViewContent.transform.localPosition.y);
            yield return null;
        }
        if (ContentCount == 2)
        {
            // A view built without arrows has none to switch.
            if (_leftArrowImage != null && _rightArrowImage != null)
            {
                _leftArrowImage.enabled = true;
                _rightArrowImage.enabled = false;
            }
        }
        else
        {
            // 次のコンテンツにスクロール位置を調整する
            ScrollViewContent.transform.localPosition = new Vector3(-currentContent.transform.localPosition.x, ScrollViewContent.transform.localPosition.y);

            // 先頭コンテンツを最後に持ってくる
            var previousContent = _contents[0];
            // The first entry moves to the end of both siblings and the list, so after the grid
            // reflows the entry just reached sits at position 1.
            previousContent.transform.SetParent(ScrollViewContent.transform.parent, false);
            previousContent.transform.SetParent(ScrollViewContent.transform, false);
            _contents.Remove(previousContent);
            _contents.Add(previousContent);
        }
        yield return new WaitForSeconds(0.1f);
        _scrollRect.horizontal = IsMoving.Value;
        IsMoving.Value = false;
    }

    /// <summary>
    /// The dot needs an Image; the current one is yellow and the others white.
    /// </summary>
    private static void SetCurrentLight(GameObject target, bool isCurrent)
    {
        var image = target.GetComponent<Image>();
        image.color = isCurrent ? Color.yellow : Color.white;
    }

    /// <summary>
    /// Waits, checking each frame, until _contents holds count entries, then rotates the last entry
    /// to the front as CreateScrollView does and shifts the content one and a half cells left: cell
    /// width 200 gives x = −300.
    /// </summary>
    private IEnumerator InitSort(int count)
    {
        while (_contents.Count() != count)
        {
            yield return new WaitForSeconds(0);
        }

        // 先頭コンテンツを最後に持ってくる
        var lastContent = _contents[_contents.Count - 1];
        _contents.Remove(lastContent);
        _contents.Insert(0, lastContent);
        _contents.ForEach(x => x.transform.SetParent(ScrollViewContent.transform.parent, false));
        _contents.ForEach(x => x.transform.SetParent(ScrollViewContent.transform, false));
        ScrollViewContent.transform.localPosition = new Vector3(
            -_scrollViewContentGridLayoutGroup.cellSize.x * 1.5f, ScrollViewContent.transform.localPosition.y);
        yield return null;
    }

}
