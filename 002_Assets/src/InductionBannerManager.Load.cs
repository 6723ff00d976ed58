/*
 * Fetches the banner list. Success runs OnSuccess as a coroutine, and a failure goes to
 * ApiUtil.OnFail with this method as the retry.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Home;
using UniRx;

public partial class InductionBannerManager
{
	/// <summary>
	/// バナー一覧を取得する
	/// </summary>
	private void RequestApi()
	{
		ObservableAPI.GetApiAsync<InductionBannerGetResultDto>("api/InductionBannerApi/Get")
			.Subscribe(result => StartCoroutine(OnSuccess(result)), ex => ApiUtil.OnFail(ex, RequestApi));
	}
}
