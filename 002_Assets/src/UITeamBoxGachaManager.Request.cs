/*
 * Fetches the team box gacha state and runs OnSuccess as a coroutine with it; on failure,
 * RequestApi itself is handed to ApiUtil.OnFail.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.TeamBoxGacha;
using UniRx;

public partial class UITeamBoxGachaManager
{
    /// <summary>
    /// チームBOXガチャの状況を取得する
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<TeamBoxGachaDto>("api/TeamBoxGachaApi/Get")
            .Subscribe(x => StartCoroutine(OnSuccess(x)), ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }
}
