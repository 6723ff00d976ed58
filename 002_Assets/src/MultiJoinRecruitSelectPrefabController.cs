/*
 * Fills one room row in the join list. SetData writes the host, stage and area labels with
 * rich-text colour tags, and creates a character icon for the room leader. It wires the row button
 * so a tap asks the manager to join this room.
 */
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.MultiQuest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Components.Common;

public class MultiJoinRecruitSelectPrefabController : MonoBehaviour
{
    public GameObject CharacterIconPrefab;
    
    public Transform ParentCharacterIcon;

    public Button SelfButton;
    
    public Text UserName;
    
    public Text StageName;

    public Text QuestName;

    public void SetData(MultiQuestRoomParameter room, UnityEngine.Events.UnityAction longTapAction)
    {
        UserName.text = string.Format("<color=\"white\">{0}</color>", room.HostName);
        StageName.text = string.Format("<color=\"grey\">クエスト：</color><color=\"white\">{0}</color>", room.StageName);
        QuestName.text = string.Format("<color=\"grey\">エリア：</color><color=\"white\">{0}</color>", room.QuestMaster.Name);

        var chara = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        // The icon is parented without keeping world position. It is then moved to the first child
        // of ParentCharacterIcon, so it is drawn behind later siblings.
        chara.transform.SetParent(ParentCharacterIcon, false);
        chara.transform.SetAsFirstSibling();
        var characterIconController = chara.GetComponent<CharacterIconController>();
        // A null long-tap action passes null, so the icon gets no long-tap handler; otherwise the
        // UnityAction is wrapped as a System.Action.
        characterIconController.Set(room.LeaderCharacter, false, null, longTapAction == null ? null : new System.Action(longTapAction));
        SelfButton.OnClickResistOverlapAction(() => {
            SingletonMonoBehaviour<QuestSelectManager>.Instance.OnJoinRecruitRoom(room);
        });
    }
}
