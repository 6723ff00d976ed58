/*
 * Requests the characters and masters available for evolution or rebirth, and posts an evolution
 * or rebirth of the character under confirmation. Each call starts the loading indicator first; on
 * failure ApiUtil.OnFail gets the same method to retry.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Party;
using UniRx;

public partial class UIPartyEvolutionRebirthManager
{
    /// <summary>
    /// 進化・転化できるキャラクターとマスターを取得する
    /// </summary>
    private void RequestApi()
    {
        // The ids of unread equipped characters are sent with the list request.
        var param = new PartyCharacterReadParameter
        {
            UserEquipCharacterIds = GlobalObject.Instance.UserEquipCharacters.Where(x => x.Unread).Select(x => x.Id).ToArray()
        };

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        ObservableAPI.PostApiAsync<PartyCharacterReadParameter, PartyEvolutionRebirthDto>("api/PartyApi/GetEvolutionRebirthList", param)
            .Subscribe(x => StartCoroutine(OnSuccess(x)), ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// 確認中のキャラクターを進化させる
    /// </summary>
    public void ExecuteEvolutionApi()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        // The loading indicator is ended in OnCompleted, which comes after the result; an error
        // does not reach it.
        ObservableAPI.PostApiAsync<PartyEvolutionParameter, PartyEvolutionResult>("api/PartyApi/Evolution", CreateParameter())
            .Subscribe(OnSuccessEvolution, ex => ApiUtil.OnFail(ex, ExecuteEvolutionApi), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading())
            .AddTo(this);
    }

    /// <summary>
    /// 確認中のキャラクターを転化させる
    /// </summary>
    public void ExecuteRebirthApi()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        ObservableAPI.PostApiAsync<PartyEvolutionParameter, PartyRebirthResult>("api/PartyApi/Rebirth", CreateParameter())
            .Subscribe(OnSuccessRebirth, ex => ApiUtil.OnFail(ex, ExecuteRebirthApi), () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading())
            .AddTo(this);
    }

    /// <summary>
    /// Evolution and rebirth share this parameter: the base character's id and the gold shown by
    /// the confirmation.
    /// </summary>
    private PartyEvolutionParameter CreateParameter()
    {
        return new PartyEvolutionParameter
        {
            EquipId = _baseEquipCharacter.Id,
            UseGold = ConfirmController.CurrentUseGold
        };
    }
}
