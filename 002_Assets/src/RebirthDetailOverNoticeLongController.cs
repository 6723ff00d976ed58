/*
 * Builds a quest information notice with one icon for the character the quest offers and a scroll
 * list of the characters needed for its rebirth. Each list icon's alpha depends on whether that
 * character is among the equipped characters read from GlobalObject. Long-tapping an icon passes
 * its position and material list to RebirthIconController. The list is filled by a coroutine after
 * an end-of-frame wait, and the panel starts at alpha 0 before Show.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Quest;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RebirthDetailOverNoticeLongController : NoticeLongController
{
  /// <summary>
  /// スクロールビュー
  /// </summary>
  public UIScrollViewController ScrollView;

  /// <summary>
  /// スクロールバー
  /// </summary>
  public GameObject Scrollbar;

  /// <summary>
  /// 警告文
  /// </summary>
  public GameObject CautionPanel;

  public GameObject CharacterIconArea;

  public GameObject CharacterIconPrefab;

  public RebirthIconController RebirthIconController;

  public Text CharacterText;

  public UserEquipCharacterDto[] EquipCharacterDtos { get; set; }

  /// <summary>
  /// Created on the first Create call and reused on later calls.
  /// </summary>
  private CharacterIconController _characterIconController { get; set; }

  public void Create(QuestRebirthDetailDto rebirthDetailDto, bool isEnableScrollbar)
  {
    EquipCharacterDtos = SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters;

    TitleText.text = "クエスト情報";

    if (_characterIconController == null)
    {
      var newIcon = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
      newIcon.transform.SetParent(CharacterIconArea.transform, false);
      _characterIconController = newIcon.GetComponent<CharacterIconController>();
    }
    _characterIconController.SetData(rebirthDetailDto.QuestCharacterId, rebirthDetailDto.QuestElementId, false);

    CharacterText.text = "<color=white>←このクエストで" + Environment.NewLine + "入手可能なキャラクター </color>"
                       + Environment.NewLine + rebirthDetailDto.QuestCharacterName;
    DetailText.text = rebirthDetailDto.QuestCharacterName + "<color=white>を" + Environment.NewLine + "↓転化に必要とするキャラクター↓</color> ";

    Scrollbar.SetActive(isEnableScrollbar);
    CancelButton.gameObject.SetActive(true);
    CancelButtonText.text = "閉じる";
    // The object must be active before StartCoroutine, because Unity cannot start coroutines on an
    // inactive GameObject.
    gameObject.SetActive(true);
    CanvasGroup.alpha = 0;
    StartCoroutine(CreateCharacterTargets(rebirthDetailDto.QuestRebirthDtos));
    Show();
  }

  private IEnumerator CreateCharacterTargets(QuestRebirthDto[] targetDtos)
  {
    ScrollView.ClearContents();

    yield return new WaitForEndOfFrame();
    // A null or empty rebirth list shows the caution panel instead of icons.
    if (targetDtos == null || !targetDtos.Any())
    {
      CautionPanel.SetActive(true);
    }
    else
    {
      CautionPanel.SetActive(false);
      StartCoroutine(ScrollView.CreateScrollView(targetDtos, CharacterIconPrefab, SetDetailElementData, ScrollViewType.Vertical));
    }
  }

  private void SetDetailElementData(GameObject target, QuestRebirthDto dto, int index)
  {
    var icon = target.GetComponent<CharacterIconController>();
    icon.SetData(dto.RebirthCharacterId, dto.RebirthElementId, true, GetLongTapAction(target, dto.QuestRebirthMaterialDtos));
    // SetIconAlpha gets true when any equipped character has the same CharacterId as this rebirth
    // target.
    icon.SetIconAlpha(EquipCharacterDtos.Any(x => x.CharacterId == dto.RebirthCharacterId));
  }

  /// <summary>
  /// The closure captures this icon's GameObject and materials, so each long tap reports the tapped
  /// icon's current position.
  /// </summary>
  private System.Action GetLongTapAction(GameObject target, QuestRebirthMaterialDto[] materialDtos)
  {
    return () =>
    {
      RebirthIconController.CurrenTransform = target.transform.position;
      RebirthIconController.MaterialCharacters = materialDtos;
    };
  }
}
