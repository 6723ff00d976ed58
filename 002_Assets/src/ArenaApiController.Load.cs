/*
 * Requests the arena top data; the result goes to OnSuccess, an error to OnFailure.
 */
using UniRx;
using Burst.Shared.Dto.Arena;

public partial class ArenaApiController
{
    /// <summary>
    /// アリーナTOPの情報を取得する
    /// </summary>
    public void OnLoad()
    {
        ObservableAPI.GetApiAsync<ArenaTopDto>("api/ArenaApi/Get")
            .Subscribe(OnSuccess, OnFailure);
    }
}
