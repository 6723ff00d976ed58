/*
 * Fills one raid battle member row: a leader character icon with a long-tap action, a rank and
 * name label highlighted in yellow for friends or team members, the ranking and contribution
 * points, an HP slider and an escape marker.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Raid;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// レイド戦用BattlePrefab
/// </summary>
public class RaidBattleUserPrefabController : MonoBehaviour
{
	public GameObject CharaIconArea;
	public GameObject CharacterIconPrefab;
	public Text UserNameLabel;
	public Text UserRaidLabel;
	public Slider HpSlider;
	public GameObject EscapeLabel;

	public void SetUserData(UserRaidBattleMemberDto dto,int ranking, System.Action longTapAction) {
		// Each call adds a new icon under CharaIconArea, so the row expects one call per instance.
		var iconObject = Instantiate(CharacterIconPrefab, Vector3.zero, Quaternion.identity);
		iconObject.transform.SetParent(CharaIconArea.transform, false);
		var controller = iconObject.GetComponent<CharacterIconController>();
		controller.SetData(dto.LeaderCharacterDto.CharacterMasterDto.Id, dto.LeaderCharacterDto.CharacterMasterDto.Element, true, longTapAction);

		//フレンド判定
		var isFriend = SingletonMonoBehaviour<UIRaidModeManager>.Instance.TeamFriendList.FriendUids.Any(x => x == dto.JoinUid);
		var inTeam = SingletonMonoBehaviour<UIRaidModeManager>.Instance.TeamFriendList.TeamUids.Any(x => x == dto.JoinUid);
		//UserName
		UserNameLabel.text = isFriend || inTeam
			? string.Format("Rank <color=yellow>{0}　{1}</color>", dto.Rank, dto.NickName)
			: string.Format("Rank <color=white>{0}　{1}</color>", dto.Rank, dto.NickName);
		UserRaidLabel.text = string.Format("順位：<color=white>{0}位</color>　貢献ポイント：<color=white>{1}</color>", ranking, dto.TotalAttackPoint);
		//HP BattleHPと違って最大値から考えてみる
		HpSlider.maxValue = dto.MaxHitPoint;
		HpSlider.value = dto.HitPoint;

		//撤退したか
		EscapeLabel.SetActive(dto.EscapeTime.HasValue);
	}
	
}
