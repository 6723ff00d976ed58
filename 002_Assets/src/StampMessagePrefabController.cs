/*
 * Shows a chat stamp as a pop-in over the battle screen, floats it upward while fading it out, and
 * then reuses the same object as a row in the stamp log. SetSprite fills in the image and the
 * sender name and turns the grid layout off. OnShowAsync and OnHideAsync are coroutines that take
 * an observer and a cancellation token: they report success through OnNext and OnCompleted, send
 * errors to OnError, and stop without any signal when cancelled. The end of OnHideAsync calls
 * SendStampLog, which turns the grid back on and moves the object under the log view.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.EasingFunctions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class StampMessagePrefabController : MonoBehaviour
{
    // スタンプ表示を始める大きさ
    const float ShowScale = 1f;
    // スタンプ非表示を始める大きさ
    const float HideScale = 0f;
    // 表示を始めるアルファ値
    const float ShowAlpha = 1f;
    // 非表示を始めるアルファ値
    const float HideAlpha = 0f;

    // スタンプの動くオフセット
    readonly Vector2 _hideEndOffset = new Vector2(0, 120);
    // スタンプ表示時間
    const float ShowTime = 0.45f;
    // スタンプの非表示終了時間
    const float HideAfterTime = 0.45f;

    public GameObject LabelArea;
    public GridLayoutGroup CurreLayoutGroup;
    public Text TimeCountLabel;
    public Text UserNameLabel;
    public Text SendUserNameLabel;
    public Image StampImage;
    public RectTransform StampRectTransform;
    public RectTransform SendUserNameRectTransform;

    // ここからはSetSpriteで文言を送信してスタンプメッセージを作る
    public void SetSprite(Sprite sprite, string userName)
    {
        // The grid stays off while the stamp animates and is turned on again only in SendStampLog,
        // once the object becomes a log row.
        CurreLayoutGroup.enabled = false;
        StampImage.sprite = sprite;
        // A name longer than BattleConst.MaxLengthUserName is cut to that many characters followed
        // by "."; with a limit of 8, a 10-character name shows as its first 8 characters plus ".".
        SendUserNameLabel.text = userName.Length <= BattleConst.MaxLengthUserName ? userName : userName.Substring(0, BattleConst.MaxLengthUserName) + ".";
        SendUserNameLabel.gameObject.SetActive(true);
    }

    // スタンプ縮小表示
    public IEnumerator OnShowAsync(IObserver<Unit> observer, CancellationToken cancel)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        // EaseInOutBack overshoots its range, so the scale can briefly go past 0 or 1 during the
        // pop-in.
        var easingFunction = EasingFunctionFactory.Create(EaseType.EaseInOutBack);

        // Alpha値を設定し、画像を表示
        SetImageAlpha(ShowAlpha);
        SetSendUserNameAlpha(ShowAlpha);

        while (currentTime < startTime + ShowTime)
        {
            // A cancelled show ends the coroutine without calling OnNext or OnCompleted.
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                // Time advances by accumulated Time.deltaTime, so progress runs from 0 toward 1;
                // for example, 0.225 s into the 0.45 s show gives 0.5.
                var percentage = (currentTime - startTime) / ShowTime;
                var scale = easingFunction.Calculate(0f, 1f, percentage);
                SetImageScale(scale);
                SetSendUserNameScale(scale);
                currentTime += Time.deltaTime;
            }
            catch (System.Exception ex)
            {
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }

        // The last eased frame can stop short of 1, so the final scale is set to exactly 1 before
        // the observer is told.
        SetImageScale(1f);
        SetSendUserNameScale(1f);
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    // スタンプ縮小非表示
    public IEnumerator OnHideAsync(IObserver<Unit> observer, CancellationToken cancel, int userId, string userName)
    {
        var startTime = Time.time;
        var currentTime = Time.time;
        // The stamp rises in a straight line by _hideEndOffset with x kept fixed, for example from
        // (0, 50) to (0, 170), while alpha eases from 1 to 0 with EaseOutCubic.
        Vector2 startPosition = StampRectTransform.anchoredPosition;
        Vector2 endPosition = StampRectTransform.anchoredPosition + _hideEndOffset;
        var moveUp = EasingFunctionFactory.Create(EaseType.Linear);
        var hide = EasingFunctionFactory.Create(EaseType.EaseOutCubic);

        while (currentTime < startTime + HideAfterTime)
        {
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }

            try
            {
                var percentage = (currentTime - startTime) / HideAfterTime;
                var positionY = moveUp.Calculate(startPosition.y, endPosition.y, percentage);
                StampRectTransform.anchoredPosition = new Vector2(startPosition.x, positionY);
                var alpha = hide.Calculate(ShowAlpha, HideAlpha, percentage);

                // Alpha値を設定
                SetImageAlpha(alpha);
                SetSendUserNameAlpha(alpha);

                currentTime += Time.deltaTime;
            }
            catch (System.Exception ex)
            {
                // Even on error, the stamp is snapped to its end position and deactivated before
                // the error goes to the observer.
                StampRectTransform.anchoredPosition = endPosition;
                gameObject.SetActive(false);
                observer.OnError(ex);
                yield break;
            }
            yield return null;
        }

        try
        {
            StampRectTransform.anchoredPosition = endPosition;
            // The stamp is deactivated here, and SendStampLog later reactivates it under the log
            // view.
            gameObject.SetActive(false);
        }
        catch (System.Exception ex)
        {
            observer.OnError(ex);
            yield break;
        }

        // Completion is signalled before the stamp becomes a log entry, so the observer sees
        // OnCompleted first and any SendStampLog error afterwards.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
        try
        {
            SendStampLog(userId, userName);
        }
        catch (System.Exception ex)
        {
            observer.OnError(ex);
        }
    }

    /// <summary>
    /// 送信者名、ImageのAlpha値を変更し表示/非表示をする
    /// </summary>
    /// <param name="alpha"></param>
    void SetImageAlpha(float alpha)
    {
        // Unity's bool conversion also treats a destroyed Image as false, so the method returns
        // for a destroyed image as well as an unassigned one.
        if (!StampImage)
        {
            return;
        }

        StampImage.color = new Color(StampImage.color.r, StampImage.color.g, StampImage.color.b, alpha);
    }

    void SetSendUserNameAlpha(float alpha)
    {
        if (!SendUserNameLabel)
        {
            return;
        }

        // The RGB always comes from ClientConst.CommonYellowColor32, so any color set on the label
        // elsewhere is replaced and only the alpha changes.
        SendUserNameLabel.color = new Color(ClientConst.CommonYellowColor32.r, ClientConst.CommonYellowColor32.g, ClientConst.CommonYellowColor32.b, alpha);
    }

    /// <summary>
    /// ImageのScale値を変更し表示/非表示をする
    /// </summary>
    /// <param name="scale"></param>
    void SetImageScale(float scale)
    {
        if (!StampRectTransform)
        {
            return;
        }

        StampRectTransform.localScale = new Vector3(scale, scale, 1f);
    }

    void SetSendUserNameScale(float scale)
    {
        if (!SendUserNameRectTransform)
        {
            return;
        }

        SendUserNameRectTransform.localScale = new Vector3(scale, scale, 1f);
    }

   /// <summary>
   /// ここからは、スタンプの送信ならロジック
   /// </summary>
    void SendStampLog(int userId, string userName)
    {
        // Turns the floating stamp into a log row: it hides the sender label, re-enables the grid,
        // moves the object under StampLogViewContents without keeping its world position, and
        // makes it the first child.
        SendUserNameLabel.gameObject.SetActive(false);
        CurreLayoutGroup.enabled = true;
        gameObject.transform.SetParent(UIRootManager.Instance.StampLogViewContents.transform, false);
        gameObject.transform.SetAsFirstSibling();
        // A stamp whose userId matches the local user is aligned to the upper right, and its image
        // is moved before the labels.
        if (userId == GlobalObject.Instance.UserInfo.Uid)
        {
            CurreLayoutGroup.childAlignment = TextAnchor.UpperRight;
            StampImage.gameObject.transform.SetAsFirstSibling();
        }

        gameObject.SetActive(true);
        LabelArea.SetActive(true);
        // The time label shows NtpDateTime's current time in short time format.
        TimeCountLabel.text = NtpDateTime.Instance.Now.ToShortTimeString();
        UserNameLabel.text = userName;
        // The hide animation left alpha at 0, so the image and the label are set back to fully
        // opaque.
        SetImageAlpha(ShowAlpha);
        SetSendUserNameAlpha(ShowAlpha);
    }
}
