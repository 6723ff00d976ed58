/*
 * Calls the character exchange API. GetCurrent fetches the running exchange and starts the
 * OnSuccess coroutine with the result. ExecuteExchange posts _detailId with the ids of the
 * characters selected in CharacterIconManager and passes the result to OnSuccessExchange. Both
 * retry themselves through ApiUtil.OnFail and stop when this object is destroyed.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Party;
using UniRx;

public partial class CharacterExchangeManager
{
    /// <summary>
    /// 開催中のキャラクター交換を取得する
    /// </summary>
    private void GetCurrent()
    {
        ObservableAPI.GetApiAsync<CharacterExchangeGetResultDto>("api/CharacterExchangeApi/GetCurrent")
            .Subscribe(x => StartCoroutine(OnSuccess(x)), ex => ApiUtil.OnFail(ex, GetCurrent))
            .AddTo(this);
    }

    /// <summary>
    /// 選んだキャラクターで交換する
    /// </summary>
    private void ExecuteExchange()
    {
        // The parameter is rebuilt on every call, so a retry sends the selection as it stands at
        // retry time.
        var parameter = new CharacterExchangeParameter
        {
            Id = _detailId,
            EquipIds = SingletonMonoBehaviour<CharacterIconManager>.Instance.SelectedCharacters.Select(x => x.Id).ToArray()
        };

        ObservableAPI.PostApiAsync<CharacterExchangeParameter, CharacterExchangeResultDto>("api/CharacterExchangeApi/Exchange", parameter)
            .Subscribe(OnSuccessExchange, ex => ApiUtil.OnFail(ex, ExecuteExchange))
            .AddTo(this);
    }
}
