/*
 * Reinitializes on every enable and fetches the party item list, passing only its
 * UserEquipEvolutionItemList to OnSuccess.
 */
using Burst.Shared.Dto.Party;
using UniRx;

public partial class UITradeEvolutionItemController
{
    private void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// 所持している進化アイテムを取得する
    /// </summary>
    private void GetUserEquipEvolutionItem()
    {
        ObservableAPI.GetApiAsync<PartyItemDto>("api/PartyApi/GetItemList")
            .Subscribe(x => OnSuccess(x.UserEquipEvolutionItemList), OnFail)
            .AddTo(this);
    }
}
