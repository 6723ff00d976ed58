/*
 * Fills one player's row in the luck-drop list with their name, leader character icon, luck value
 * with any event bonus, and two reward icons. The soul icon turns white when any luck item is in
 * the キャラクター category, and the treasure icon when any item is in another category, so a row can
 * show both, one or neither. Each count label stays empty below DisplayCount and otherwise shows
 * DisplayCount itself.
 */
using System.Linq;
using Assets.Scripts.Core.Character;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using UnityEngine.UI;

public class QuestResultLuckDropPrefabController : MonoBehaviour
{
    /// <summary>
    /// This caps the count labels: 1 item shows no number, and 2 or more show "2", so 5 items also
    /// read 2.
    /// </summary>
    private const int DisplayCount = 2;

    public GameObject CharacterIconPrefab;
    public CoverItemIconController CoverItemIconController;
    public RectTransform SelfRectTransform;
    public Text PlayerNameText;
    public Text LuckValueText;
    public Image TresureImage;
    public Image SoulImage;

    public Text TresureCount;
    public Text SoulCount;

    public void SetData(UserQuestResultDto userQuestResult,MonoBehaviour monoBehaviour)
    {
        PlayerNameText.text = userQuestResult.UserDto.NickName;

        // キャラアイコン表示
        var playerCharacterIcon = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
        playerCharacterIcon.transform.SetParent(SelfRectTransform, false);
        // Moving the new icon to first child puts it first in sibling order, which Unity draws
        // beneath the row's later children.
        playerCharacterIcon.transform.SetAsFirstSibling(); // インスタンス作成後に子階層を並び替える
        var characterIconController = playerCharacterIcon.GetComponent<CharacterIconController>();
        characterIconController.SetData(userQuestResult.UserDto.LeaderCharacter.CharacterMasterDto.Id, userQuestResult.UserDto.LeaderCharacter.CharacterMasterDto.Element);

        var luckValue = CharacterUtil.GetLuckString(userQuestResult.UserDto.LeaderCharacter.CharacterMasterDto.Rarity, userQuestResult.UserDto.LeaderCharacter.PlusLuck);
        // With AddOnPlusLuck at 0 or less only the base string shows; with 3 the yellow suffix +3
        // follows it.
        LuckValueText.text = userQuestResult.AddOnPlusLuck <= 0 ? luckValue : $"{luckValue}<color=yellow>+{userQuestResult.AddOnPlusLuck}</color>";

        // ラックドロップ宝箱
        if (userQuestResult.LuckItems.Any(x => x.EquipCategory == EquipCategory.キャラクター))
        {
            // White marks the image as earned; otherwise it keeps whatever colour the prefab set.
            SoulImage.color = Color.white;
            this.CoverItemIconController.SetCoverItemType(CoverItemType.ラックソウル);
            SoulCount.text = userQuestResult.LuckItems.Count(x => x.EquipCategory == EquipCategory.キャラクター) < DisplayCount ? string.Empty : DisplayCount.ToString();
        }

        // ラックドロップ宝箱以外
        if (userQuestResult.LuckItems.Any(x => x.EquipCategory != EquipCategory.キャラクター))
        {
            // Only items in a non-character category reach this branch.
            TresureImage.color = Color.white;
            TresureCount.text = userQuestResult.LuckItems.Count(x => x.EquipCategory != EquipCategory.キャラクター) < DisplayCount ? string.Empty : DisplayCount.ToString();
        }
    }
}
