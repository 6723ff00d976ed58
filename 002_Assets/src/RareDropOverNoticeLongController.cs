/*
 * Shows a drop-detail notice whose scroll view is filled by the caller's callback, with an
 * optional scrollbar and a close button.
 */
using System;
using UnityEngine;

public class RareDropOverNoticeLongController : NoticeLongController
{
  public UIScrollViewController ScrollView;
  public GameObject Scrollbar;

  public void Create(string nickName,
    Action<UIScrollViewController> createAction,
    bool isEnableScrollbar)
  {
    TitleText.text = "ドロップ詳細";
    DetailText.text = nickName;
    createAction(ScrollView);
    Scrollbar.SetActive(isEnableScrollbar);
    CancelButton.gameObject.SetActive(true);
    CancelButtonText.text = "閉じる";
    Show();
  }
}
