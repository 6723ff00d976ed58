/*
 * Turn-order badge driven by UIOrderController. The top text holds the shortened user name, and
 * the bottom text holds the "nP" label or, on the local player's turn, the remaining time. The
 * order number used as the dictionary key is kept apart from the displayed number, so a slot taken
 * over by another user keeps its key but can show a different label. IsMyTurn changes only in the
 * animation-event methods, after the triggered animation reaches them.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using UnityEngine;
using UnityEngine.UI;

public class UIOrderPrefabController : MonoBehaviour
{
    private const float Width = 80;
    public UIOrderController UiOrderController { get; set; }
    public Image BackGroundImage;
    public Image ForeGroundImage;
    public Text TopText;
    public Text BottomText;
    public RectTransform SelfRectTransform;
    public Animator SelfAnimator;
    private readonly Color32 _friendTurnImageColor = new Color32(0, 0, 0, 200);
    private readonly Color32 _friendTurnFontColor = new Color32(255, 255, 255, 150);

    public int OrderNumber { get; private set; }

    /// <summary>
    /// This is the number shown as "nP". SetData makes it equal to OrderNumber, and only a later
    /// ChangeUser call can make the two differ.
    /// </summary>
    private int DisplayOrderNumber { get; set; }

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
        ChangeUser(uid, userName, orderNumber, orderNumber);
        // Every badge starts with its background hidden and the semi-transparent friend-turn
        // colors.
        BackGroundImage.gameObject.SetActive(false);
        ForeGroundImage.gameObject.SetActive(true);
        ForeGroundImage.color = _friendTurnImageColor;
        TopText.color = _friendTurnFontColor;
        BottomText.color = _friendTurnFontColor;
    }

    public void ChangeUser(int uid, string userName, int orderNumber, int displayOrderNumber)
    {
        SelfUid = uid;
        OrderNumber = orderNumber;
        DisplayOrderNumber = displayOrderNumber;
        // Names longer than three characters become the first three plus a dot, so "Alexander"
        // becomes "Ale.". ChangeUser leaves the colors and IsMyTurn untouched, so a replaced badge
        // keeps its current look.
        TopText.text = userName.Length <= 3 ? userName : userName.Substring(0, 3) + ".";
        BottomText.text = $"{displayOrderNumber}P";
    }

    public void SetRestPlayTime()
    {
        // The local player sees whole seconds, so 9.8 shows as "9", while other users see their
        // display label.
        BottomText.text = IsMine
            ? ((int) BattleManager.Instance.Turn.RestPlayTime).ToString()
            : $"{DisplayOrderNumber}P";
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
        // Uses the display number, so a taken-over slot shows its new label once its turn ends.
        BottomText.text = $"{DisplayOrderNumber}P";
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
            // The size eases from 1 to 0 over 0.8 seconds, advanced by Time.deltaTime, and the
            // object is deactivated after the loop.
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
        // The grid layout is turned off during the slide so it does not override the position. It
        // is restored after the badge snaps to its end, and a badge at x = 240 ends at 160.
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
