/*
 * Sends the invite code. Text that does not parse as an int, including empty text, shows an error
 * and sends nothing. Request failures retry through ApiUtil.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Invite;
using UniRx;

public partial class InviteInputCodeController
{
	/// <summary>
	/// 招待コード（招待してくれた人のID）を送る
	/// </summary>
	private void InputCode()
	{
		int code;
		if (!int.TryParse(InputField.text, out code))
		{
			NoticeManager.Instance.Error("招待コードを入力してください。");
			return;
		}

		ObservableAPI.PostApiAsync<InviteInputCodeParameter, InviteInputCodeResult>("api/InviteApi/InputCode", new InviteInputCodeParameter { InviteCode = code })
			.Subscribe(OnSuccessInputCode, ex => ApiUtil.OnFail(ex, InputCode))
			.AddTo(this);
	}
}
