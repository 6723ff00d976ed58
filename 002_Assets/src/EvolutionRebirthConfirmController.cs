/*
 * Runs a horizontally scrolled confirmation screen that has one page for each transform (evolution
 * and/or rebirth) the chosen character can take. Set checks the character id against id lists
 * built from the manager's masters and rebuilds the pages. The SetDataToScrollView callback
 * records each page's controller by type and in page order. Set then prepares each page and picks
 * the current type from the shown page index. Start watches drag and move state: it disables
 * buttons while dragging, and after a drag it maps the page to a type and re-enables them.
 * IncrementAnimationAsync counts the level and gold texts up to their targets and reports to an
 * observer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Character;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;

public partial class EvolutionRebirthConfirmController : MonoBehaviour
{
    public UIScrollViewController UIScrollViewController;

    public GameObject ConfirmPrefab;

    public Button BackButton;

    [Header("レベル変動")]
    public Text AfterLevelLabel;
    public Text AfterLevelText;

    [Header("消費ゴールド")]
    public Text UseGoldLabel;
    public Text UseGoldText;

    [Header("実行後所持ゴールド")]
    public Text AfterGoldLabel;
    public Text AfterGoldText;

    public Button ExecuteButton;
    public Text ExecuteButtonText;

    public TransformType CurrentTransformType { get; private set; }

    /// <summary>
    /// Both id arrays are built on the first Set call and reused on every later call.
    /// </summary>
    private int[] _possibleEvolutionCharacterIds;
    private int[] _possibleRebirthCharacterIds;
    /// <summary>
    /// Dictionary.Add throws on a duplicate type, so Set clears this before the scroll view adds
    /// pages again.
    /// </summary>
    private readonly Dictionary<TransformType, EvolutionRebirthConfirmPrefabController> _prefabControllers = new Dictionary<TransformType, EvolutionRebirthConfirmPrefabController>();
    /// <summary>
    /// SetDataToScrollView appends in page creation order, so a scroll view page index is also an
    /// index into this list.
    /// </summary>
    private readonly List<TransformType> _pageTypes = new List<TransformType>();
    private IDisposable _incrementDisposable;

    private IEnumerator Start()
    {
        // Anonymous types compare by value, so DistinctUntilChanged lets a value through only when
        // IsDragging or IsMoving actually changes.
        this.UIScrollViewController.ObserveEveryValueChanged(x => new { IsDragging = x.IsDragging.Value, IsMoving = x.IsMoving.Value })
            .DistinctUntilChanged()
            .Subscribe(
                x =>
                {
                    if (x.IsDragging)
                    {
                        this.ExecuteButton.enabled = false;
                        this.BackButton.enabled = false;

                        this._prefabControllers.ForEach((controller) =>
                        {
                            controller.Value.SetEnabledButtons(false);
                        });
                    }
                    else
                    {
                        var beforeType = this.CurrentTransformType;
                        // The page index of the scroll view is looked up in the types in the
                        // order their pages were added.
                        var pageIndex = (int)UIScrollViewController.CurrentContent.Value;
                        // An index outside the list yields None. For example, with pages
                        // [Evolution, Rebirth] and index 1, the type becomes Rebirth.
                        this.CurrentTransformType = pageIndex >= 0 && pageIndex < this._pageTypes.Count ? this._pageTypes[pageIndex] : TransformType.None;
                        if (beforeType != this.CurrentTransformType)
                        {
                            // The information is refreshed only when the page actually changed,
                            // not after every drag that settles on the same page.
                            this.SetInfomation(true);
                        }

                        this.BackButton.enabled = true;

                        this._prefabControllers.ForEach((controller) =>
                        {
                            controller.Value.SetEnabledButtons(true);
                        });
                    }
                },
                ex =>
                {
                },
                () =>
                {
                    // When the watched stream completes, the manager returns to the character
                    // list.
                    SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.SwitchToCharacterList();
                });

        yield break;
    }

    private void SetDataToScrollView(GameObject targetObj, TransformType executeType, int index)
    {
        var controller = targetObj.GetComponent<EvolutionRebirthConfirmPrefabController>();
        // Each created page must have a distinct type, or Add throws.
        this._prefabControllers.Add(executeType, controller);
        this._pageTypes.Add(executeType);
    }

    /// <summary>
    /// チェンジ用引数セット
    /// </summary>
    /// <param name="baseEquipCharacter">基準キャラクター</param>
    /// <param name="doInitPosition">UIScrollViewリセットフラグ</param>
    public IEnumerator Set(UserEquipCharacterDto baseEquipCharacter, bool doInitPosition)
    {
        // These are cleared before the early exit, so a character with no transform leaves both
        // collections empty.
        _prefabControllers.Clear();
        _pageTypes.Clear();

        var manager = SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance;
        //進化と転化に選択中キャラクターが含まれるか判定
        bool inEvolution;
        bool inRebirth;

        //キャンセル用Topを期初化
        CurrentTransformType = TransformType.None;

        //進化対象に調査中のキャラが含まれるかをチェック
        if (_possibleEvolutionCharacterIds == null)
        {
            // The ids are taken from the masters' CharacterId values, and duplicates are harmless
            // for Contains.
            _possibleEvolutionCharacterIds = manager.EvolutionMasters
                .Select(x => x.CharacterId)
                .ToArray();
        }
        inEvolution = _possibleEvolutionCharacterIds.Contains(baseEquipCharacter.CharacterId);

        //転化対象に調査中のキャラが含まれるかをチェック
        if (_possibleRebirthCharacterIds == null)
        {
            _possibleRebirthCharacterIds = manager.RebirthMasters
                .Select(x => x.CharacterId)
                .ToArray();
        }
        inRebirth = _possibleRebirthCharacterIds.Contains(baseEquipCharacter.CharacterId);

        //基準キャラ 進化と転化の両方に含まれない場合
        if (!inEvolution && !inRebirth)
        {
            // This exits with CurrentTransformType None and nothing registered, and the scroll
            // view is left untouched.
            yield break;
        }
        
        // The scroll view is cleared before pages are added, so the added pages replace those
        // from the previous character. Evolution is added before Rebirth, so when both exist
        // Evolution is the first page.
        this.UIScrollViewController.ClearContents();
        var transformTypes = new List<TransformType>();
        if (inEvolution) transformTypes.Add(TransformType.Evolution);
        if (inRebirth) transformTypes.Add(TransformType.Rebirth);
        // The caller waits until every page exists, because the callback fills _prefabControllers
        // and _pageTypes while the pages are created.
        yield return StartCoroutine(this.UIScrollViewController.CreateScrollView(transformTypes, this.ConfirmPrefab, this.SetDataToScrollView, ScrollViewType.Horizontal));

        // The loop walks a snapshot of the dictionary, so each page is set up one after another
        // with its own type.
        foreach (var controller in this._prefabControllers.ToArray())
        {
            yield return StartCoroutine(controller.Value.Set(baseEquipCharacter, controller.Key));
        }

        if (doInitPosition)
        {
            this.UIScrollViewController.ResetPosition();
        }

        // The shown page's figures are filled in once every page is ready.
        var shownIndex = this.UIScrollViewController.CurrentContent.Value;
        // The same bounds check as in Start maps the shown page index to a type.
        this.CurrentTransformType = shownIndex >= 0 && shownIndex < this._pageTypes.Count ? this._pageTypes[shownIndex] : TransformType.None;
        this.SetInfomation(true);
    }

    private void SwitchExecuteButton()
    {
        // GetValueOrDefault returns null for None or for a type with no page, and that ends the
        // method.
        var controller = this._prefabControllers.GetValueOrDefault(this.CurrentTransformType);
        if (controller == null)
        {
            return;
        }
        var canvasGroup = this.ExecuteButton.GetComponent<CanvasGroup>();

        var blink = this.ExecuteButton.GetComponent<BlinkButtonController>();
        // A page that can execute gets the blinking, fully visible button. Otherwise the button is
        // stopped and dimmed.
        if (controller.CanExecute)
        {
            blink.StartAnimation();
            canvasGroup.alpha = ClientConst.EnabledAlpha;
        }
        else
        {
            blink.StopAnimation();
            canvasGroup.alpha = ClientConst.DisabledAlpha;
        }

        // Turning off enabled blocks clicks, while the alpha only changes how the button looks.
        this.ExecuteButton.enabled = controller.CanExecute;
    }

    private void PlayAlertVoice()
    {
        // With no page for the current type, no voice is played.
        var controller = this._prefabControllers.GetValueOrDefault(this.CurrentTransformType);
        if (controller == null)
        {
            return;
        }

        controller.PlayAlertVoice();
    }

    private void Execute()
    {
        // None matches neither case, so no dialog opens.
        switch (this.CurrentTransformType)
        {
            case TransformType.Evolution:
                // The confirm button runs the manager's ExecuteEvolutionApi, and the cancel button
                // gets no callback.
                NoticeManager.Instance.CreateNoticeShort(
                    "実行確認",
                    string.Join(Environment.NewLine, new[] { "キャラクターを進化させます。", "よろしいですか？" }),
                    "進化",
                    SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.ExecuteEvolutionApi,
                    "キャンセル",
                    null);
                break;
            case TransformType.Rebirth:
                // This matches the evolution case except for the text and the manager's
                // ExecuteRebirthApi callback.
                NoticeManager.Instance.CreateNoticeShort(
                    "実行確認",
                    string.Join(Environment.NewLine, new[] { "キャラクターを転化させます。", "よろしいですか？" }),
                    "転化",
                    SingletonMonoBehaviour<UIPartyEvolutionRebirthManager>.Instance.ExecuteRebirthApi,
                    "キャンセル",
                    null);
                break;
        }
    }

    /// <summary>
    /// The signature fits UniRx Observable.FromCoroutine, which supplies the observer and the
    /// cancellation token.
    /// </summary>
    public IEnumerator IncrementAnimationAsync(IObserver<Unit> observer, CancellationToken cancel, int toLevel, int toGold, int toAfterGold)
    {
        // After-gold counts from the player's current gold. Level and used gold count from zero.
        var fromGold = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Gold;

        var startTime = Time.time;
        var currentTime = Time.time;

        var easingFunction = EasingFunctionFactory.Create(EaseType.Linear);

        // Init Gold Param Text
        this.AfterLevelText.text = this.AfterGoldText.text = this.UseGoldText.text = string.Empty;

        // The loop runs about 0.3 seconds of frames. Cancelling skips the rest and goes straight
        // to the final values.
        while (currentTime < startTime + 0.3f && !cancel.IsCancellationRequested)
        {
            try
            {
                // Halfway through, at 0.15 seconds, percentage is 0.5. With linear easing and
                // toLevel 40 that gives 20, and the cast truncates any fraction.
                var percentage = (currentTime - startTime) / 0.3f;
                var level = (int)easingFunction.Calculate(0, toLevel, percentage);
                var gold = (int)easingFunction.Calculate(0, toGold, percentage);
                var afterGold = (int)easingFunction.Calculate(fromGold, toAfterGold, percentage);
                if (this.AfterLevelText != null) { this.AfterLevelText.text = level.ToString(); }
                if (this.UseGoldText != null) { this.UseGoldText.text = gold.ToString(); }
                // A negative balance is wrapped in a red rich-text tag, so for example -500 shows
                // in red.
                if (this.AfterGoldText != null) { this.AfterGoldText.text = afterGold >= 0 ? afterGold.ToString() : string.Format("<color=red>{0}</color>", afterGold); }
                // Time advances by deltaTime each frame, so the last frame before the loop ends
                // can land slightly short of 0.3.
                currentTime += Time.deltaTime;
            }
            catch (Exception ex)
            {
                // An error goes to the observer and ends the coroutine, so OnCompleted is never
                // called.
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }

        try
        {
            // The exact targets are written after the loop, even when it was cancelled, so
            // truncation in the loop never leaves a wrong final figure.
            if (this.AfterLevelText != null) { this.AfterLevelText.text = toLevel.ToString(); }
            if (this.UseGoldText != null) { this.UseGoldText.text = toGold.ToString(); }
            if (this.AfterGoldText != null) { this.AfterGoldText.text = toAfterGold >= 0 ? toAfterGold.ToString() : string.Format("<color=red>{0}</color>", toAfterGold); }
        }
        catch (Exception ex)
        {
            observer.OnError(ex);
            yield break;
        }

        // The observer gets exactly one Unit and then completion.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
