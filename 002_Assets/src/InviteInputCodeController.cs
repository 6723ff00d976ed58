/*
 * Handles the panel where a player enters the code of whoever invited them, with the button wired
 * to InputCode in Start. Set turns the current campaign's conditions into reward text.
 * OnSuccessInputCode shows a completion notice for an InviteInputCodeResult and, when the two
 * players are not yet friends, offers a friend request sent by FriendRequest; its close buttons
 * and a successful request reload InviteScene.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Common;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.Invite;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public partial class InviteInputCodeController : MonoBehaviour
{

	public InputField InputField;
	public Text RewardText;
	public Button InputCodeButton;

	private void Start()
	{
		InputCodeButton.OnClickResistOverlapAction(InputCode);
	}

	public void Set(InviteConditionDto[] conditions)
	{
		// Each condition becomes two lines, its description and then its reward in yellow, and the
		// conditions are joined with further newlines.
		RewardText.text = string.Join(System.Environment.NewLine, conditions.Select(x =>
		{
			var texts = new[]
			{
				x.Description,
				"<color=#FFDC00>→招待者に" + x.RewardDescription + "</color>",
			};
			return string.Join(System.Environment.NewLine, texts);
		}).ToArray());
	}

	private void OnSuccessInputCode(InviteInputCodeResult result)
	{
		// Already friends: the notice has only a close button, which reloads InviteScene.
		if (result.AlreadyFriend)
		{
			NoticeManager.Instance.CreateNoticeShort("入力完了", string.Join(System.Environment.NewLine, new[]
			{
				string.Format("{0}さんの", result.Nickname),
				"招待コード入力が完了いたしました。",
			}), "閉じる", () =>
			{
				GlobalNavigatorController.Instance.LoadScene("InviteScene");
			});
		}
		else
		{
			NoticeManager.Instance.CreateNoticeShort("入力完了", string.Join(System.Environment.NewLine, new[]
			{
				string.Format("{0}さんの", result.Nickname),
				"招待コード入力が完了いたしました。",
				string.Empty,
				"フレンド申請を送りますか？",
			}), "申請する", () =>
			{
				// フレンド申請を送る.
				FriendRequest(result.TargetUid, result.Nickname);
			}, "閉じる", () =>
			{
				GlobalNavigatorController.Instance.LoadScene("InviteScene");
			});
		}
	}

	private static void OnSuccessFriendRequest(string nickname)
	{
		NoticeManager.Instance.CreateNoticeShort("申請完了", string.Join(System.Environment.NewLine, new[]
		{
			string.Format("<color=yellow>{0}</color>さんに", nickname),
			"フレンド申請を送りました。",
		}), "OK", () =>
		{
			GlobalNavigatorController.Instance.LoadScene("InviteScene");
		});
	}

	private void FriendRequest(int uid, string nickname)
	{
		// Posts ApplyFriend for the target uid; on error, ApiUtil.OnFail gets a callback that
		// repeats the same request with the same arguments.
		ObservableAPI.PostApiAsync("api/FriendApi/ApplyFriend", new FriendStatusChangeParameter { TargetUid = uid })
			.Subscribe(_ => OnSuccessFriendRequest(nickname), ex =>
			{
				ApiUtil.OnFail(ex, () => { FriendRequest(uid, nickname); });
			});
	}
}
