/*
 * Fills a long notice with a title, detail, OK and cancel buttons, plus one character icon per
 * equipped character, then shows it. Icons from an earlier call are destroyed before new ones are
 * built, so repeated calls never stack icons.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.Events;


public class CharacterConfirmNoticeLongController : NoticeLongController
{
  public Transform Parent;

  public GameObject CharacterIconPrefab;

  /// <summary>
  /// Icons created by the latest Create call, kept so the next call can destroy them.
  /// </summary>
  readonly List<GameObject> _childrens = new List<GameObject>();

  /// <summary>
  /// 通知を表示させる
  /// </summary>
  /// <param name="titleText">タイトルテキスト</param>
  /// <param name="detailText">ディテールテキスト</param>
  /// <param name="okButtonText">OKボタンテキスト</param>
  /// <param name="okButtonAction">OKボタンアクション</param>
  public void Create(string titleText,
    string detailText,
    string okButtonText,
    UnityAction okButtonAction,
    UserEquipCharacterDto[] equipCharacters,
    string cancelButtonText = null,
    UnityAction cancelButtonAction = null)
  {
    TitleText.text = titleText;
    DetailText.text = detailText;

    IsShowOKButton = true;
    // The button objects are activated, but their Button components are left disabled here.
    OKButton.enabled = false;
    OKButton.gameObject.SetActive(true);
    OKButtonText.text = okButtonText;
    OKButtonAction = okButtonAction;

    IsShowCancelButton = true;
    CancelButton.enabled = false;
    CancelButton.gameObject.SetActive(true);
    // A null or empty cancel label falls back to the default label and NoticeManager's
    // OnClickCancel, ignoring any cancelButtonAction passed with it.
    if (string.IsNullOrEmpty(cancelButtonText))
    {
      CancelButtonText.text = "キャンセル";
      CancelButtonAction = NoticeManager.Instance.OnClickCancel;
    }
    else
    {
      CancelButtonText.text = cancelButtonText;
      CancelButtonAction = cancelButtonAction;
    }

    if (_childrens.Any())
    {
      _childrens.ForEach(Destroy);
      _childrens.Clear();
    }
    foreach (var eC in equipCharacters)
    {
      var icon = Instantiate(CharacterIconPrefab);
      // Passing false keeps the prefab's local layout under Parent. An empty array leaves the area
      // without icons.
      icon.transform.SetParent(Parent, false);
      var iconController = icon.GetComponent<CharacterIconController>();
      iconController.Set(eC, false);
      _childrens.Add(icon);
    }

    Show();
  }
}
