/*
 * Shows one team member slot with the leader icon, nickname and weekly gacha count. A null member
 * clears the slot and shows placeholder text instead.
 */
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.TeamBoxGacha;
using UnityEngine;
using UnityEngine.UI;

public class UITeamBoxGachaMemberController : MonoBehaviour
{
    public CharacterIconController CharacterIconController;
    public Text PlayerNameText;
    public Text StatusText;

    private TeamBoxGachaMemberDto _teamBoxGachaMember;

    /// <summary>
    /// A null member is how the manager marks a slot beyond the team size.
    /// </summary>
    public void Set(TeamBoxGachaMemberDto data)
    {
        if (data == null)
        {
            Init();
            return;
        }
        _teamBoxGachaMember = data;
        CharacterIconController.Set(_teamBoxGachaMember.LeaderCharacter, false, null, null);
        PlayerNameText.gameObject.SetActive(true);
        PlayerNameText.text = data.Nickname;
        StatusText.gameObject.SetActive(true);
        StatusText.text = $"<color=white>{_teamBoxGachaMember.GachaCount}</color>回実行済";
    }

    private void Init()
    {
        _teamBoxGachaMember = null;
        // The cast picks the Set overload that takes UserEquipCharacterDto, passing null to clear
        // the icon.
        CharacterIconController.Set((UserEquipCharacterDto)null, false, null, null);
        PlayerNameText.text = "<color=white>メンバーが</color>";
        StatusText.text = "<color=white>いません</color>";
    }
}
