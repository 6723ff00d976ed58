/*
 * Runs panel transitions with a sliding title bar. SwitchPanel turns off the back key, runs the
 * optional onStart, readies the next panels as active but hidden, fades the current panels out in
 * parallel and deactivates them, then raises the title bar and, when a title is given, sets its
 * text and drops it. It then runs onBeforeFadeIn, fades the next panels in, runs onComplete and
 * turns the back key on again. The bar rests at y 1080 when raised and drops by its own height.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the tutorial step controllers and moves the shared title bar between its raised and
/// dropped positions.
/// </summary>
public class TutorialPanelPrefabController : MonoBehaviour
{
    private const float TitleAnimationSpeed = 0.2f;

    public TutorialNicknameController TutorialNicknameController;
    public TutorialDownloadController TutorialDownloadController;
    public TutorialCharacterSelectController TutorialCharacterSelectController;
    public TutorialStartController TutorialStartController;

    public GameObject TitlePanel;
    public Text TitleText;
    private bool _showTitle;

    private float _defaultTitlePanelLocalPositionY;
    private float _dropHeight;

    private void Start()
    {
        // The raised y is fixed at 1080, and the drop distance comes from the panel's height; a
        // bar 120 high comes to rest at y 960.
        var titlePaneRectTransform = TitlePanel.GetComponent<RectTransform>();
        _defaultTitlePanelLocalPositionY = 1080f;
        _dropHeight = titlePaneRectTransform.sizeDelta.y;
    }

    public IEnumerator SwitchPanel(
       GameObject[] current,
       GameObject[] next,
       string nextTitle = "",
       IEnumerator onStart = null,
       IEnumerator onBeforeFadeIn = null,
       IEnumerator onComplete = null)
    {
        // The back key stays off for the whole transition and is turned on again only after the
        // final step.
        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = false;

        if (onStart != null)
        {
            yield return StartCoroutine(onStart);
        }

        // A null array skips its fade; every object given is expected to carry a CanvasGroup.
        var currentCanvasGroups = current != null ? current.Select(x => x.GetComponent<CanvasGroup>()).ToArray() : null;
        var nextCanvasGroups = next != null ? next.Select(x => x.GetComponent<CanvasGroup>()).ToArray() : null;

        if (nextCanvasGroups != null)
        {
            // The panels are hidden and set to alpha 0 before activation, so they become active
            // without flashing visible.
            nextCanvasGroups.ForEach(x =>
            {
                x.Hide();
                x.alpha = 0;
                x.gameObject.SetActive(true);
            });
        }

        if (currentCanvasGroups != null)
        {
            yield return
                this.StartCoroutineParallel(currentCanvasGroups.Select(x => GlobalNavigatorController.HideCanvasCoroutine(x)).ToArray());

            // Current panels are deactivated only after all their fades have finished.
            current.ForEach(x => x.SetActive(false));
        }

        yield return StartCoroutine(SetTitle(nextTitle));

        if (onBeforeFadeIn != null)
        {
            yield return StartCoroutine(onBeforeFadeIn);
        }

        if (nextCanvasGroups != null)
        {
            yield return this.StartCoroutineParallel(nextCanvasGroups.Select(x => GlobalNavigatorController.ShowCanvasCoroutine(x)).ToArray());
        }

        if (onComplete != null)
        {
            yield return StartCoroutine(onComplete);
        }

        SingletonMonoBehaviour<GlobalSceneHistory>.Instance.BackKeyEnabled = true;
    }

    private IEnumerator SetTitle(string text)
    {
        // The bar is always raised first, even when the new title is empty.
        yield return StartCoroutine(UpTitlePanelCoroutine());

        // A null or empty title leaves the bar raised.
        _showTitle = !string.IsNullOrEmpty(text);

        if (_showTitle)
        {
            yield return this.StartCoroutineContinue(new[] { SetTitleText(text), DropTitlePanelCoroutine() });
        }
    }

    private IEnumerator SetTitleText(string title)
    {
        TitleText.text = title;

        yield return null;
    }

    private IEnumerator UpTitlePanelCoroutine()
    {
        var function = EasingFunctionFactory.Create(EaseType.EaseInExpo);

        var startTime = Time.time;
        // Each frame eases from the bar's current y toward 1080 until it reaches it, then the
        // final assignment snaps it to exactly 1080.
        while (TitlePanel.transform.localPosition.y < _defaultTitlePanelLocalPositionY)
        {
            var percentage = (Time.time - startTime) / TitleAnimationSpeed;
            var currentValue = function.Calculate(TitlePanel.transform.localPosition.y, _defaultTitlePanelLocalPositionY, percentage);
            TitlePanel.transform.localPosition =
                new Vector3(TitlePanel.transform.localPosition.x, currentValue);

            yield return null;
        }

        TitlePanel.transform.localPosition =
            new Vector3(TitlePanel.transform.localPosition.x, _defaultTitlePanelLocalPositionY);
    }

    private IEnumerator DropTitlePanelCoroutine()
    {
        // Guard so that the bar drops only while a title is meant to show.
        if (!_showTitle)
        {
            yield break;
        }

        var function = EasingFunctionFactory.Create(EaseType.EaseOutExpo);
        var startTime = Time.time;

        while (TitlePanel.transform.localPosition.y > _defaultTitlePanelLocalPositionY - _dropHeight)
        {
            var percentage = (Time.time - startTime) / TitleAnimationSpeed;
            // Unlike the raise, the drop eases from the fixed raised y, so it follows the same
            // curve every time.
            var currentValue = function.Calculate(
                _defaultTitlePanelLocalPositionY, _defaultTitlePanelLocalPositionY - _dropHeight, percentage);
            TitlePanel.transform.localPosition =
                new Vector3(TitlePanel.transform.localPosition.x, currentValue);

            yield return null;
        }

        // Snaps to the exact dropped position after the loop.
        TitlePanel.transform.localPosition =
            new Vector3(TitlePanel.transform.localPosition.x, _defaultTitlePanelLocalPositionY - _dropHeight);
    }
}
