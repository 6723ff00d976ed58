/*
 * Posts the transfer code, the entered password and the push device token to take over play data;
 * a retry after failure calls RequestApi with the same code.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.DataTransfer;
using Burst.Shared.Dto.Top;
using UniRx;

public partial class TutorialTransferController
{
	/// <summary>
	/// 引き継ぎコードとパスワードでプレイデータを引き継ぐ
	/// </summary>
	private void RequestApi(long code)
	{
		var param = new DataTransferParameter
		{
			Code = code,
			Password = PasswordInputField.text,
			DeviceToken = PushNotificationRegisterMonoBehaviour.DeviceToken
		};

		ObservableAPI.PostApiAsync<DataTransferParameter, TopDto>("api/DataTransferApi/Transfer", param)
			.Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, () => RequestApi(code)));
	}
}
