/*
 * Drives the UI transitions of a character fusion screen that has two modes, Fusion and Plus, by
 * sliding panels along Y, fading CanvasGroups and resizing the character list. Each public method
 * wraps one or more private coroutines in UniRx observables, so the animations start when
 * subscribed and finish with a single OnNext then OnCompleted. Awake records each panel's starting
 * height and anchored Y, and every coroutine computes its from and to positions from those cached
 * values. The coroutines all follow one frame loop: sample an easing curve by elapsed fraction,
 * write the position or alpha, then snap to the exact target and notify the observer.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Every RectTransform and CanvasGroup field except SelectedPlusItemPanelRectTransform is read
/// without a guard by at least one method, so each must be assigned in the Inspector before that
/// method runs.
/// </summary>
public class FusionAnimationController : MonoBehaviour
{
    /// <summary>
    /// Duration in seconds of the slide and list-resize animations run by SelectBaseAsync and
    /// SelectMaterialsAsync; it is compared against Time.time, so it tracks scaled game time.
    /// </summary>
    private const float AnimationSpeed = 0.4f;
    /// <summary>
    /// Duration in seconds of each separate phase of the confirm and plus-item-list transitions; a
    /// coroutine with three phases takes about three times this value.
    /// </summary>
    private const float AnimationSpeedConfirm = 0.2f;
    
    public RectTransform BaseCharacterPanelRectTransform;
    public RectTransform CharacterPanelRectTransform;
    public RectTransform InformationPanelRectTransform;
    public RectTransform BaseCharacterMenuPanelRectTransform;
    
    [Tooltip("強化合成、プラス合成で設定")]
    public CanvasGroup CharacterPanelCanvasGroup;
    [Tooltip("プラス合成で設定")]
    public CanvasGroup PlusItemPanelCanvasGroup;
    [Tooltip("プラス合成で設定")]
    public CanvasGroup SelectedPlusItemPanelCanvasGroup;
    [Tooltip("プラス合成で使用")]
    public RectTransform SelectedPlusItemPanelRectTransform;

    /// <summary>
    /// Its gameObject is switched on at the start of ShowConfirmCoroutine and off at the end of
    /// HideConfirmCoroutine, and its SetFusion or SetPlusItem coroutine fills the window before any
    /// fading starts.
    /// </summary>
    public FusionConfirmPrefabController FusionConfirmPrefabController;
    /// <summary>
    /// Faded on its own, apart from the panels that are hidden while the confirm window is on
    /// screen.
    /// </summary>
    public CanvasGroup FusionConfirmPrefabCanvasGroup;
    
    /// <summary>
    /// Chooses which CanvasGroups fade around the confirm window (one for Fusion, two for Plus) and
    /// whether the selected plus item panel moves at all.
    /// </summary>
    public enum AnimationType
    {
        Fusion,
        Plus
    }

    //BaseCharacterPanelRectTransform
    private float _defaultBaseCharacterPrefabHeight;
    private float _defaultBaseCharacterPrefabAnchoredPositionY;
    
    //CharacterPanelRectTransform
    private float _defaultCharacterPanelOffsetMaxY; 
        
    //InformationPanelRectTransform
    private float _defaultInformationPanelHeight;
    private float _defaultInformationPanelAnchoredPositionY;
    
    //BaseCharacterMenuPanelRectTransform
    private float _defaultBaseCharacterMenuPrefabHeight;
    private float _defaultBaseCharacterMenuPrefabAnchoredPositionY;
    
    //SelectedPlusItemPanelRectTransform
    private float _defaultSelectedPlusItemPanelHeight;
    private float _defaultSelectedPlusItemPanelAnchoredPositionY;
    
    /// <summary>
    /// Has to run before any coroutine, because until it does the cached defaults are all zero and
    /// every computed target would collapse to zero.
    /// </summary>
    private void Awake()
    {
        _defaultBaseCharacterPrefabHeight = BaseCharacterPanelRectTransform.sizeDelta.y;
        _defaultBaseCharacterPrefabAnchoredPositionY = BaseCharacterPanelRectTransform.anchoredPosition.y;
        
        _defaultCharacterPanelOffsetMaxY = CharacterPanelRectTransform.offsetMax.y;
        
        _defaultInformationPanelHeight = InformationPanelRectTransform.sizeDelta.y;
        _defaultInformationPanelAnchoredPositionY = InformationPanelRectTransform.anchoredPosition.y;
        
        _defaultBaseCharacterMenuPrefabHeight = BaseCharacterMenuPanelRectTransform.sizeDelta.y;
        _defaultBaseCharacterMenuPrefabAnchoredPositionY = BaseCharacterMenuPanelRectTransform.anchoredPosition.y;

        // Unity's implicit bool conversion is false when the reference is unassigned or destroyed;
        // the panel is only needed in Plus mode, so in other setups its two defaults keep the
        // value zero.
        if (SelectedPlusItemPanelRectTransform)
        {
            _defaultSelectedPlusItemPanelHeight = SelectedPlusItemPanelRectTransform.sizeDelta.y;
            _defaultSelectedPlusItemPanelAnchoredPositionY = SelectedPlusItemPanelRectTransform.anchoredPosition.y;
        }
    }

    /// <summary>
    /// 強化先を選択したアニメーション
    /// </summary>
    /// <param name="animationType">売却の場合はこの処理呼ばないのでFusionのままで良い</param>
    public IObservable<Unit[]> SelectBaseAsync(AnimationType animationType)
    {
        // WhenAll starts all five coroutines together and emits a single array only after every
        // one of them has completed. Because each child ends either after AnimationSpeed or
        // immediately, the whole result arrives in roughly 0.4 seconds.
        return Observable.WhenAll(
            Observable.FromCoroutine<Unit>(HideBaseCharacterPrefab),
            Observable.FromCoroutine<Unit>(ShowFusionBaseCharacterMenuPrefab),
            Observable.FromCoroutine<Unit>(HideInformationPanel),
            Observable.FromCoroutine<Unit>((x, c) => HideSelectedPlusItemPanel(x, c, animationType)),
            Observable.FromCoroutine<Unit>((x, c) => AdjustHeightCharacterListPanel(x, c, CharacterPanelRectTransform.offsetMax.y, _defaultCharacterPanelOffsetMaxY))
        );
    }

    /// <summary>
    /// Undoes SelectBaseAsync: it brings back the base character panel and the information panel,
    /// hides the menu, and in Plus mode raises the selected plus item panel.
    /// </summary>
    public IObservable<Unit[]> SelectMaterialsAsync(AnimationType animationType)
    {
        return Observable.WhenAll(
            Observable.FromCoroutine<Unit>(ShowBaseCharacterPrefab),
            Observable.FromCoroutine<Unit>(HideFusionBaseCharacterMenuPrefab),
            Observable.FromCoroutine<Unit>(ShowInformationPanel),
            Observable.FromCoroutine<Unit>((x, c) => ShowSeletedPlusItemPanel(x, c, animationType)),
            Observable.FromCoroutine<Unit>((x, c) => AdjustHeightCharacterListPanel(x, c, _defaultCharacterPanelOffsetMaxY, _defaultCharacterPanelOffsetMaxY - _defaultBaseCharacterPrefabHeight))
        );
    }

    /// <summary>
    /// The caller has to use the same animationType here as in HideConfirmAsync, so that the same
    /// CanvasGroups that fade out are the ones faded back in.
    /// </summary>
    public IObservable<Unit> ShowConfirmAsync(AnimationType animationType)
    {
       return Observable.FromCoroutine<Unit>((x, c) => ShowConfirmCoroutine(x, c, animationType));
    }

    public IObservable<Unit> HideConfirmAsync(AnimationType animationType)
    {
        return Observable.FromCoroutine<Unit>((x, c) => HideConfirmCoroutine(x, c, animationType));
    }

    /// <summary>
    /// Only Plus mode uses this; the coroutine reaches UIPartyPlusManager through its singleton
    /// Instance to build the item list.
    /// </summary>
    public IObservable<Unit> ShowPlusItemListAsync()
    {
        return Observable.FromCoroutine<Unit>(ShowPlusItemListCoroutine);
    }

    public IObservable<Unit> HidePlusItemListAsync()
    {
        return Observable.FromCoroutine<Unit>(HidePlusItemListCoroutine);
    }

    /// <summary>
    /// Activates the panel first so that it is visible while it moves, then slides it down by its
    /// full cached height from the default Y. With a default Y of 0 and a height of 200, it eases
    /// from 0 to -200 along EaseInExpo.
    /// </summary>
    private IEnumerator ShowBaseCharacterPrefab(IObserver<Unit> observer, CancellationToken cancel)
    {
        BaseCharacterPanelRectTransform.gameObject.SetActive(true);
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        var from = _defaultBaseCharacterPrefabAnchoredPositionY;
        var to = _defaultBaseCharacterPrefabAnchoredPositionY - _defaultBaseCharacterPrefabHeight;
        // Elapsed time comes from summing Time.deltaTime each frame. With 0.1 second frames the
        // loop samples fractions 0, 0.25, 0.5 and 0.75, then exits, so the write after the loop is
        // what places the panel exactly at to.
        while (currentTime < startTime + AnimationSpeed)
        {
            // On cancellation the coroutine exits without calling OnNext or OnCompleted, which
            // leaves the panel wherever it was on that frame.
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentY = function.Calculate(from, to, percentage);
            // Unity's overloaded == reports a destroyed object as null, so this check stops the
            // loop if the panel is destroyed during one of the yields.
            if (BaseCharacterPanelRectTransform == null) yield break;
            BaseCharacterPanelRectTransform.anchoredPosition =
                new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (BaseCharacterPanelRectTransform == null) yield break;
        BaseCharacterPanelRectTransform.anchoredPosition =
            new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, to);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Moves from the panel's current Y, not a fixed start, so if ShowBaseCharacterPrefab was cut
    /// off partway this still returns the panel cleanly to the cached default. It then deactivates
    /// the panel.
    /// </summary>
    private IEnumerator HideBaseCharacterPrefab(IObserver<Unit> observer, CancellationToken cancel)
    {
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        if (BaseCharacterPanelRectTransform == null) yield break;
        var from = BaseCharacterPanelRectTransform.anchoredPosition.y;
        var to = _defaultBaseCharacterPrefabAnchoredPositionY;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentY = function.Calculate(from, to, percentage);
            if (BaseCharacterPanelRectTransform == null) yield break;
            BaseCharacterPanelRectTransform.anchoredPosition =
                new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (BaseCharacterPanelRectTransform == null) yield break;
        BaseCharacterPanelRectTransform.anchoredPosition =
            new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, to);
        BaseCharacterPanelRectTransform.gameObject.SetActive(false);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }


    /// <summary>
    /// Raises the information panel by its own height; its cached default position is the hidden
    /// one, as with the base character panel.
    /// </summary>
    private IEnumerator ShowInformationPanel(IObserver<Unit> observer, CancellationToken cancel)
    {
        InformationPanelRectTransform.gameObject.SetActive(true);
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        var from = _defaultInformationPanelAnchoredPositionY;
        var to = _defaultInformationPanelAnchoredPositionY + _defaultInformationPanelHeight;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentYInformationPanel = function.Calculate(from, to, percentage);
            if (InformationPanelRectTransform == null) yield break;
            InformationPanelRectTransform.anchoredPosition =
                new Vector3(InformationPanelRectTransform.anchoredPosition.x, currentYInformationPanel);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (InformationPanelRectTransform == null) yield break;
        InformationPanelRectTransform.anchoredPosition =
            new Vector3(InformationPanelRectTransform.anchoredPosition.x, to);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Lowers the panel from wherever it is now back to the cached default Y, then deactivates it
    /// so it no longer draws or takes input.
    /// </summary>
    private IEnumerator HideInformationPanel(IObserver<Unit> observer, CancellationToken cancel)
    {
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        var from = InformationPanelRectTransform.anchoredPosition.y;
        var to = _defaultInformationPanelAnchoredPositionY;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentYInformationPanel = function.Calculate(from, to, percentage);
            if (InformationPanelRectTransform == null) yield break;
            InformationPanelRectTransform.anchoredPosition =
                new Vector3(InformationPanelRectTransform.anchoredPosition.x, currentYInformationPanel);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (InformationPanelRectTransform == null) yield break;
        InformationPanelRectTransform.anchoredPosition =
            new Vector3(InformationPanelRectTransform.anchoredPosition.x, to);
        InformationPanelRectTransform.gameObject.SetActive(false);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// In Fusion mode the coroutine reports completion at once and ends, so WhenAll in
    /// SelectMaterialsAsync does not wait on a panel Fusion mode never uses.
    /// </summary>
    private IEnumerator ShowSeletedPlusItemPanel(IObserver<Unit> observer, CancellationToken cancel,
        AnimationType animationType)
    {
        if (animationType == AnimationType.Fusion)
        {
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
            yield break;
        }
        
        SelectedPlusItemPanelRectTransform.gameObject.SetActive(true);
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        var from = _defaultSelectedPlusItemPanelAnchoredPositionY;
        // The panel rises by its own height plus the information panel's height, so it ends above
        // the information panel, which rises at the same moment. Heights of 100 and 150 from a
        // default of 0 give a target of 250.
        var to = _defaultSelectedPlusItemPanelAnchoredPositionY + _defaultSelectedPlusItemPanelHeight +
                 _defaultInformationPanelHeight;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            // This loop guards the write with the implicit bool, but activation above and the
            // final snap below use the field directly.
            if (SelectedPlusItemPanelRectTransform)
            {
                var currentYSelectedPlusItemPanel = function.Calculate(from, to, percentage);
                if (SelectedPlusItemPanelRectTransform == null) yield break;
                SelectedPlusItemPanelRectTransform.anchoredPosition = new Vector3(
                    SelectedPlusItemPanelRectTransform.anchoredPosition.x, currentYSelectedPlusItemPanel);
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

        if (SelectedPlusItemPanelRectTransform == null) yield break;
        SelectedPlusItemPanelRectTransform.anchoredPosition =
            new Vector3(SelectedPlusItemPanelRectTransform.anchoredPosition.x, to);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Same Fusion shortcut as the show coroutine; in Plus mode it lowers the panel from its
    /// current Y to the default and then deactivates it.
    /// </summary>
    private IEnumerator HideSelectedPlusItemPanel(IObserver<Unit> observer, CancellationToken cancel,
        AnimationType animationType)
    {
        if (animationType == AnimationType.Fusion)
        {
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
            yield break;
        }
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        var from = SelectedPlusItemPanelRectTransform.anchoredPosition.y;
        var to = _defaultSelectedPlusItemPanelAnchoredPositionY;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentYSelectedPlusItemPanel = function.Calculate(from, to, percentage);
            if (SelectedPlusItemPanelRectTransform == null) yield break;
            SelectedPlusItemPanelRectTransform.anchoredPosition = new Vector3(
                SelectedPlusItemPanelRectTransform.anchoredPosition.x, currentYSelectedPlusItemPanel);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (SelectedPlusItemPanelRectTransform == null) yield break;
        SelectedPlusItemPanelRectTransform.anchoredPosition =
            new Vector3(SelectedPlusItemPanelRectTransform.anchoredPosition.x, to);
        SelectedPlusItemPanelRectTransform.gameObject.SetActive(false);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// The menu's cached default Y is its visible position, which is the opposite of the base
    /// character panel, so showing eases from the current Y back to the default.
    /// </summary>
    private IEnumerator ShowFusionBaseCharacterMenuPrefab(IObserver<Unit> observer, CancellationToken cancel)
    {
        BaseCharacterMenuPanelRectTransform.gameObject.SetActive(true);
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        if (BaseCharacterMenuPanelRectTransform == null) yield break;
        var from = BaseCharacterMenuPanelRectTransform.anchoredPosition.y;
        var to = _defaultBaseCharacterMenuPrefabAnchoredPositionY;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentY = function.Calculate(from, to, percentage);
            if (BaseCharacterMenuPanelRectTransform == null) yield break;
            BaseCharacterMenuPanelRectTransform.anchoredPosition =
                new Vector3(BaseCharacterMenuPanelRectTransform.anchoredPosition.x, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (BaseCharacterMenuPanelRectTransform == null) yield break;
        BaseCharacterMenuPanelRectTransform.anchoredPosition =
            new Vector3(BaseCharacterMenuPanelRectTransform.anchoredPosition.x, to);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Slides the menu down by its full height from the default Y and then deactivates it. This
    /// mirrors the base character panel, which moves down into view at the same time in
    /// SelectMaterialsAsync.
    /// </summary>
    private IEnumerator HideFusionBaseCharacterMenuPrefab(IObserver<Unit> observer, CancellationToken cancel)
    {
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        var from = _defaultBaseCharacterMenuPrefabAnchoredPositionY;
        var to = _defaultBaseCharacterMenuPrefabAnchoredPositionY - _defaultBaseCharacterMenuPrefabHeight;
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentY = function.Calculate(from, to, percentage);
            if (BaseCharacterMenuPanelRectTransform == null) yield break;
            BaseCharacterMenuPanelRectTransform.anchoredPosition =
                new Vector3(BaseCharacterMenuPanelRectTransform.anchoredPosition.x, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (BaseCharacterMenuPanelRectTransform == null) yield break;
        BaseCharacterMenuPanelRectTransform.anchoredPosition =
            new Vector3(BaseCharacterMenuPanelRectTransform.anchoredPosition.x, to);
        BaseCharacterMenuPanelRectTransform.gameObject.SetActive(false);

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Runs four steps one after another: fill in the confirm text, fade the list panels out, slide
    /// the base character panel back to its hidden default Y and deactivate it, then fade the
    /// confirm window in. With AnimationSpeedConfirm at 0.2, the three animated steps take about
    /// 0.6 seconds in total, plus however long the text setup takes.
    /// </summary>
    private IEnumerator ShowConfirmCoroutine(IObserver<Unit> observer, CancellationToken cancel, AnimationType animationType)
    {
        FusionConfirmPrefabController.gameObject.SetActive(true);
        //確認ウィンドウのテキストの設定
        if (animationType == AnimationType.Fusion)
        {
            // Waits for the controller's setup coroutine to finish before any fading begins, so
            // the window content is ready by the time it becomes visible.
            yield return StartCoroutine(FusionConfirmPrefabController.SetFusion());
        }
        else
        {
            yield return StartCoroutine(FusionConfirmPrefabController.SetPlusItem());
        }
        
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.Linear);
        
        //キャラ選択
        var targetCanvas = animationType == AnimationType.Fusion
            ? new []{CharacterPanelCanvasGroup}
            : new []{PlusItemPanelCanvasGroup, SelectedPlusItemPanelCanvasGroup};

        // Forces full opacity first so the linear fade always starts from 1, whatever alpha an
        // earlier interrupted transition left behind.
        targetCanvas.ForEach(x => x.alpha = 1);
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = function.Calculate(1, 0, percentage);
            // If even one group in the array has been destroyed, the whole fade stops, because
            // writing to that group would throw.
            if (targetCanvas.Any(x => x == null)) yield break;
            targetCanvas.ForEach(x => x.alpha = alpha);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (targetCanvas.Any(x => x == null)) yield break;
        targetCanvas.ForEach(x => x.alpha = 0);

        startTime = Time.time;
        currentTime = Time.time;
        function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        if (BaseCharacterPanelRectTransform == null) yield break;
        // Starts from the panel's current Y, which after SelectMaterialsAsync is the lowered,
        // visible position, and eases back up to the hidden default.
        var from = BaseCharacterPanelRectTransform.anchoredPosition.y;
        var to = _defaultBaseCharacterPrefabAnchoredPositionY;
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var currentY = function.Calculate(from, to, percentage);
            if (BaseCharacterPanelRectTransform == null) yield break;
            BaseCharacterPanelRectTransform.anchoredPosition =
                new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (BaseCharacterPanelRectTransform == null) yield break;
        BaseCharacterPanelRectTransform.anchoredPosition =
            new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, to);
        BaseCharacterPanelRectTransform.gameObject.SetActive(false);

        //確認画面
        startTime = Time.time;
        currentTime = Time.time;
        function = EasingFunctionFactory.Create(EaseType.Linear);
        // Sets the window to transparent before it fades in, so that it never shows at a leftover
        // opacity for a frame.
        FusionConfirmPrefabCanvasGroup.alpha = 0;
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = function.Calculate(0, 1, percentage);
            if (FusionConfirmPrefabCanvasGroup == null) yield break;
            FusionConfirmPrefabCanvasGroup.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (FusionConfirmPrefabCanvasGroup == null) yield break;
        FusionConfirmPrefabCanvasGroup.alpha = 1;
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    /// <summary>
    /// Reverses ShowConfirmCoroutine step by step: fade the confirm window out, slide the base
    /// character panel back into view, fade the list groups for animationType back in, and only
    /// then deactivate the confirm controller's object.
    /// </summary>
    private IEnumerator HideConfirmCoroutine(IObserver<Unit> observer, CancellationToken cancel, AnimationType animationType)
    {
        var fadeOutFunction = EasingFunctionFactory.Create(EaseType.Linear);
        var startTime = Time.time;
        var currentTime = Time.time;
        FusionConfirmPrefabCanvasGroup.alpha = 1;
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = fadeOutFunction.Calculate(1, 0, percentage);
            if (FusionConfirmPrefabCanvasGroup == null) yield break;
            FusionConfirmPrefabCanvasGroup.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (FusionConfirmPrefabCanvasGroup == null) yield break;
        FusionConfirmPrefabCanvasGroup.alpha = 0;

        //強化先キャラを表示
        BaseCharacterPanelRectTransform.gameObject.SetActive(true);
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        startTime = Time.time;
        currentTime = Time.time;
        var from = _defaultBaseCharacterPrefabAnchoredPositionY;
        // This is the same shown position that ShowBaseCharacterPrefab uses, reached here over
        // AnimationSpeedConfirm instead of AnimationSpeed.
        var to = _defaultBaseCharacterPrefabAnchoredPositionY - _defaultBaseCharacterPrefabHeight;
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var currentY = function.Calculate(from, to, percentage);
            if (BaseCharacterPanelRectTransform == null) yield break;
            BaseCharacterPanelRectTransform.anchoredPosition =
                new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, currentY);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (BaseCharacterPanelRectTransform == null) yield break;
        BaseCharacterPanelRectTransform.anchoredPosition =
            new Vector3(BaseCharacterPanelRectTransform.anchoredPosition.x, to);


        //退避してたパネルを表示
        var fadeInFunction = EasingFunctionFactory.Create(EaseType.Linear);
        startTime = Time.time;
        currentTime = Time.time;
        var targetCanvas = animationType == AnimationType.Fusion
            ? new []{CharacterPanelCanvasGroup}
            : new []{PlusItemPanelCanvasGroup, SelectedPlusItemPanelCanvasGroup};
        
        // Starts the groups at transparent so the fade-in runs from 0 no matter what alpha they
        // had before.
        targetCanvas.ForEach(x => x.alpha = 0);
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = fadeInFunction.Calculate(0, 1, percentage);
            if (targetCanvas.Any(x => x == null)) yield break;
            targetCanvas.ForEach(x => x.alpha = alpha);
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (targetCanvas.Any(x => x == null)) yield break;
        targetCanvas.ForEach(x => x.alpha = 1);
        
        // The confirm object is only deactivated after every phase has finished; if the coroutine
        // is cancelled earlier, it stays active at whatever alpha it had reached.
        FusionConfirmPrefabController.gameObject.SetActive(false);
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
    
    /// <summary>
    /// 表示されているキャラリストの高さを調節する
    /// </summary>
    private IEnumerator AdjustHeightCharacterListPanel(IObserver<Unit> observer, CancellationToken cancel, float from,
        float to)
    {
        // 実行中のタイマー起動時刻
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = from < to ? EasingFunctionFactory.Create(EaseType.EaseOutExpo) : EasingFunctionFactory.Create(EaseType.EaseInExpo);
        while (currentTime < startTime + AnimationSpeed)
        {
            if (cancel.IsCancellationRequested) yield break;
            
            var percentage = (currentTime - startTime) / AnimationSpeed;
            var currentHeight = function.Calculate(from, to, percentage);
            if (CharacterPanelRectTransform == null) yield break;
            // Rebuilds the vector with the current x so that only the top offset changes.
            CharacterPanelRectTransform.offsetMax =
                new Vector2(CharacterPanelRectTransform.offsetMax.x, currentHeight);
            currentTime += Time.deltaTime;
            yield return null;
        }
            
        if (CharacterPanelRectTransform == null) yield break;
        CharacterPanelRectTransform.offsetMax = new Vector3(CharacterPanelRectTransform.offsetMax.x,
            to);
        
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
    
    /// <summary>
    /// Three steps one after another: fade the character list out, activate the plus item panel and
    /// wait for the singleton manager to build the list, then fade the plus panel in. Each fade
    /// takes AnimationSpeedConfirm seconds.
    /// </summary>
    private IEnumerator ShowPlusItemListCoroutine(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.Linear);
        
        //キャラリストを非表示
        CharacterPanelCanvasGroup.alpha = 1;
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = function.Calculate(1, 0, percentage);
            if (CharacterPanelCanvasGroup == null) yield break;
            CharacterPanelCanvasGroup.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }
        if (CharacterPanelCanvasGroup == null) yield break;
        CharacterPanelCanvasGroup.alpha = 0;

        // The panel is made transparent before it is activated, so the list stays invisible while
        // its items are being created.
        PlusItemPanelCanvasGroup.alpha = 0;
        
        //プラスアイテムリストを表示
        PlusItemPanelCanvasGroup.gameObject.SetActive(true);
        // Hands the coroutine to StartCoroutine and waits for it, so the fade-in only starts once
        // InstantiatePlusItemList has finished.
        yield return StartCoroutine(SingletonMonoBehaviour<UIPartyPlusManager>.Instance.InstantiatePlusItemList());
        
        startTime = Time.time;
        currentTime = Time.time;
        function = EasingFunctionFactory.Create(EaseType.Linear);
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = function.Calculate(0, 1, percentage);
            if (PlusItemPanelCanvasGroup == null) yield break;
            PlusItemPanelCanvasGroup.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (PlusItemPanelCanvasGroup == null) yield break;
        PlusItemPanelCanvasGroup.alpha = 1;
           
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
    
    /// <summary>
    /// The reverse of ShowPlusItemListCoroutine: fade the plus item list out, fade the character
    /// list back in, then deactivate the plus panel. Nothing is destroyed here, so the items that
    /// were created stay under the inactive panel.
    /// </summary>
    private IEnumerator HidePlusItemListCoroutine(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        var function = EasingFunctionFactory.Create(EaseType.Linear);
        
        //アイテムリストを非表示
        PlusItemPanelCanvasGroup.alpha = 1;
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = function.Calculate(1, 0, percentage);
            if (PlusItemPanelCanvasGroup == null) yield break;
            PlusItemPanelCanvasGroup.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }
        if (PlusItemPanelCanvasGroup == null) yield break;
        PlusItemPanelCanvasGroup.alpha = 0;

        startTime = Time.time;
        currentTime = Time.time;
        function = EasingFunctionFactory.Create(EaseType.Linear);
        // Starting from 0 keeps the character list from appearing at full opacity for a frame
        // before it fades in.
        CharacterPanelCanvasGroup.alpha = 0;
        
        while (currentTime < startTime + AnimationSpeedConfirm)
        {
            if (cancel.IsCancellationRequested) yield break;

            var percentage = (currentTime - startTime) / AnimationSpeedConfirm;
            var alpha = function.Calculate(0, 1, percentage);
            if (CharacterPanelCanvasGroup == null) yield break;
            CharacterPanelCanvasGroup.alpha = alpha;
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (CharacterPanelCanvasGroup == null) yield break;
        CharacterPanelCanvasGroup.alpha = 1;
        
        // Deactivation comes last, after both fades; if the coroutine is cancelled earlier, the
        // panel stays active at alpha 0.
        PlusItemPanelCanvasGroup.gameObject.SetActive(false);
        
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
