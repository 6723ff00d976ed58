/*
 * Fills one team member's row in the first-round result list: spawns the leader character's icon
 * under the icon parent and writes the nickname, holy points and in-team rank.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Extensions;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.GvG;

public class GvGFirstMemberResultPrefabController : MonoBehaviour {
	public GameObject CharacterIconPrefab;
	public Transform ParenCharacterIcon;
	public Text NickName;
	public Text TotalAttackPoint;
	public Text RankingLabel;

	public void Set(UserGvGFirstBattleMemberDto dto){
		var equipCharacterDto = dto.LeaderDto;
		var characterIcon = Instantiate( CharacterIconPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
		var characterIconController = characterIcon.GetComponent<CharacterIconController>();
		// Passing false keeps the icon's local layout under the parent rather than its world
		// position; each call to Set adds another icon.
		characterIcon.transform.SetParent( ParenCharacterIcon, false );
		characterIconController.Set(
			equipCharacterDto.CharacterId,
			false
		);

		NickName.text = dto.NickName;
		TotalAttackPoint.text = string.Format( "聖戦pt：<color=white>{0}</color>", dto.HolyPoint );
		RankingLabel.text = string.Format( "チーム内順位：<color=white>{0} 位</color>", dto.Ranking );
	}

}
