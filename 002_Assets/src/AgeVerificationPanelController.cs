/*
 * Runs an age-category prompt shown before moving to a scene. Show remembers the destination
 * scene, plays the show animation and pushes an undo action onto GlobalSceneHistory, so the back
 * key can close the panel. Each age button stores the chosen category on the GlobalObject
 * singleton and plays the hide animation, and the close button plays it without choosing. When the
 * hide animation ends, OnHideComplete either cleans up after a close or drops the history entry
 * and continues by category. Under 20 gets a parental-permission purchase notice, and 20 and over
 * loads the scene directly.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class AgeVerificationPanelController : MonoBehaviour
{
  public CanvasGroup CanvasGroup;
  public Animator Animator;
  public Button Under16Button;
  public Button From16To19Button;
  public Button Over20Button;
  public Button CloseButton;

  /// <summary>
  /// Set by both close paths so that OnHideComplete skips the category handling.
  /// _isCloseByBackButton is true only for the close button, because GlobalSceneHistory.Back has
  /// already popped the entry when the back key closed the panel.
  /// </summary>
  private bool _isClose;
  private bool _isCloseByBackButton;
  private string _toSceneName;

  public enum AnimatorParameter
  {
    IsShow,
    IsHide
  }

  public void Show(string toSceneName)
  {
    _toSceneName = toSceneName;
    gameObject.SetActive(true);
    CanvasGroup.alpha = 1f;
    Animator.SetTrigger(AnimatorParameter.IsShow.ToString());

    // Back pops this action and then runs it, so the entry is already off the stack by the time
    // OnHideComplete runs.
    GlobalSceneHistory.AddAction(() =>
    {
      _isClose = true;
      _isCloseByBackButton = false;
      Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
    });
  }

  private void Start()
  {
    Under16Button.OnClickResistOverlapAction(() =>
    {
      SingletonMonoBehaviour<GlobalObject>.Instance.AgeCategory = AgeCategory.Under16;
      Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
    }, 2f);

    From16To19Button.OnClickResistOverlapAction(() =>
    {
      SingletonMonoBehaviour<GlobalObject>.Instance.AgeCategory = AgeCategory.Between16And19;
      Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
    }, 2f);

    Over20Button.OnClickResistOverlapAction(() =>
    {
      SingletonMonoBehaviour<GlobalObject>.Instance.AgeCategory = AgeCategory.Over20;
      Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
    }, 2f);

    CloseButton.OnClickResistOverlapAction(() =>
    {
      _isClose = true;
      _isCloseByBackButton = true;
      Animator.SetTrigger(AnimatorParameter.IsHide.ToString());
    }, 0.5f);
  }

  private void OnHideComplete()
  {
    gameObject.SetActive(false);

    // 戻る操作で閉じられたら前の動作に戻る
    if (_isClose)
    {
      if (_isCloseByBackButton)
      {
        // Removes the action pushed in Show, which is still on the stack when the close button was
        // used.
        GlobalSceneHistory.DeleteLatestHistory();
      }
      _isClose = false;
      _isCloseByBackButton = false;
      return;
    }

    // 選択結果ごとの処理
    GlobalSceneHistory.DeleteLatestHistory();
    // A category was chosen and the entry pushed by Show is gone. Under16 and Between16And19 share
    // the confirmation notice, whose OK loads _toSceneName.
    switch (SingletonMonoBehaviour<GlobalObject>.Instance.AgeCategory)
    {
      case AgeCategory.Under16:
      case AgeCategory.Between16And19:
        ShowPurchaseComfirmation();
        break;
      case AgeCategory.Over20:
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(_toSceneName);
        break;
    }
  }

  public void OnShowEnd()
  {
  }

  /// <summary>
  /// Clears the group's alpha and then runs the close or category logic.
  /// </summary>
  public void OnHideEnd()
  {
    CanvasGroup.alpha = 0f;
    OnHideComplete();
  }

  private void ShowPurchaseComfirmation()
  {
    const string okButton = "購入開始";
    const string title = "購入確認";

    // Joins five lines with Environment.NewLine and marks the OK label in yellow rich text.
    var detail = string.Join(Environment.NewLine, new[]
    {
      "未成年者の場合、ダイヤの購入には",
      "ご両親の許可が必要です。",
      "20歳以上、もしくはご両親の許可を",
      "得ている場合は",
      "<color=yellow>購入開始</color>をタップしてください。"
    });

    const string cancel = "キャンセル";
    // Only OK gets an action, and it loads the stored scene; cancel is passed as a label alone.
    var okAction = new UnityEngine.Events.UnityAction(() =>
    {
      SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene(_toSceneName);
    });
    NoticeManager.Instance.CreateNoticeShort(title, detail, okButton, okAction, cancel);
  }
}
