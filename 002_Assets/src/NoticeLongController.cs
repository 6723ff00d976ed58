/*
 * Long, scrollable notice dialog with optional OK and cancel buttons. Create fills the texts and
 * wires each button to store its action and start the hide animation. Hiding runs through the
 * Animator: the IsHide trigger plays an animation, and OnHideEnd, marked as an animation callback,
 * clears the alpha and calls OnHideComplete. OnHideComplete deactivates the object, marks
 * NoticeManager inactive and only then runs the stored action, if the hide asked for it. So the
 * chosen action runs after the dialog has gone, not at click time.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class NoticeLongController : MonoBehaviour
{
    /// <summary>
    /// Played by Create on each open, so the dialog starts from its enable animation.
    /// </summary>
    protected const string AnimationNameEnable = "NoticeLongEnable";

    public CanvasGroup ParentCanvasGroup;

    public Text TitleText;

    public Text DetailText;

    public Button OKButton;

    public Button CancelButton;

    public Text OKButtonText;

    public Text CancelButtonText;

    public Animator Animator;

    public CanvasGroup CanvasGroup;

    public ScrollRect ScrollRect;

    public RectTransform ScrollViewContentRectTransform;

    /// <summary>
    /// Set by Create from whether each button has text. Show and OnHide enable or disable only the
    /// buttons that are shown.
    /// </summary>
    protected bool IsShowOKButton;

    protected bool IsShowCancelButton;

    protected UnityEngine.Events.UnityAction OKButtonAction { get; set; }

    protected UnityEngine.Events.UnityAction CancelButtonAction { get; set; }

    /// <summary>
    /// Together with _action, this decides what OnHideComplete does: the action runs only when this
    /// is true and _action is not null.
    /// </summary>
    private bool _doAction;

    private UnityEngine.Events.UnityAction _action;

    private bool _backKeyEnabledWhenOpen;

    /// <summary>
    /// Fills in the texts and actions and shows the notice from its top; a button shows only when
    /// it has a text. While a cancel button shows, the back key cancels.
    /// </summary>
    public void Create(string titleText, string detailText, string okButtonText, UnityEngine.Events.UnityAction okButtonAction, string cancelButtonText, UnityEngine.Events.UnityAction cancelButtonAction, bool isScrollbarEnabled)
    {
        this.TitleText.text = titleText;
        this.DetailText.text = detailText;
        this.OKButtonText.text = okButtonText;
        this.CancelButtonText.text = cancelButtonText;
        this.OKButtonAction = okButtonAction;
        this.CancelButtonAction = cancelButtonAction;
        this.IsShowOKButton = !string.IsNullOrEmpty(okButtonText);
        this.IsShowCancelButton = !string.IsNullOrEmpty(cancelButtonText);
        this.OKButton.gameObject.SetActive(this.IsShowOKButton);
        this.CancelButton.gameObject.SetActive(this.IsShowCancelButton);
        // The same dialog object is reused for every notice. Clearing the listeners first keeps
        // handlers from piling up, so one click cannot fire several times.
        this.OKButton.onClick.RemoveAllListeners();
        this.OKButton.onClick.AddListener(OnClickOk);
        this.CancelButton.onClick.RemoveAllListeners();
        this.CancelButton.onClick.AddListener(OnClickCancel);
        this.ScrollRect.vertical = isScrollbarEnabled;
        this.ScrollRect.verticalNormalizedPosition = 1f;
        // Reset so an action left from the previous notice cannot run when this one hides.
        this._doAction = false;
        this._action = null;

        if (this.IsShowCancelButton)
        {
            // The back key then hides with the cancel action. Both click handlers delete this
            // entry, so it does not stay behind once the dialog closes by a button.
            GlobalSceneHistory.AddAction(() => Hide(CancelButtonAction));
        }

        Show();
        this.Animator.Play(AnimationNameEnable);
    }

    public void OnClickOk()
    {
        if (this.IsShowCancelButton)
        {
            GlobalSceneHistory.DeleteLatestHistory();
        }
        // The action is stored, not run. OnHide starts the animation, and OnHideComplete calls the
        // action once the dialog is gone.
        _action = OKButtonAction;
        OnHide();
    }

    public void OnClickCancel()
    {
        if (this.IsShowCancelButton)
        {
            GlobalSceneHistory.DeleteLatestHistory();
        }
        _action = CancelButtonAction;
        OnHide();
    }

    public void Close()
    {
        // Passing false hides the dialog without running any stored action; NoticeManager uses
        // this to clear the dialog before it opens another.
        OnHide(false);
    }

    /// <summary>
    /// Shows for 2 seconds and then hides with doAction true, so whatever _action holds at that
    /// moment runs.
    /// </summary>
    public IEnumerator OnShowHide()
    {
        Show();
        yield return new WaitForSeconds(2.0f);
        OnHide(true);
    }

    protected void Show()
    {
        gameObject.SetActive(true);
        // The alpha is forced back to 1 because OnHideEnd leaves it at 0. The 0.001 tolerance
        // skips the write when the value is already 1.
        if (Math.Abs(this.CanvasGroup.alpha - 1.0f) > 0.001)
        {
            this.CanvasGroup.alpha = 1.0f;
        }
        if (this.IsShowOKButton)
        {
            this.OKButton.enabled = true;
        }
        if (this.IsShowCancelButton)
        {
            this.CancelButton.enabled = true;
        }
    }

    /// <summary>
    /// Back-key path. Unlike OnHide, it stores the action itself, because no button click has set
    /// _action.
    /// </summary>
    protected void Hide(UnityEngine.Events.UnityAction action)
    {
        if (this.IsShowOKButton)
        {
            this.OKButton.enabled = false;
        }
        if (this.IsShowCancelButton)
        {
            this.CancelButton.enabled = false;
        }
        this._doAction = true;
        this._action = action;
        Animator.SetTrigger("IsHide");
    }

    public void OnHide(bool doAction = true)
    {
        if (this.IsShowOKButton)
        {
            this.OKButton.enabled = false;
        }
        if (this.IsShowCancelButton)
        {
            this.CancelButton.enabled = false;
        }
        this._doAction = doAction;
        Animator.SetTrigger("IsHide");
    }

    // Animation
    private void OnHideComplete()
    {
        // IsActive is cleared here rather than when the hide starts, so NoticeManager's wait loop
        // lets a new notice open only after this one has fully closed.
        gameObject.SetActive(false);
        NoticeManager.Instance.IsActive = false;

        //  クリックしたボタンのアクションを実行
        if (this._doAction && this._action != null)
        {
            // Runs after deactivation, so an action that opens another notice finds IsActive
            // already false and opens it without waiting.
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
}
