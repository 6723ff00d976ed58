/*
 * Shows one team member's progress on a single bingo panel, with a character icon created from a
 * prefab. Start creates the icon, and Set, a coroutine, waits frame by frame until that icon
 * exists before it writes the leader character, nickname and progress. When any of its three
 * arguments is null, Init blanks the icon and both texts instead.
 */
using System.Collections;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.ShareBingo;
using UnityEngine;
using UnityEngine.UI;

public class ShareBingoMemberPrefabController : MonoBehaviour {
    public Text PlayerNameText;
    public Text StatusText;
    public Transform CharacterIconParent;
    public GameObject CharacterIconPrefab;
    private CharacterIconController _characterIconController;

    private void Start() {
        var character = Instantiate(CharacterIconPrefab);
        character.transform.SetParent(CharacterIconParent, false);
        _characterIconController = character.GetComponent<CharacterIconController>();
    }

    public IEnumerator Set(ShareBingoQuestMemberDto userData, ShareBingoQuestDetailDto questData, ShareBingoQuestProgressDto progressData) {
        // Set may start before Start has run; waiting here keeps the icon controller from being
        // used before it has been created.
        while (_characterIconController == null) {
            yield return null;
        }
        
        if (userData == null || questData == null || progressData == null) {
            yield return StartCoroutine(Init());
            yield break;
        }
        
        _characterIconController.Set(userData.LeaderCharacter, false);
        PlayerNameText.text = userData.Nickname;
        // Progress 3, TargetCount 10 and Unit 回 give 現状：3/10回, with 3 in yellow and 10回 in white.
        StatusText.text = string.Format("現状：<color=yellow>{0}</color>/<color=white>{1}{2}</color>", progressData.Progress, questData.TargetCount, questData.Unit);
    }

    private IEnumerator Init() {
        _characterIconController.Set(default(UserEquipCharacterDto), false);
        PlayerNameText.text = string.Empty;
        StatusText.text = string.Empty;
        yield return null;
    }
}
