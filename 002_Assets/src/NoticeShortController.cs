/*
 * Short notice dialog with up to three buttons (OK, cancel, other), or a timed message with none.
 * Create fills the texts and actions and shows each button only when it has text and the notice is
 * not timed. It then either adds a back-key entry that cancels, when the cancel button shows, or
 * turns the back key off while the dialog is open. A click stores its action and sets the
 * animator's IsHide trigger. OnHideEnd, marked as an animation callback, zeroes the alpha and
 * calls OnHideComplete, which deactivates the dialog, clears NoticeManager.IsActive, restores the
 * back key and only then runs the stored action.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class NoticeShortController : MonoBehaviour
{

    public CanvasGroup ParentCanvasGroup;

    public Text TitleText;

    public Text DetailText;

    public Button OkButton;

    public Button CancelButton;
    
    public Button OtherButton;

    public Text OKButtonText;

    public Text CancelButtonText;
    
    public Text OtherButtonText;

    public Animator Animator;

    public CanvasGroup CanvasGroup;

    /// <summary>
    /// Fade group for the other button; OnButtonActive sets its alpha to 1 when that button shows.
    /// </summary>
    public CanvasGroup OtherButtonCanvasGroup;

    private bool _isShowOkButton;

    private bool _isShowCancelButton;
    
    private bool _isShowOtherButton;

    protected UnityEngine.Events.UnityAction OKButtonAction { get; set; }

    protected UnityEngine.Events.UnityAction CancelButtonAction { get; set; }

    protected UnityEngine.Events.UnityAction OtherButtonAction { get; set; }    

    private bool _doAction;

    private UnityEngine.Events.UnityAction _action;

    /// <summary>
    /// Back-key state captured at Create. OnHideComplete turns the key back on only if it was on
    /// then and this notice had no cancel button.
    /// </summary>
    private bool _backKeyEnabledWhenOpen;

    /// <summary>
    /// Fills in the texts and actions; a button shows only when it has a text. While a cancel
    /// button shows, the back key cancels; otherwise the back key is off until the notice hides.
    /// With isHide the notice shows for 2 s and hides again, with no button.
    /// </summary>
    public void Create(string titleText, string detailText, string okButtonText, UnityAction okButtonAction, string cancelButtonText, UnityAction cancelButtonAction, string otherButtonText, UnityAction otherButtonAction, bool isHide)
    {
        this.TitleText.text = titleText;
        this.DetailText.text = detailText;
        this.OKButtonText.text = okButtonText;
        this.CancelButtonText.text = cancelButtonText;
        this.OtherButtonText.text = otherButtonText;
        this.OKButtonAction = okButtonAction;
        this.CancelButtonAction = cancelButtonAction;
        this.OtherButtonAction = otherButtonAction;
        // isHide forces all three flags to false, so a timed notice shows no button whatever texts
        // are passed.
        this._isShowOkButton = !isHide && !string.IsNullOrEmpty(okButtonText);
        this._isShowCancelButton = !isHide && !string.IsNullOrEmpty(cancelButtonText);
        this._isShowOtherButton = !isHide && !string.IsNullOrEmpty(otherButtonText);
        this.OkButton.gameObject.SetActive(this._isShowOkButton);
        this.CancelButton.gameObject.SetActive(this._isShowCancelButton);
        this.OtherButton.gameObject.SetActive(this._isShowOtherButton);
        // Listeners are cleared before adding, because the dialog object is reused for each notice
        // and handlers would otherwise pile up.
        this.OkButton.onClick.RemoveAllListeners();
        this.OkButton.onClick.AddListener(OnClickOk);
        this.CancelButton.onClick.RemoveAllListeners();
        this.CancelButton.onClick.AddListener(OnClickCancel);
        this.OtherButton.onClick.RemoveAllListeners();
        this.OtherButton.onClick.AddListener(OnClickOtherButton);
        this._doAction = false;
        this._action = null;

        // A Unity object converts to false when it is missing or destroyed, so with no history
        // instance the back key is left alone.
        this._backKeyEnabledWhenOpen = GlobalSceneHistory.Instance && GlobalSceneHistory.Instance.BackKeyEnabled;
        if (this._isShowCancelButton)
        {
            GlobalSceneHistory.AddAction(() => Hide(CancelButtonAction));
        }
        else if (this._backKeyEnabledWhenOpen)
        {
            // Without a cancel button, the back key is switched off while the dialog is open;
            // OnHideComplete switches it back on.
            GlobalSceneHistory.Instance.BackKeyEnabled = false;
        }

        if (isHide)
        {
            // A hidden dialog runs no coroutine, so it is shown before its timed hide starts.
            Show();
            // ShowAndHide calls Show again and, after 2 s, calls Hide(false), so no action runs.
            // OnButtonActive is skipped because no button shows.
            StartCoroutine(ShowAndHide());
            return;
        }
        Show();
        OnButtonActive();
    }

    public void OnClickOk()
    {
        if (this._isShowCancelButton)
        {
            // Removes the back-key entry added in Create, so it cannot fire after the dialog has
            // closed. It checks the cancel flag because only then was an entry added.
            GlobalSceneHistory.DeleteLatestHistory();
        }
        _action = OKButtonAction;
        Hide();
    }

    public void OnClickCancel()
    {
        if (this._isShowCancelButton)
        {
            GlobalSceneHistory.DeleteLatestHistory();
        }
        _action = CancelButtonAction;
        Hide();
    }
    
    public void OnClickOtherButton()
    {
        if (this._isShowCancelButton)
        {
            GlobalSceneHistory.DeleteLatestHistory();
        }
        _action = OtherButtonAction;
        Hide();
    }

    public void Close()
    {
        // Hides without running any action.
        Hide(false);
    }

    protected IEnumerator ShowAndHide()
    {
        Show();
        yield return new WaitForSeconds(2.0f);
        Hide(false);
    }

    protected void Show()
    {
        gameObject.SetActive(true);
        if (Math.Abs(this.CanvasGroup.alpha - 1.0f) > 0.001)
        {
            this.CanvasGroup.alpha = 1.0f;
        }
    }

    public void Hide(bool doAction = true)
    {
        // doAction false keeps any stored action from running, which Close and the timed hide rely
        // on.
        this._doAction = doAction;
        Animator.SetTrigger("IsHide");
    }

    protected void Hide(UnityEngine.Events.UnityAction action)
    {
        // Back-key path: it stores the cancel action itself, because no click has set one.
        this._doAction = true;
        this._action = action;
        Animator.SetTrigger("IsHide");
    }

    // Animation
    private void OnHideComplete()
    {
        gameObject.SetActive(false);
        // Cleared only when the animation ends, which is what NoticeManager's wait loop polls for.
        NoticeManager.Instance.IsActive = false;
        // バックキーの再度有効にする
        if (!this._isShowCancelButton && GlobalSceneHistory.Instance && this._backKeyEnabledWhenOpen)
        {
            GlobalSceneHistory.Instance.BackKeyEnabled = true;
        }

        //  クリックしたボタンのアクションを実行
        if (this._doAction && this._action != null)
        {
            // Runs last, after deactivation and the back-key restore, so an action that opens a
            // new notice finds the manager free.
            _action();
        }
    }

    // Animation
    public void OnShowEnd()
    {
    }

    // Animation
    public void OnHideEnd()
    {
        this.CanvasGroup.alpha = 0.0f;
        OnHideComplete();
    }

    private void OnButtonActive()
    {
        // Enables only the buttons that Create chose to show.
        if (this._isShowOkButton)
        {
            this.OkButton.enabled = true;
        }
        if (this._isShowCancelButton)
        {
            this.CancelButton.enabled = true;
        }
        if (this._isShowOtherButton)
        {
            this.OtherButtonCanvasGroup.alpha = 1.0f;
            this.OtherButton.enabled = true;
        }
    }

    private void OnButtonPassive()
    {
        if (this._isShowOkButton)
        {
            this.OkButton.enabled = false;
        }
        if (this._isShowCancelButton)
        {
            this.CancelButton.enabled = false;
        }
        if (this._isShowOtherButton)
        {
            this.OtherButtonCanvasGroup.alpha = 0.0f;
            this.OtherButton.enabled = false;
        }
    }
}
