/*
 * Opens a share bingo panel by posting the bingo id and the detail id of the held quest detail. A
 * failure retries through ApiUtil.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.ShareBingo;
using UniRx;

public partial class ShareBingoIconPrefabController
{
	/// <summary>
	/// パネルを開ける
	/// </summary>
	void ExecuteOpen()
	{
		var parameter = new ShareBingoParameter
		{
			ShareBingoId = _shareBingoId,
			ShareBingoDetailId = _shareBingoQuestDetail.ShareBingoDetailId
		};
		ObservableAPI.PostApiAsync<ShareBingoParameter, ShareBingoOpenResult>("api/ShareBingoApi/Open", parameter)
			.Subscribe(OnSuccess, ex => ApiUtil.OnFail(ex, ExecuteOpen))
			.AddTo(this);
	}
}
