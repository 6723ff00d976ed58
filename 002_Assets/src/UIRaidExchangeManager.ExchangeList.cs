/*
 * Fetches the raid exchange list and hands it to the OnSuccess coroutine. On failure,
 * ApiUtil.OnFail gets this method so it can try again.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Raid;
using UniRx;

public partial class UIRaidExchangeManager
{
    /// <summary>
    /// Raid交換所のリスト取得
    /// </summary>
    private void GetRaidExchangeList()
    {
        ObservableAPI.GetApiAsync<RaidExchangeSelectDto>("api/RaidApi/GetRaidExchangeList")
            .Subscribe(data => StartCoroutine(OnSuccess(data)), ex => ApiUtil.OnFail(ex, GetRaidExchangeList, true));
    }
}
