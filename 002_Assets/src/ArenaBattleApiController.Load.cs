/*
 * Shows the global loading indicator, then asks the server to create an arena battle; the result
 * goes to OnSuccess, an error to OnFailure.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Core;
using UniRx;

public partial class ArenaBattleApiController
{
    /// <summary>
    /// アリーナのバトルを作成する
    /// </summary>
    public void OnLoad()
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        ObservableAPI.GetApiAsync<BattleApiModel>("api/ArenaBattleApi/CreateBattle")
            .Subscribe(OnSuccess, OnFailure);
    }
}
