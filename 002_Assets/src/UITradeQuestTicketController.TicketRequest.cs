/*
 * Reinitializes on each enable and fetches the array of quest tickets the player owns, handing it
 * to OnSuccess or errors to OnFail.
 */
using Burst.Shared.Dto.User;
using UniRx;

public partial class UITradeQuestTicketController
{
    private void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// 所持している証を取得する
    /// </summary>
    private void GetUserEquipQuestTicket()
    {
        ObservableAPI.GetApiAsync<UserEquipQuestTicketListDto[]>("api/TradeApi/GetUserEquipQuestTicket")
            .Subscribe(OnSuccess, OnFail)
            .AddTo(this);
    }
}
