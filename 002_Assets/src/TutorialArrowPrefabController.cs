/*
 * Positions a tutorial arrow over UI targets and bobs it up and down while it is active. The Set
 * methods move the outer CurrentTransform and activate the object first, which fires OnEnable and
 * starts ArrowAnimation. The animation only moves the inner ArrowTransform vertically between 0
 * and 40, so placement and bobbing never overwrite each other. Deck positions without a fixed spot
 * hide the arrow.
 */
using System.Collections;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UnityEngine;

public class TutorialArrowPrefabController : MonoBehaviour
{
    /// <summary>
    /// Seconds per half of the bob, measured in real time.
    /// </summary>
    private const float ProcTime = 0.6F;
    private const float MinPos = 0F;
    private const float MaxPos = 40F;

    public RectTransform CurrentTransform;
    public RectTransform ArrowTransform;

    private void OnEnable()
    {
        StartCoroutine(ArrowAnimation());
    }

    public void SetArrowCursor(Vector2 position)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        CurrentTransform.localPosition = position;
    }

    public void SetArrowCursorFlexible(Vector2 position)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        CurrentTransform.position = position;
        // Lifts the cursor above the target by 80% of its own height; for example, a height of 50
        // raises it 40 units.
        CurrentTransform.anchoredPosition = new Vector2(CurrentTransform.anchoredPosition.x, CurrentTransform.anchoredPosition.y + CurrentTransform.sizeDelta.y * 0.8F);
    }

    public void SetCommandCursor(DeckPosition deckPosition)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        switch (deckPosition)
        {
            case DeckPosition.Position1:
                CurrentTransform.localPosition = new Vector2(0F, -240F);
                break;
            case DeckPosition.Position3:
                CurrentTransform.localPosition = new Vector2(0, -440);
                break;
            // Positions without a fixed spot hide the arrow, which also stops its animation
            // coroutine.
            default:
                gameObject.SetActive(false);
                break;
        }
    }

    public void SetEnemyCursor(DeckPosition deckPosition)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        switch (deckPosition)
        {
            case DeckPosition.Position1:
                CurrentTransform.localPosition = new Vector2(-350F, 590F);
                break;
            case DeckPosition.Position2:
                CurrentTransform.localPosition = new Vector2(-140F, 540F);
                break;
            case DeckPosition.Position3:
                CurrentTransform.localPosition = new Vector2(-200F, 260F);
                break;
            case DeckPosition.Position4:
                CurrentTransform.localPosition = new Vector2(-400F, 340F);
                break;
            default:
                gameObject.SetActive(false);
                break;
        }
    }

    public IEnumerator ArrowAnimation()
    {
        while (true)
        {
            // Each pass hands the up half and the down half to StartCoroutineContinue and waits on
            // it before repeating.
            yield return this.StartCoroutineContinue(new[]
            {
                ExecuteAnimation(MinPos, MaxPos),
                ExecuteAnimation(MaxPos, MinPos)
            }, null);
        }
    }

    private IEnumerator ExecuteAnimation(float startVal, float endVal)
    {
        var startTime = Time.realtimeSinceStartup;
        float currentTime = Time.realtimeSinceStartup;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutQuart);

        while (currentTime < startTime + ProcTime)
        {
            // After 0.3 s this gives 0.5; the loop ends before reaching 1, so the last frame may
            // stop just short of endVal.
            float percentage = (currentTime - startTime) / ProcTime;

            var pos = easingFunction.Calculate(startVal, endVal, percentage);
            ArrowTransform.localPosition = new Vector2(0F, pos);

            // Sets currentTime to the real clock, so Time.timeScale changes such as pausing don't
            // freeze the bob.
            currentTime += (Time.realtimeSinceStartup - currentTime);
            yield return null;
        }
    }
}
