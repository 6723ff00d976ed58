/*
 * Fills one helper row. The three public entry points differ only in what a tap on the row does:
 * quest, raid or GvG selection. Each one then calls SetData, which instantiates a character icon
 * under ParentCharacterIcon and wires its long tap to the caller's action. SetData also writes the
 * rank, nickname, relation, summed stats, passive skill names and friend points into the row's
 * text fields. Each call to a SetData method instantiates another icon under the same parent.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestHelperSelectPrefabController : MonoBehaviour
{
    public Button SelfButton;
    public Text Rank;
    public Text FriendName;
    public Text RelationType;
    public Text Status;
    public Text FriendPoint;
    public Transform ParentCharacterIcon;
    public GameObject CharacterIconPrefab;
    /// <summary>
    /// The length of this array sets how many passive slots are filled. The loops below write one
    /// label per element, so each element must be assigned.
    /// </summary>
    public Text[] PassiveSkillName = new Text[2];

    public void SetDataQuest(Burst.Shared.Dto.Quest.QuestHelperDto helper, UnityAction longTapAction)
    {
        // The tap hands the helper straight to QuestSelectManager and stores nothing on this row.
        SelfButton.OnClickResistOverlapAction(() => SingletonMonoBehaviour<QuestSelectManager>.Instance.OnSelectHelper(helper));
        SetData(helper, longTapAction);
    }

    public void SetDataRaid(Burst.Shared.Dto.Quest.QuestHelperDto helper, UnityAction longTapAction)
    {
        SelfButton.OnClickResistOverlapAction(() =>
            {
                // The helper is assigned on the raid manager before OnGoNextPanel is called.
                SingletonMonoBehaviour<UIRaidModeManager>.Instance.HelperDto = helper;
                SingletonMonoBehaviour<UIRaidModeManager>.Instance.OnGoNextPanel();
            });
        SetData(helper, longTapAction);
    }

    public void SetDataGvG(Burst.Shared.Dto.Quest.QuestHelperDto helper, UnityAction longTapAction)
    {
        SelfButton.OnClickResistOverlapAction(() =>
        {
            SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.SelectedHelperDto = helper;
            // GvG stores the helper on its own manager and moves directly to the team member
            // selection controller.
            SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoNextPanel(SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.TeamMemberSelectController);
        });
        SetData(helper, longTapAction);
    }

    private void SetData(Burst.Shared.Dto.Quest.QuestHelperDto helper, UnityAction longTapAction)
    {
        var obj = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        var characterIcon = obj.GetComponent<CharacterIconController>();
        obj.transform.SetParent(ParentCharacterIcon, false);
        // Making the icon the first sibling places it ahead of the row's other children under
        // ParentCharacterIcon.
        obj.transform.SetAsFirstSibling();
        // The lambda calls longTapAction when the long tap fires. If longTapAction was passed as
        // null, that call throws at that point rather than here.
        characterIcon.Set(helper.LeaderCharacter, true, null, () => longTapAction());
        characterIcon.DescriptionText.gameObject.SetActive(true);
        // The description label is forced visible and shows the level form of the description.
        characterIcon.DescriptionText.text = characterIcon.GetDescription(SortDisplay.Lv);
        // 情報
        this.Rank.text = string.Format("Rank<color=white>{0}</color>",helper.Rank);
        this.FriendName.text = helper.Nickname;
        this.RelationType.text = helper.RelationType.ToString();
        // Displayed stats are base plus bonus values. For example, HitPoint 1200 and PlusHitPoint
        // 300 show HP 1500.
        var hp = helper.LeaderCharacter.HitPoint + helper.LeaderCharacter.PlusHitPoint;
        var attack = helper.LeaderCharacter.AttackPower + helper.LeaderCharacter.PlusAttack;
        var defense = helper.LeaderCharacter.Defense + helper.LeaderCharacter.PlusDefense;
        this.Status.text = string.Format("HP <color=white>{0}</color>  攻 <color=white>{1}</color>  防 <color=white>{2}</color>", hp, attack, defense);

        // パッシブテキスト
        if (helper.LeaderCharacter.CharacterMasterDto.PassiveSkillMasters != null
            && helper.LeaderCharacter.CharacterMasterDto.PassiveSkillMasters.Any())
        {
            for (int i = 0; i < PassiveSkillName.Count(); i++)
            {
                PassiveSkillName[i].text =
                helper.LeaderCharacter.CharacterMasterDto.PassiveSkillMasters.Count() <= i
                ? string.Format("パッシブ{0} <color=white>－</color>", i + 1)
                : string.Format("パッシブ{0} <color=white>{1}</color>",
                    i + 1, helper.LeaderCharacter.CharacterMasterDto.PassiveSkillMasters[i].Name);
            }
        }
        else
        {
            for (int i = 0; i < PassiveSkillName.Count(); i++)
            {
                PassiveSkillName[i].text = string.Format("パッシブ{0} <color=white>－</color>", i + 1);
            }
        }

        this.FriendPoint.text = helper.FriendPoint.ToString();
    }
}
