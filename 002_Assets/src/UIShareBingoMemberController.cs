/*
 * Shows one member on the progress panel with leader icon, nickname and whether they opened a
 * panel today, or a two-part "no member" placeholder for null. SetIsOpened writes the flag into
 * the held DTO itself, so every holder of that same object sees the change.
 */
using Burst.Shared.Dto.ShareBingo;
using UnityEngine;
using UnityEngine.UI;

public class UIShareBingoMemberController : MonoBehaviour {
    public CharacterIconController CharacterIconController;
    public Text PlayerNameText;
    public Text StatusText;
    public ShareBingoQuestMemberDto ShareBingoQuestMember { get; private set; }

    public void Set(ShareBingoQuestMemberDto data) {
        if (data == null) {
            Init();
            return;
        }
        
        ShareBingoQuestMember = data;
        CharacterIconController.Set(ShareBingoQuestMember.LeaderCharacter, false);
        PlayerNameText.gameObject.SetActive(true);
        PlayerNameText.text = data.Nickname;
        StatusText.gameObject.SetActive(true);
        SetIsOpened(ShareBingoQuestMember.IsOpened);
    }

    public void SetIsOpened(bool isOpened) {
        // Needs an earlier Set with non-null data, since it reads and writes
        // ShareBingoQuestMember.
        ShareBingoQuestMember.IsOpened = isOpened;
        StatusText.text = !ShareBingoQuestMember.IsOpened ? "未開封" : "<color=yellow>本日開封済</color>";
    }

    private void Init() {
        ShareBingoQuestMember = null;
        CharacterIconController.Set(default(Burst.Shared.Dto.Character.UserEquipCharacterDto), false);
        // The placeholder message is split across the name text and the status text.
        PlayerNameText.text = "<color=white>メンバーが</color>";
        StatusText.text = "<color=white>いません</color>";
    }
}
