/*
 * Single entry point for notices. It picks the short or the long dialog, makes a new notice wait
 * for an open one, and tracks which one is open. CreateNotice ends any loading overlay and
 * restores the navigator canvas first. It then sends detail text longer than 100 characters to the
 * long dialog and everything else to the short one. When a notice is already open, each creating
 * coroutine asks it to close and polls IsActive before showing the new one. IsActive is set here
 * when a dialog opens and cleared by the dialog controllers when their hide animation ends.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// お知らせボタンマネージャー
/// </summary>
[DisallowMultipleComponent]
public class NoticeManager : MonoBehaviour
{
    /// <summary>
    /// The navigator canvas that CreateNotice shows again when it is nearly transparent or not
    /// interactable.
    /// </summary>
    public CanvasGroup GlobalNavigatorCanvasGroup;

    public NoticeShortController NoticeShortController;

    public NoticeLongController NoticeLongController;

    public bool IsActive { get; set; }

    /// <summary>
    /// Tells which dialog IsActive refers to; Close, OnClickCancel and OnClickOtherButton read it
    /// to pick the controller.
    /// </summary>
    private NoticeType CurrentNotice { get; set; }

    private static NoticeManager _instance;

    /// <summary>
    /// Unity calls this message after a scene load. Both dialogs are hidden so neither carries over
    /// into the new scene.
    /// </summary>
    protected virtual void OnLevelWasLoaded()
    {
        this.NoticeShortController.gameObject.SetActive(false);
        this.NoticeLongController.gameObject.SetActive(false);
    }

    // ネットワークエラー時
    public void HttpTimeout(UnityAction onClick)
    {
        var errorMessage = string.Join(Environment.NewLine, "通信がタイムアウトしました。", "通信環境の良いところで再度お試しください。");
        // The empty cancel text leaves only the retry button. A null onClick falls back to
        // OnClickCancel.
        CreateNotice("エラー", errorMessage, "再試行", onClick ?? OnClickCancel, string.Empty, null);
    }

    // ネットワークエラー時
    public void UnknownError(UnityAction onClick)
    {
        var errorMessage = string.Join(Environment.NewLine, "エラーが発生しました。", "しばらくたってから再度お試しください。");
        CreateNotice("エラー", errorMessage, "再試行", onClick ?? OnClickCancel, string.Empty, null);
    }

    // その他エラー時
    public void Error(string message, UnityAction onClick = null, string okButtonText = "閉じる")
    {
        CreateNotice("エラー", message, okButtonText, onClick ?? OnClickCancel, string.Empty, null);
    }

    // お知らせ生成
    // テキストの長さにより、long版、short版を切り替える
    public void CreateNotice(string titleText, string detailText, string okButtonText, UnityAction okButtonAction = null, string cancelButtonText = "", UnityAction cancelButtonAction = null)
    {
        // テキストが空白の場合
        if (string.IsNullOrEmpty(detailText))
            return;
        // メニュー等が無効状態の場合
        if (SingletonMonoBehaviour<GlobalNavigatorController>.Instance &&
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.IsLoading)
        {
            // Ends the loading state right away, so the notice is not shown while loading is still
            // running.
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoadingImmediately();
        }

        // An alpha below 0.1 or a canvas that is not interactable counts as hidden, and Show
        // restores it.
        if (Math.Abs(this.GlobalNavigatorCanvasGroup.alpha) < 0.1f || !this.GlobalNavigatorCanvasGroup.interactable)
        {
            CanvasGroupExtensions.Show(this.GlobalNavigatorCanvasGroup);
        }
        
        if (okButtonAction == null)
        {
            okButtonAction = OnClickCancel;
        }

        // テキストの長さによって出し分け
        if (detailText.Length > 100)
        {
            CreateNoticeLong(titleText, detailText, okButtonText, okButtonAction, cancelButtonText, cancelButtonAction, false);
        }
        else
        {
            CreateNoticeShort(titleText, detailText, okButtonText, okButtonAction, cancelButtonText, cancelButtonAction);
        }
    }

    /// <summary>
    /// Timed variant. isHide defaults to true, so the short dialog shows no buttons and hides
    /// itself after 2 s. completeAction goes to WaitCoroutine with a WaitForEndOfFrame, listed
    /// after the creating coroutine.
    /// </summary>
    public void CreateNoticeShort(string titleText, string detailText , bool isHide = true, UnityAction completeAction = null)
    {
        this.StartCoroutineContinue(
            new IEnumerator[]
            {
                CreateNoticeShortCoroutine(titleText, detailText, isHide),
                this.WaitCoroutine(new WaitForEndOfFrame(), completeAction)
            },
            null
        );
    }

    /// <summary>
    /// Only the short dialog is hidden here, without its action; CurrentNotice is not consulted.
    /// </summary>
    public void HideIfActive()
    {
        if (this.IsActive)
        {
            this.NoticeShortController.Hide(false);
        }
    }

    private IEnumerator CreateNoticeShortCoroutine(string titleText, string detailText,bool isHide)
    {
        if (this.IsActive)
        {
            // Close hides the open dialog without its action, and IsActive clears only when that
            // hide animation ends, hence the polling. Trace: waitCount goes from 0 to 6 with a 0.5
            // s wait each, so after 3.5 s the eighth check breaks and the new notice opens anyway.
            yield return StartCoroutine(this.Close());
            var waitCount = 0;
            while (IsActive)
            {
                if (waitCount > 6)
                {
                    break;
                }
                waitCount++;
                yield return new WaitForSeconds(0.5f);
            }
        }
        this.IsActive = true;
        CurrentNotice = NoticeType.Short;
        // All button texts are null, so no button shows, besides isHide already hiding them.
        NoticeShortController.Create(titleText, detailText, null, null, null, null, null, null, isHide);
    }

    // お知らせ生成 コルーチンでラップ(同時実行対策のためにコール可能)
    public void CreateNoticeShort(string titleText, string detailText, string okButtonText, UnityAction okButtonAction = null, string cancelButtonText = "", UnityAction cancelButtonAction = null , string otherButtonText = null, UnityAction otherButtonAction = null)
    {
        // Runs as a coroutine, so a caller can ask for a notice while another is open; the wait
        // happens inside the coroutine instead of blocking.
        this.StartCoroutine(CreateNoticeShortCoroutine(titleText, detailText, okButtonText, okButtonAction, cancelButtonText, cancelButtonAction,otherButtonText,otherButtonAction));
    }

    // 生成 本体
    private IEnumerator CreateNoticeShortCoroutine(string titleText, string detailText, string okButtonText, UnityAction okButtonAction , string cancelButtonText , UnityAction cancelButtonAction , string otherButtonText = null, UnityAction otherButtonAction = null)
    {
        // もうひとつのNoticeが表示中だったら終了待ち
        if (this.IsActive)
        {
            yield return StartCoroutine(Close());
            var waitCount = 0;
            while (IsActive)
            {
                if (waitCount > 6)
                {
                    break;
                }
                waitCount++;
                yield return new WaitForSeconds(0.5f);
            }
        }

        // Null actions become OnClickCancel or OnClickOtherButton. Both return at once when
        // IsActive is false, which is already the case when a hide animation runs them.
        if (okButtonAction == null)
        {
            okButtonAction = OnClickCancel;
        }
        if (cancelButtonAction == null)
        {
            cancelButtonAction = OnClickCancel;
        }
        if (otherButtonAction == null)
        {
            otherButtonAction = OnClickOtherButton;
        }

        // Notice表示 true
        this.IsActive = true;
        this.CurrentNotice = NoticeType.Short;
        this.NoticeShortController.Create(titleText, detailText, okButtonText, okButtonAction, cancelButtonText, cancelButtonAction,otherButtonText,otherButtonAction, false);
    }

    // テキストの長さによって出し分け true
    public void CreateNoticeLong(string titleText, string detailText, string okButtonText, UnityAction okButtonAction = null, string cancelButtonText = "", UnityAction cancelButtonAction = null, bool isScrollbarEnabled = false)
    {
        this.StartCoroutine(CreateNoticeLongCoroutine(titleText, detailText, okButtonText, okButtonAction, cancelButtonText, cancelButtonAction, isScrollbarEnabled));
    }

    private IEnumerator CreateNoticeLongCoroutine(string titleText, string detailText, string okButtonText, UnityAction okButtonAction, string cancelButtonText, UnityAction cancelButtonAction, bool isScrollbarEnabled)
    {
        // もうひとつのNoticeが表示中だったら終了待ち
        if (this.IsActive)
        {
            // Same close-and-poll wait as the short path, at most 3.5 s.
            yield return StartCoroutine(Close());
            var waitCount = 0;
            while (IsActive)
            {
                if (waitCount > 6)
                {
                    break;
                }
                waitCount++;
                yield return new WaitForSeconds(0.5f);
            }
        }

        if (okButtonAction == null)
        {
            okButtonAction = OnClickCancel;
        }
        if (cancelButtonAction == null)
        {
            cancelButtonAction = OnClickCancel;
        }

        // Notice表示 true
        this.IsActive = true;
        this.CurrentNotice = NoticeType.Long;
        // The scrollbar flag is passed straight through; CreateNotice always passes false.
        this.NoticeLongController.Create(titleText, detailText, okButtonText, okButtonAction, cancelButtonText, cancelButtonAction, isScrollbarEnabled);
    }

    /// <summary>
    /// Deactivates the current dialog directly, with no hide animation. It neither changes IsActive
    /// nor runs any stored button action.
    /// </summary>
    public void OnClickCancel()
    {
        if (!this.IsActive)
        {
            return;
        }

        switch (this.CurrentNotice)
        {
            case NoticeType.Short:
                this.NoticeShortController.gameObject.SetActive(false);
                break;
            case NoticeType.Long:
                this.NoticeLongController.gameObject.SetActive(false);
                break;
        }
    }

    public void OnClickOtherButton()
    {
        if (!this.IsActive)
        {
            return;
        }

        switch (this.CurrentNotice)
        {
            case NoticeType.Short:
                this.NoticeShortController.gameObject.SetActive(false);
                break;
            case NoticeType.Long:
                this.NoticeLongController.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// delay defaults to 0, but the coroutine still yields once before hiding.
    /// </summary>
    private IEnumerator Close(float delay = 0.0f)
    {
        if (!this.IsActive)
        {
            yield break;
        }
        yield return new WaitForSeconds(delay);
        switch (this.CurrentNotice)
        {
            case NoticeType.Short:
                this.NoticeShortController.Close();
                break;
            case NoticeType.Long:
                this.NoticeLongController.Close();
                break;
        }
    }

    /// <summary>
    /// Returns the cached instance or searches the loaded scene for one. The result is null when no
    /// manager exists, which Exists reports.
    /// </summary>
    public static NoticeManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            _instance = FindObjectOfType<NoticeManager>();
            return _instance;
        }
    }
    public static bool Exists
    {
        get
        {
            return Instance != null;
        }
    }

    /// <summary>
    /// The first Awake claims the instance. A later duplicate destroys only this component, not its
    /// GameObject.
    /// </summary>
    public void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }
        if (Instance == this)
        {
            return;
        }
        Destroy(this);
    }

    /// <summary>
    /// Cleared on any destroy, including a destroyed duplicate; the getter then searches the scene
    /// again.
    /// </summary>
    public void OnDestroy()
    {
        _instance = null;
    }

    private enum NoticeType
    {
        Short,
        Long,
    }
}
