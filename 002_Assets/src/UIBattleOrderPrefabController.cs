/*
 * One badge in the multi-play turn order. It shows an "nP" label and a shortened user name, and it
 * switches between its friend-turn and my-turn looks through Animator triggers. IsMyTurn changes
 * only in the two methods called by animation events, so callers see the new state only once the
 * animation reaches them. OnHide and OnMove are coroutines the order controller runs when a player
 * leaves, and OnMove needs UiOrderController to be assigned first.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleOrderPrefabController : MonoBehaviour
{
    /// <summary>
    /// Distance in anchored-position units that OnMove shifts the badge left.
    /// </summary>
    private const float Width = 80;
    public UIBattleOrderController UiOrderController { get; set; }
    public Image BackGroundImage;
    public Image ForeGroundImage;
    public Text TopText;
    public Text BottomText;
    public RectTransform SelfRectTransform;
    public Animator SelfAnimator;
    private readonly Color32 _friendTurnImageColor = new Color32(0, 0, 0, 200);
    private readonly Color32 _friendTurnFontColor = new Color32(255, 255, 255, 150);

    public int OrderNumber { get; private set; }

    public bool IsMyTurn { get; private set; }

    private int SelfUid { get; set; }

    public bool IsMine
    {
        get { return SelfUid == BattleDataHolder.Instance.Uid; }
    }

    private enum AnimatorParameter
    {
        IsMyTurn,
        IsFriendTurn,
    }

    public void SetData(int uid, int orderNumber, string userName)
    {
        SelfUid = uid;
        OrderNumber = orderNumber;
        TopText.text = $"{orderNumber}P";
        // Names longer than three characters are cut to three plus a dot, so "Alexander" becomes
        // "Ale.".
        BottomText.text = userName.Length <= 3 ? userName : userName.Substring(0, 3) + ".";
        // Every badge starts with its background hidden and the semi-transparent friend-turn
        // colors.
        BackGroundImage.gameObject.SetActive(false);
        ForeGroundImage.gameObject.SetActive(true);
        ForeGroundImage.color = _friendTurnImageColor;
        TopText.color = _friendTurnFontColor;
        BottomText.color = _friendTurnFontColor;
    }

    public void SetRestPlayTime()
    {
        // The local player's badge shows the remaining time truncated to whole seconds, so 12.7
        // becomes "12". Other badges keep their "nP" label, and the number only updates when this
        // method is called again.
        TopText.text = IsMine
            ? ((int) BattleManager.Instance.Turn.RestPlayTime).ToString()
            : $"{OrderNumber}P";
    }

    public void OnChangeMyTurn()
    {
        SelfAnimator.SetTrigger(nameof(AnimatorParameter.IsMyTurn));
    }

    public void OnChangeFriendTurn()
    {
        SelfAnimator.SetTrigger(nameof(AnimatorParameter.IsFriendTurn));
    }

    // アニメーションと関連づけ
    void OnChangeMyTurnEnd()
    {
        SetRestPlayTime();
        IsMyTurn = true;
    }

    // アニメーションと関連づけ
    void OnChangeFriendTurnEnd()
    {
        TopText.text = $"{OrderNumber}P";
        IsMyTurn = false;
    }

    public IEnumerator OnHide()
    {
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseOutElastic);
        const float duration = 0.8f;
        var startTime = Time.time;
        var currentTime = Time.time;
        while (currentTime < startTime + duration)
        {
            var percentage = (currentTime - startTime) / duration;
            // The size eases from 1 to 0 over 0.8 seconds of game time; at 0.4 seconds the
            // progress is 0.5. The loop ends before the progress reaches 1, so the object is
            // deactivated afterwards.
            var size = easingFunction.Calculate(1f, 0f, percentage);
            SelfRectTransform.sizeDelta = new Vector2(size, size);
            currentTime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
        yield return null;
    }

    public IEnumerator OnMove()
    {
        // The grid layout is disabled so it does not reposition the badge during the slide. It is
        // re-enabled after the final position is set, and a badge at x = 160 ends at 80.
        UiOrderController.SelfGridLayoutGroup.enabled = false;
        var startPositionX = SelfRectTransform.anchoredPosition.x;
        var endPositionX = SelfRectTransform.anchoredPosition.x - Width;
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInExpo);
        const float duration = 0.8f;
        var startTime = Time.time;
        var currentTime = Time.time;
        while (currentTime < startTime + duration)
        {
            var percentage = (currentTime - startTime) / duration;
            var positionX = easingFunction.Calculate(startPositionX, endPositionX, percentage);
            SelfRectTransform.anchoredPosition = new Vector2(positionX, SelfRectTransform.anchoredPosition.y);
            currentTime += Time.deltaTime;
            yield return null;
        }

        SelfRectTransform.anchoredPosition = new Vector2(endPositionX, SelfRectTransform.anchoredPosition.y);
        UiOrderController.SelfGridLayoutGroup.enabled = true;
        yield return null;
    }
}
