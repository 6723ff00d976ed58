/*
 * Builds one invited-user row. Start instantiates a character icon under CharacterIconParent, and
 * Set waits frame by frame until that icon exists, then fills the icon, nickname and condition
 * lines and wires the row to open the user's profile. Conditions are walked in ConditionId order
 * and marked 達成 in yellow when the user's ClearedConditionIds contains them, else 未達成 in white.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using Burst.Shared.Dto.Invite;
using UnityEngine;
using UnityEngine.UI;

public class InvitedUserPrefabController : MonoBehaviour
{
	public Transform CharacterIconParent;
	public GameObject CharacterIconPrefab;
	public Text NicknameText;
	public Text Condition1Text;
	public Text Condition2Text;
	public Button Button;

	private CharacterIconController _characterIconController;

	private void Start()
	{
		var obj = Instantiate(CharacterIconPrefab);
		obj.transform.SetParent(CharacterIconParent, false);

		_characterIconController = obj.GetComponent<CharacterIconController>();
	}

	public IEnumerator Set(UserInviteDto user, InviteConditionDto[] conditions)
	{
		// Set can be started before Start has run on a freshly created row, so it yields until the
		// icon controller is assigned.
		while (_characterIconController == null)
		{
			yield return null;
		}

		// キャラクターセット.
		_characterIconController.Set(user.LeaderCharacterId, false);

		// ニックネームセット.
		NicknameText.text = user.Nickname;

		string condition1 = string.Empty;
		string condition2 = string.Empty;
		// 達成している条件かどうかで色を変えて表示する.
		foreach (var condition in conditions.OrderBy(x => x.ConditionId))
		{
			switch (condition.Category)
			{
				// The stage-clear condition overwrites condition1, so if several exist, only the
				// one with the highest ConditionId is shown.
				case Burst.Shared.Common.AppCode.InviteConditionCategory.クエストであるステージまで全てクリア:
					condition1 = string.Format(
						"{0}：{1}",
						condition.ShortDescription,
						user.ClearedConditionIds.Contains(condition.ConditionId)
							? string.Format("<color={0}>達成</color>", "#FFDC00")
							: string.Format("<color={0}>未達成</color>", "white"));
					break;
				case Burst.Shared.Common.AppCode.InviteConditionCategory.招待した人とフレンドとなる:
					condition2 += string.Format(
						"{0}：{1}",
						condition.ShortDescription,
						user.ClearedConditionIds.Contains(condition.ConditionId)
							? string.Format("<color={0}>達成</color>", "#FFDC00")
							: string.Format("<color={0}>未達成</color>", "white"));
					break;
				case Burst.Shared.Common.AppCode.InviteConditionCategory.招待した人とマルチする:
					condition2 += string.Format(
						"　{0}：{1}",
						condition.ShortDescription,
						user.ClearedConditionIds.Contains(condition.ConditionId)
							? string.Format("<color={0}>達成</color>", "#FFDC00")
							: string.Format("<color={0}>未達成</color>", "white"));
					break;
			}
		}

		Condition1Text.text = condition1;
		Condition2Text.text = condition2;

		Button.OnClickResistOverlapAction(() =>
		{
			// プロフィール画面への遷移.
			UIInviteManager.Instance.SwitchToProfile(user.Uid, user.Nickname);
		});
	}
}
