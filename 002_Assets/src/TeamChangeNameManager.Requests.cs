/*
 * Loads the team's current data from the server and posts a name change with _param. Each
 * request's subscription is disposed with this component, so its callbacks stop once the component
 * is destroyed.
 */
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class TeamChangeNameManager
{
    /// <summary>
    /// 現在のチーム情報を取得する
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<TeamDto>("api/TeamApi/Get")
            .Subscribe(OnReceiveTeam, OnError)
            .AddTo(this);
    }

    /// <summary>
    /// チーム名を変更する
    /// </summary>
    private void ExecuteNameChange()
    {
        ObservableAPI.PostApiAsync("api/TeamApi/ChangeName", this._param)
            .Subscribe(OnChangeSuccess, OnChangeError)
            .AddTo(this);
    }
}
